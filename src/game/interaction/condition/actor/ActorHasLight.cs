/*
 * Passes when the resolved object's actor has at least one light that is on. An empty light list,
 * or an id that resolves to nothing, gives false.
 */
using System.Linq;
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorHasLight : Condition
	{
		public string id;

		public ActorHasLight() : base(ConditionType.ACTOR_HAS_LIGHT)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			if (interactiveObject != null)
			{
				return interactiveObject.Actor.Lights.Any(light => light.On);
			}
			return false;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
