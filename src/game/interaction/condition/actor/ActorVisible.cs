/*
 * Passes when the resolved object exists and its Visible flag is set; an id that resolves to
 * nothing fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorVisible : Condition
	{
		public string id;
		
		public ActorVisible() : base(ConditionType.ACTOR_VISIBLE)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return interactiveObject != null && interactiveObject.Visible;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
