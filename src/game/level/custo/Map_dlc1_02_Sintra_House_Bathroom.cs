/*
 * Makes sure the ActorChangeEnabled for "kate_bath" sits inside the bath's cutscene action. If the
 * first MEDIA_PLAY_CUTSCENE under "bath" doesn't hold it, the action is looked for in the
 * cutscene's parent container. If found there, it is removed from its own parent and added to the
 * cutscene.
 */
using game.actor;
using game.actor.security;
using game.component;
using game.fsm.behaviour;
using game.interaction;
using game.interaction.action;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.general;
using game.interaction.action.media;
using game.interaction.evnt;
using game.interactive;
using game.level;
using game.logger;
using game.sound;
using game.texture;
using game.zone;

namespace game.level.custo
{
	public class Map_dlc1_02_Sintra_House_Bathroom : CustomMap
	{
		public override void InitCustomMap()
		{
			if (InteractivesComponent.Instance.GetInteractiveObject("bath").FindFirstChildrenInteractionOfType(InteractionActionType.MEDIA_PLAY_CUTSCENE.ToString()) is PlayCutscene cutscene)
			{
				ActorChangeEnabled? actorChangeEnabled = cutscene.FindFirstChildrenInteraction(interaction => interaction is ActorChangeEnabled && ((ActorChangeEnabled)interaction).Id == "kate_bath") as ActorChangeEnabled;
				if (actorChangeEnabled == null)
				{
					actorChangeEnabled = cutscene.ParentContainer.FindFirstChildrenInteraction(interaction => interaction is ActorChangeEnabled && ((ActorChangeEnabled)interaction).Id == "kate_bath") as ActorChangeEnabled;
					if (actorChangeEnabled != null)
					{
						// Removing it first keeps the action from being held by two containers at
						// once.
						actorChangeEnabled.ParentContainer.RemoveInteraction(actorChangeEnabled);
						cutscene.AddInteraction(actorChangeEnabled);
					}
				}
			}
			base.InitCustomMap();
		}
	}
}
