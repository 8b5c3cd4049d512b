/*
 * Passes only when the resolved object is an InteractiveCharacter with Sneaking set. Any other
 * object type, or no object at all, fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.being
{
	public class IsSneaking : Condition
	{
		public string id;

		public IsSneaking() : base(ConditionType.BEING_IS_SNEAKING)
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
