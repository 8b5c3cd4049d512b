/*
 * Base for level-specific scripting: each instance holds name-keyed dictionaries of custom
 * conditions, actions and events that map data can refer to by string. The constructor fills in
 * shared default actions and conditions, and subclass constructors run afterwards, so they can add
 * entries or replace a default by writing the same key. FindCustomMap turns a level name into one
 * concrete subclass, builds it and attaches the owning Map. Map then drives the instance through
 * InitCustomMap, Update on every frame and ExitCustomMap, all of which do nothing unless
 * overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.actor.mine;
using game.component;
using game.interaction.action.advanced;
using game.interaction.condition.advanced;
using game.interaction.evnt;
using game.logger;
using game.persistence;
using game.ui;
using game.util;

namespace game.level.custo
{
	public abstract class CustomMap
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(CustomMap));

		/// <summary>
		/// Keys are exact strings matched against names used in level data; each value receives the
		/// condition or action object and the actor involved.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, JavaConditionTest<JavaCondition, Actor>> _customConditions;
		private System.Collections.Generic.Dictionary<string, JavaActionExec<JavaAction, Actor>> _customActions;
		private System.Collections.Generic.Dictionary<string, JavaEventTest> _customEvents;

		private Map _map;

		public CustomMap()
		{
			_customConditions = new System.Collections.Generic.Dictionary<string, JavaConditionTest<JavaCondition, Actor>>();
			_customActions = new System.Collections.Generic.Dictionary<string, JavaActionExec<JavaAction, Actor>>();
			_customEvents = new System.Collections.Generic.Dictionary<string, JavaEventTest>();

			//default actions
			_customActions["REMOVE_50%_LIFE"] = ((javaAction, activator) => {
							// Halves the hero's health no matter which actor triggered it, then
							// continues with the action's child actions.
							var heroActor = InteractivesComponent.Instance.GetHero(true);
				heroActor.Health /= 2;
				//resolve others.
				javaAction.ResolveChildActions(activator, null);
		});
			// Quits the game without resolving any child actions.
			_customActions["END_GAME"] = ((javaAction, activator) => {
							UiComponent.Instance.QuitGame(null, null);
		});

			// Freezes the UI with the dialog freeze type before saving state, then continues with
			// the child actions.
			_customActions["SAVE_GAME"] = ((javaAction, activator) => {
							UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_DIALOG);
				PersistenceManager.Instance.SaveState();
				//resolve others.
				javaAction.ResolveChildActions(activator, null);
		});

			// Child actions are deferred until the save dialog invokes its callback, so everything
			// chained after this action runs only once the dialog has finished.
			_customActions["DISPLAY_PHOTOCOPY_SOUL"] = ((javaAction, activator) => {
							UiComponent.Instance.ShowSaveDialog(() => {
										//resolve others.
										javaAction.ResolveChildActions(activator, null);
				});
		});


			// Switches on every MineStatic among the current interactive objects; OfType drops
			// actors of other types and nulls, and ToList is needed because ForEach is a List
			// method.
			_customActions["MINES_ON"] = ((javaAction, activator) => {
							InteractivesComponent.Instance.InteractiveObjects.Select(io => io.Actor).OfType<MineStatic>().ToList().ForEach(mineStatic => mineStatic.On = true);
				//resolve others.
				javaAction.ResolveChildActions(activator, null);
		});

			// Same selection as MINES_ON, but switches the mines off.
			_customActions["MINES_OFF"] = ((javaAction, activator) => {
							InteractivesComponent.Instance.InteractiveObjects.Select(io => io.Actor).OfType<MineStatic>().ToList().ForEach(mineStatic => mineStatic.On = false);
				//resolve others.
				javaAction.ResolveChildActions(activator, null);
		});

			//default cond
			_customConditions["IS_DEMO"] = ((condition, actor) => VersionUtil.IsDemoVersion());
			// This condition returns true for every condition and actor.
			_customConditions["IS_DLC1"] = ((condition, actor) => true);

			// Shows the demo end screen and opens the start menu when that screen finishes; no
			// child actions are resolved.
			_customActions["SHOW_DEMO_END"] = ((javaAction, activator) => {
							UiComponent.Instance.ShowDemoEndScreen(() => {
										UiComponent.Instance.ShowStartMenu();
				});
		});
		}

		/// <summary>
		/// Called from Map.Update on every frame with the elapsed milliseconds.
		/// </summary>
		public virtual void Update(int elapsedMilliseconds)
		{
		}

		/// <summary>
		/// Returns null when no class matches or when construction throws, and Map then falls back
		/// to DefaultMap.
		/// </summary>
		public static CustomMap FindCustomMap(Map map, string name)
		{
			//Try loading the custom map class
			CustomMap customMap = null;
			// For example, the level name "elevator" becomes "Map_elevator", which matches the
			// Map_elevator class below.
			name = "Map_" + name;

			try
			{
				Logger.Debug("Searching for custom map :" + name);
				// Comparison is against the bare class name with ordinal, case-sensitive equality,
				// and the first match wins.
				if (typeof(Map_00_Inner_Elevator).Name == name)
				{
					customMap = new Map_00_Inner_Elevator();
				}else if (typeof(Map_01_Dining_Room).Name == name)
				{
					customMap = new Map_01_Dining_Room();
				}else if (typeof(Map_02_Domori_Corridor).Name == name)
				{
					customMap = new Map_02_Domori_Corridor();
				}else if (typeof(Map_02_Water_Cocoon).Name == name)
				{
					customMap = new Map_02_Water_Cocoon();
				}else if (typeof(Map_02_Water_Hall).Name == name)
				{
					customMap = new Map_02_Water_Hall();
				}else if (typeof(Map_02_Water_Office).Name == name)
				{
					customMap = new Map_02_Water_Office();
				}else if (typeof(Map_02_Water_Sintranet).Name == name)
				{
					customMap = new Map_02_Water_Sintranet();
				}else if (typeof(Map_04_HHRR_Mouth).Name == name)
				{
					customMap = new Map_04_HHRR_Mouth();
				}else if (typeof(Map_04_Hive_Hall).Name == name)
				{
					customMap = new Map_04_Hive_Hall();
				}else if (typeof(Map_04_Hive_DM_Arena).Name == name)
				{
					customMap = new Map_04_Hive_DM_Arena();
				}else if (typeof(Map_05_Office_Bathroom).Name == name)
				{
					customMap = new Map_05_Office_Bathroom();
				}else if (typeof(Map_05_Office_Door_E).Name == name)
				{
					customMap = new Map_05_Office_Door_E();
				}else if (typeof(Map_05_Office_Hall).Name == name)
				{
					customMap = new Map_05_Office_Hall();
				}else if (typeof(Map_05_Sintranet_Pool).Name == name)
				{
					customMap = new Map_05_Sintranet_Pool();
				}else if (typeof(Map_07_Archives_Old_Mummy).Name == name)
				{
					customMap = new Map_07_Archives_Old_Mummy();
				}else if (typeof(Map_07_Archives_Old_Library).Name == name)
				{
					customMap = new Map_07_Archives_Old_Library();
				}else if (typeof(Map_08_Garden_River).Name == name)
				{
					customMap = new Map_08_Garden_River();
				}else if (typeof(Map_09_Art_Gallery).Name == name)
				{
					customMap = new Map_09_Art_Gallery();
				}else if (typeof(Map_10_Management).Name == name)
				{
					customMap = new Map_10_Management();
				}else if (typeof(Map_dlc1_02_Domori_Burning).Name == name)
				{
					customMap = new Map_dlc1_02_Domori_Burning();
				}else if (typeof(Map_dlc1_02_Sintra_House_Bathroom).Name == name)
				{
					customMap = new Map_dlc1_02_Sintra_House_Bathroom();
				}else if (typeof(Map_dlc1_02_Sintra_House_photo).Name == name)
				{
					customMap = new Map_dlc1_02_Sintra_House_photo();
				}else if (typeof(Map_dlc1_02_Chapman_game01).Name == name)
				{
					customMap = new Map_dlc1_02_Chapman_game01();
				}else if (typeof(Map_dlc1_02_Chapman_game_Wakeup).Name == name)
				{
					customMap = new Map_dlc1_02_Chapman_game_Wakeup();
				}else if (typeof(Map_dlc1_02_Chapman_game03).Name == name)
				{
					customMap = new Map_dlc1_02_Chapman_game03();
				}else if (typeof(Map_dlc1_03_Security_Boss).Name == name)
				{
					customMap = new Map_dlc1_03_Security_Boss();
				}else if (typeof(Map_dlc1_03_Security_Hall).Name == name)
				{
					customMap = new Map_dlc1_03_Security_Hall();
				}else if (typeof(Map_dlc1_05_ODF_Hugos).Name == name)
				{
					customMap = new Map_dlc1_05_ODF_Hugos();
				}else if (typeof(Map_elevator).Name == name)
				{
					customMap = new Map_elevator();
				}else if (typeof(Map_game_start).Name == name)
				{
					customMap = new Map_game_start();
				}

				if (customMap != null)
				{
					Logger.Info("Loaded custom map :" + name);
					// Only instances created here get their Map reference set.
					customMap.Map = map;
				}
			}
			catch (System.Exception e)
			{
				// The exception is logged and swallowed, leaving customMap null unless it was
				// already assigned, in which case it is returned without its Map set.
				Logger.Error(e, "Error while trying to find custom map {0}", name);
			}

			return customMap;
		}

		/// <summary>
		/// Called from Map.Init before the custom events are initialized, so an override can still
		/// add entries to CustomEvents.
		/// </summary>
		public virtual void InitCustomMap()
		{
		}

		/// <summary>
		/// Called from Map.Exit after ON_END has been resolved.
		/// </summary>
		public virtual void ExitCustomMap()
		{
		}

		/// <summary>
		/// Assigning a new dictionary through one of these setters discards the default entries
		/// added in the constructor.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, JavaConditionTest<JavaCondition, Actor>> CustomConditions { get { return _customConditions; } set { _customConditions = value; } }

		public System.Collections.Generic.Dictionary<string, JavaActionExec<JavaAction, Actor>> CustomActions { get { return _customActions; } set { _customActions = value; } }

		public System.Collections.Generic.Dictionary<string, JavaEventTest> CustomEvents { get { return _customEvents; } set { _customEvents = value; } }

		/// <summary>
		/// Subclasses can read the owning map, but only FindCustomMap can assign it.
		/// </summary>
		protected Map Map
		{
			get { return _map; }
			private set { _map = value; }
		}
	}
}
