/*
 * Passes when the resolved object is an InteractiveContainer whose content reports nothing for the
 * activator. A non-container fails rather than counting as empty.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.container
{
	public class ContainerIsEmpty : Condition
	{
		public string id;

		public ContainerIsEmpty() : base(ConditionType.CONTAINER_IS_EMPTY)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);

			return (interactiveObject is InteractiveContainer interactiveContainer) && !interactiveContainer.ContentContainer.HasContent(activator);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
