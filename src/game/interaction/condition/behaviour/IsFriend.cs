/*
 * Passes when the resolved object is a character whose actor is a Being reporting IsFriend. Other
 * object types fail without IsFriend being called.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.behaviour
{
	public class IsFriend : Condition
	{
		public string Id;

		public IsFriend() : base(ConditionType.BEHAVIOUR_IS_FRIEND)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.Id, activator, activated);

			return interactiveObject != null && ActorType.CHARACTER == interactiveObject.Type && interactiveObject.Actor is Being && interactiveObject.Actor.IsFriend();
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}
	}

}
