/*
 * Passes when the object resolved from id exists and is flagged movable; an id that resolves to
 * nothing fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorMovable : Condition
	{
		public string id;

		public ActorMovable() : base(ConditionType.ACTOR_MOVABLE)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return interactiveObject != null && interactiveObject.Movable;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
