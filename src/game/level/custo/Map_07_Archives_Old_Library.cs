/*
 * Lets the spider's planted mines explode when ladders or carts are moved into them. The
 * PLANT_MINES action makes the spider plant mine01 and mine02. Init records the four movable
 * actors and the first Spider. Update checks each actor that has move vectors against every
 * planted mine that is on and enabled, and forces a mine to explode when their zones overlap.
 */
#nullable enable

using game.actor;
using game.actor.mine;
using game.actor.spider;
using game.component;
using game.interaction.action.advanced;
using game.logger;
using game.zone;
using System.Collections.Generic;
using System.Linq;

namespace game.level.custo
{
	public class Map_07_Archives_Old_Library : CustomMap
	{
		private Spider? _spider;
		private readonly List<string> _ids = new List<string> { "ladder01", "ladder02", "cart01", "cart02" };
		private readonly List<Actor> _movingActors = new List<Actor>();
		private readonly List<Actor> _intersectingActors = new List<Actor>();

		public Map_07_Archives_Old_Library()
		{
			CustomActions["PLANT_MINES"] = new JavaActionExec<JavaAction, Actor>(
				(action, actor) =>
				{
					// With no spider found, nothing is planted and the child actions are not
					// resolved.
					if (_spider != null)
					{
						InteractivesComponent.Instance.InteractiveObjects.Select(interactiveObject => interactiveObject.Actor).OfType<MineStatic>().Where(mine => "mine01" == mine.Id || "mine02" == mine.Id).ToList().ForEach(mineStatic => _spider.PlantMine(mineStatic));
						action.ResolveChildActions(actor, null);
					}
					
				}
			);
		}

		public override void InitCustomMap()
		{
			_ids.ForEach(id => _movingActors.Add(InteractivesComponent.Instance.GetInteractiveObject(id).Actor));
			// Takes the first actor that is a Spider, in interactive-object order.
			Actor spiderActor = InteractivesComponent.Instance.InteractiveObjects.Select(o => o.Actor).First(actor => actor is Spider);
			if (spiderActor != null)
			{
				_spider = (Spider)spiderActor;
			}
			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			// Update relies on Init having found a spider.
			List<MineStatic> mines = _spider!.Mines;
			if (mines.Count > 0)
			{
				for (int i = 0; i < _movingActors.Count; i++)
				{
					Actor actor = _movingActors[i];
					// Only actors that are currently moving are tested, so a mine beside a resting
					// cart doesn't go off.
					if (actor.MoveVectors.Count > 0)
					{
						for (int j = 0; j < mines.Count; j++)
						{
							MineStatic mine = mines[j];
							if (mine.On && mine.Enabled && Zones.IsZonesColliding(actor.Zones, 0, 0, mine.ZonesDetect, 0, 0))
							{
								mine.ForceExplode();
							}
						}
					}
				}
			}
			
			base.Update(elapsedMilliseconds);
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_07_Archives_Old_Library));
	}
}
