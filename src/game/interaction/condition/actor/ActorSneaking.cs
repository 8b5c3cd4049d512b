/*
 * Passes only when the resolved object is an InteractiveCharacter with Sneaking set. Any other
 * object type, or no object at all, fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.actor
{
	public class ActorSneaking : Condition
	{
		public string id;
		
		public ActorSneaking() : base(ConditionType.ACTOR_SNEAKING)
		{
		}
		
		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return (interactiveObject is InteractiveCharacter interactiveCharacter) && interactiveCharacter.Sneaking;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
