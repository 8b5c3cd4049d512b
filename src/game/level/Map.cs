/*
 * Represents one loaded level: its map events, macros, zones, lighting and background settings,
 * plus a level-specific CustomMap chosen by name when the map is built. Init must run before
 * Update, because Init caches the ON_UPDATE event, initializes the custom map and its events, and
 * schedules timer-polled custom events. Each Update resolves the cached update event and then
 * forwards the elapsed time to the custom map. The lifecycle and item hooks each look up the event
 * of one MapEventType and resolve it with the given actors. Exit fires ON_END for the hero when
 * one exists, then lets the custom map clean up.
 */
using System.Linq;
using game.actor;
using game.component;
using game.interaction;
using game.interaction.evnt.map;
using game.level.custo;
using game.logger;
using game.persistence;
using game.util;
using Microsoft.Xna.Framework;
using CustomMap = game.level.custo.CustomMap;
using DefaultMap = game.level.custo.DefaultMap;

namespace game.level
{
	public class Map : InteractionContainer
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(Map));

		//Map boundaries, useful for Camera
		public Rectangle CameraBoundaries;

		private string _name;

		//Interactions
		private readonly InteractionContainer _mapEvents;
		/// <summary>
		/// Map events and macros are kept in separate containers, and both name this map as their
		/// parent container.
		/// </summary>
		public readonly InteractionContainer Macros;
		private readonly CustomMap _customMap;

		//Zones
		private readonly System.Collections.Generic.List<game.zone.Zones> _zones;
		/// <summary>
		/// The global light and background values are only stored here and exposed through their
		/// properties; nothing in this class reads them.
		/// </summary>
		private Color _globalLightColor;
		private bool _globalLightOn;

		private Color _backgroundColor;

		//Special event types
		private MapEvent _updateEvent;

		public Map(string levelName) : base("Map")
		{
			_name = levelName;

			//MapEvents
			_mapEvents = new InteractionContainer("Map Events");
			_mapEvents.ParentContainer = this;
			Macros = new InteractionContainer("Macros");
			Macros.ParentContainer = this;

			// Every map starts with the interactions that are in the shared global macro container
			// when it is constructed.
			Macros.Interactions.AddRange(InteractionMacro.GlobalMacros.Interactions);

			//Zones
			_zones = new System.Collections.Generic.List<game.zone.Zones>();

			CameraBoundaries = new Rectangle();

			//Load the CustomMap
			CustomMap loadMap = CustomMap.FindCustomMap(this, _name);

			// If no subclass matches the name, or its construction throws and is logged, a
			// DefaultMap is used instead, so _customMap is never null after construction.
			if (loadMap == null)
			{
				loadMap = new DefaultMap();
			}

			_customMap = loadMap;
		}


		/// <summary>
		/// Scans the container in order and returns the first MapEvent whose Type matches, or null
		/// when none does, so a duplicate event of the same type is never reached.
		/// </summary>
		public static MapEvent GetEventForType(InteractionContainer mapEvents, MapEventType type)
		{
			for (int i = 0; i < mapEvents.Interactions.Count; ++i)
			{
				Interaction interaction = mapEvents.Interactions[i];
				if (interaction is MapEvent && ((MapEvent) interaction).Type == type)
				{
					return (MapEvent) interaction;
				}
			}

			return null;
		}

		/// <summary>
		/// Call once after the zones and map events are filled in. Only an ON_UPDATE event that
		/// exists at this point is cached, so one added later through AddInteractionToEvent will
		/// not run in Update.
		/// </summary>
		public void Init()
		{
			//Preload occupied tiles
			foreach (game.zone.Zones zone in _zones)
			{
				zone.ComputeOccupiedTilesCoordinates(0, 0);
			}

			//Update events
			_updateEvent = GetEventForType(MapEventType.ON_UPDATE);

			if (_customMap != null)
			{
				_customMap.InitCustomMap();
				foreach (var entry in _customMap.CustomEvents)
				{
					var value = entry.Value;
					// Only top-level custom events, those with no parent event, are initialized
					// against this map; a null entry is skipped.
					if (value != null && value.ParentJavaEvent == null)
					{
						value.Init(this);
					}
				}
			}

			foreach (var customEvent in _customMap.CustomEvents.Values)
			{
				// Custom events whose parent is this map are polled by a timer callback instead of
				// being triggered by an interaction.
				if (customEvent.ParentJavaEvent != null && customEvent.ParentJavaEvent == this)
				{
					// The callback captures this local, so each lambda resolves its own event
					// rather than a shared loop variable.
					var eventTestLocal = customEvent;
					var timedCallback = new timer.TimedCallbackImpl(customEvent.Timer, -1, true);
					timedCallback.Action = (() => {
					// Polling stops after the first successful resolve unless the event is marked
					// Repeat, in which case it keeps being tested on every tick.
					if (eventTestLocal.Resolve() && !eventTestLocal.Repeat)
					{
								timedCallback.Done = true;
					}
					});
					timer.TimerComponent.Instance.AddUpdatableCallback(timedCallback, false);
				}
			}
		}

		/// <summary>
		/// The hero is fetched twice, once to check for null and once to pass to OnEnd; ON_END is
		/// skipped when there is no hero.
		/// </summary>
		public void Exit()
		{
			if (InteractivesComponent.Instance.GetHero(true) != null)
			{
				OnEnd(InteractivesComponent.Instance.GetHero(true));
			}

			if (_customMap != null)
			{
				_customMap.ExitCustomMap();
			}
		}

		//Main loop
		public void Update(int elapsedMilliseconds)
		{
			//Update events
			if (_updateEvent != null)
			{
				// The per-frame update event is resolved with no activator and no activated actor.
				Resolve(_updateEvent, null, null);
			}

			if (_customMap != null)
			{
				_customMap.Update(elapsedMilliseconds);
			}
		}

		public bool OnBeforeStart(Actor activator)
		{
			return Resolve(GetEventForType(MapEventType.ON_BEFORE_START), activator, null);
		}

		public bool OnStart(Actor activator)
		{
			return Resolve(GetEventForType(MapEventType.ON_START), activator, null);
		}

		public bool OnEnd(Actor activator)
		{
			return Resolve(GetEventForType(MapEventType.ON_END), activator, null);
		}

		public bool OnItemEquip(Actor activator, Actor activated = null)
		{
			return Resolve(GetEventForType(MapEventType.ON_ITEM_EQUIP), activator, activated);
		}

		public bool OnItemUnequip(Actor activator, Actor activated = null)
		{
			return Resolve(GetEventForType(MapEventType.ON_ITEM_UNEQUIP), activator, activated);
		}

		public bool OnItemUse(Actor activator, Actor activated)
		{
			return Resolve(GetEventForType(MapEventType.ON_ITEM_USE), activator, activated);
		}

		public bool OnItemEat(Actor activator, Actor activated = null)
		{
			return Resolve(GetEventForType(MapEventType.ON_ITEM_EAT), activator, activated);
		}

		/// <summary>
		/// Returns true when an event of that type exists and was resolved, and false when there is
		/// none; the result does not reflect what the event itself did.
		/// </summary>
		private bool Resolve(MapEvent mapEvent, Actor activator, Actor activated)
		{
			if (mapEvent != null)
			{
				mapEvent.Resolve(activator, activated);
				return true;
			}

			return false;
		}


		public InteractionContainer MapEvents { get{ return _mapEvents; } }

		public Color GlobalLightColor { get { return _globalLightColor; } set { _globalLightColor = value; } }
		public bool GlobalLightOn { get { return _globalLightOn; } set { _globalLightOn = value; } }

		public Color BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

		public string Name { get { return _name; } }

		public override string ToString()
		{
			return _name;
		}

		public CustomMap CustomMap
		{
			get { return _customMap; }
		}

		public System.Collections.Generic.List<game.zone.Zones> Zones
		{
			get { return _zones; }
		}

		/// <summary>
		/// Return an event from its type
		/// </summary>
		public MapEvent GetEventForType(MapEventType type)
		{
			return GetEventForType(_mapEvents, type);
		}

		/// <summary>
		/// Creates the map event for the type on first use and registers it on this map, so later
		/// calls reuse it and each type gets a single event. A null interaction adds nothing and is
		/// returned as null.
		/// </summary>
		public Interaction AddInteractionToEvent(MapEventType type, Interaction interaction)
		{
			if (interaction != null)
			{
				MapEvent mapEvent = GetEventForType(type);
				if (mapEvent == null)
				{
					mapEvent = MapEvent.GetMapEvent(type);
					mapEvent.map = this;
					_mapEvents.AddInteraction(mapEvent);
				}

				mapEvent.AddInteraction(interaction);
			}

			return interaction;
		}


	}
}
