/*
 * Before base init, finds the "sosa_coffee_chat_end" macro and, inside it, the first
 * ActorChangeSolid for "Sosa_coffee" whose Solid is 0. That action's Solid is changed to
 * InteractiveObject.SolidForObject. If either lookup fails, the map data is left unchanged.
 */
#nullable enable

using game.actor;
using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interaction.action.general;
using game.interaction.evnt;
using game.interactive;
using game.logger;

namespace game.level.custo
{
	public class Map_05_Office_Door_E : CustomMap
	{
		public override void InitCustomMap()
		{
			if (Map.Macros.Interactions.Find(interaction => interaction is InteractionMacro && ((InteractionMacro)interaction).Id == "sosa_coffee_chat_end") is InteractionMacro interactionMacro)
			{
				if (interactionMacro.FindFirstChildrenInteraction(interaction => interaction is ActorChangeSolid && ((ActorChangeSolid)interaction).Id == "Sosa_coffee" && ((ActorChangeSolid)interaction).Solid == 0) is ActorChangeSolid changeSolid)
				{
					changeSolid.Solid = InteractiveObject.SolidForObject;
				}
			}
			base.InitCustomMap();
		}

		private new static readonly Logger Logger = LogManager.GetLogger(typeof(Map_05_Office_Door_E));
	}
}
