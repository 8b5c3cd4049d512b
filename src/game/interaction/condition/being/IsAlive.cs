/*
 * Passes when the resolved object is a character whose actor is a Being with Alive set.
 * Non-characters, and ids that resolve to nothing, fail.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.being
{
	public class IsAlive : Condition
	{
		public string id;

		public IsAlive() : base(ConditionType.BEING_IS_ALIVE)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			return interactiveObject != null && ActorType.CHARACTER == interactiveObject.Type && interactiveObject.Actor is Being being && being.Alive;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
