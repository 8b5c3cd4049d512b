/*
 * Keeps a reference to the "boss" SecurityBoss so the RESET_BOSS script action can reset it before
 * resolving its children. Init also removes the first FreezeGameAll found under the "socket_1st"
 * macro.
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
	public class Map_dlc1_03_Security_Boss : CustomMap
	{
		private SecurityBoss _boss;

		public Map_dlc1_03_Security_Boss()
		{
			// _boss is set only in InitCustomMap, so this action relies on init having run.
			CustomActions["RESET_BOSS"] = new JavaActionExec<JavaAction, Actor>(
				(action, actor) =>
				{
					this._boss.Reset();
					action.ResolveChildActions(actor, null);
				}
			);
		}

		public override void InitCustomMap()
		{
			_boss = (SecurityBoss)InteractivesComponent.Instance.GetInteractiveObject("boss").Actor;

			if (Map.Macros.FindFirstChildrenInteraction(interaction => interaction is InteractionMacro && ((InteractionMacro)interaction).Id == "socket_1st") is InteractionMacro interactionMacro)
			{
				if (interactionMacro.FindFirstChildrenInteraction(interaction => interaction is FreezeGameAll) is FreezeGameAll freezeGameAll)
				{
					// It is removed from its own ParentContainer, which may be nested below the
					// macro.
					freezeGameAll.ParentContainer.RemoveInteraction(freezeGameAll);
				}
			}
			base.InitCustomMap();
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_dlc1_03_Security_Boss));
	}
}
