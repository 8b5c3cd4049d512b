/*
 * Passes when the resolved object is a character whose actor is a Being reporting IsObject. Other
 * object types fail without IsObject being called.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.behaviour
{
	public class IsObject : Condition
	{
		public string Id;

		public IsObject() : base(ConditionType.BEHAVIOUR_IS_OBJECT)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.Id, activator, activated);

			return interactiveObject != null && ActorType.CHARACTER == interactiveObject.Type && interactiveObject.Actor is Being && interactiveObject.Actor.IsObject();
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}
	}
}
