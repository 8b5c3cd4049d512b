/*
 * At init, turns off SmartLogic in the walk state of every Being whose id starts with "bad",
 * "good" or "box". This applies only when that walk state is a BehaviourStateWalkTarget. Because
 * it reads StateBaseWalk rather than the current state, it runs once.
 */
using System;
using game.actor;
using game.component;
using game.fsm.behaviour;

namespace game.level.custo
{
	public class Map_dlc1_02_Chapman_game01 : CustomMap
	{
		public override void InitCustomMap()
		{
			
			foreach (game.interactive.InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
			{
				if (interactiveObject.Id.StartsWith("bad") || interactiveObject.Id.StartsWith("good") || interactiveObject.Id.StartsWith("box"))
				{
					var being = interactiveObject.Actor as Being;
					if (being != null)
					{
						var state = being.BehaviourStateMachine.StateBaseWalk as BehaviourStateWalkTarget;
						if (state != null)
						{
							state.SmartLogic = false;
						}
					}
				}
			}
			base.InitCustomMap();
		}
	}
}
