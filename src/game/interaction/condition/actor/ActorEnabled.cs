/*
 * Passes when the object resolved from id exists and is enabled; an id that resolves to nothing
 * fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorEnabled : Condition
	{
		public string id;

		public ActorEnabled() : base(ConditionType.ACTOR_ENABLED)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return interactiveObject != null && interactiveObject.Enabled;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
