/*
 * Passes when the resolved object is an InteractiveContainer that is locked. Any other object
 * type, or no object at all, fails.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.container
{
	public class ContainerLocked : Condition
	{
		public string id;

		public ContainerLocked() : base(ConditionType.CONTAINER_LOCKED)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			return (interactiveObject is InteractiveContainer interactiveContainer) && interactiveContainer.Locked;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
