/*
 * Compares the resolved actor's CurrentOrientation with an orientation read from the XML
 * orientation attribute.
 */
using game.actor;
using game.interactive;
using game.sprite;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorOrientation : Condition
	{
		public string id;
		public OrientationType orientationType;

		public ActorOrientation() : base(ConditionType.ACTOR_ORIENTATION)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return interactiveObject != null && interactiveObject.Actor.CurrentOrientation == this.orientationType;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			this.id = node.GetAttribute(Interaction.ID);
			// The attribute text is turned into an OrientationType by OrientationType.Get, and
			// Test compares it with the actor's current value.
			this.orientationType = OrientationType.Get(node.GetAttribute("orientation"));
		}
	}
}
