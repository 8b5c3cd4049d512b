/*
 * Forces the hero to LUDICROUS speed on every Update while on this map. On exit it clears the
 * hero's current walk action, triggers the STOP transition and returns the speed to NORMAL, so the
 * hero leaves the map standing at normal speed.
 */
using game.actor;
using game.actor.security;
using game.component;
using game.fsm.behaviour;
using game.fsm.move.actor;
using game.interaction;
using game.interaction.action;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.general;
using game.interaction.action.media;
using game.interaction.behaviour;
using game.interaction.evnt;
using game.interactive;
using game.level;
using game.logger;
using game.sound;
using game.texture;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace game.level.custo
{
	public class Map_dlc1_02_Sintra_House_photo : CustomMap
	{
		public override void Update(int elapsedMilliseconds)
		{
			// Set on every frame, so any other code that changes SpeedType is overridden on the
			// next update.
			Hero hero = InteractivesComponent.Instance.GetHero(true);
			hero.SpeedType = SpeedType.LUDICROUS;
			base.Update(elapsedMilliseconds);
		}

		public override void ExitCustomMap()
		{
			Hero hero = InteractivesComponent.Instance.GetHero(true);
			hero.CurrentWalkAction = null;
			hero.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
			hero.SpeedType = SpeedType.NORMAL;
			base.ExitCustomMap();
		}
	}
}
