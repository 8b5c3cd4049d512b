/*
 * Passes when the resolved object is a character whose actor is a Being reporting IsFoe. Other
 * object types fail without IsFoe being called.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.behaviour
{
	public class IsFoe : Condition
	{
		public string Id;

		public IsFoe() : base(ConditionType.BEHAVIOUR_IS_FOE)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.Id, activator, activated);
			return interactiveObject != null && ActorType.CHARACTER == interactiveObject.Type && interactiveObject.Actor is Being && interactiveObject.Actor.IsFoe();
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}
	}
}
