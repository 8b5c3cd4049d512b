/*
 * Collects every Being whose id starts with "BH" at init. On each Update, it turns off SmartLogic
 * for any of them currently in a BehaviourStateWalkTarget.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.component;
using game.fsm.behaviour;

namespace game.level.custo
{
	public class Map_dlc1_02_Chapman_game03 : CustomMap
	{
		
		private List<Being> _beingsToChange = new List<Being>();

		public override void InitCustomMap()
		{
			foreach (game.interactive.InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
			{
				if (interactiveObject.Id.StartsWith("BH"))
				{
					var being = interactiveObject.Actor as Being;
					if (being != null)
					{
						_beingsToChange.Add(being);
					}
				}
			}
			
			base.InitCustomMap();
		}

		public override void Update(int elapsedMilliseconds)
		{
			for (int i = _beingsToChange.Count-1; i >= 0; i--)
			{
				// Reads CurrentState rather than a fixed walk state, so it repeats every frame to
				// catch beings that enter a walk-target state later.
				var state = _beingsToChange[i].BehaviourStateMachine.CurrentState as BehaviourStateWalkTarget;
				if (state != null)
				{
					state.SmartLogic = false;
				}
			}
			
			base.Update(elapsedMilliseconds);
		}
	}
}
