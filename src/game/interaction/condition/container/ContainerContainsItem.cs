/*
 * Passes when the resolved object is an InteractiveContainer whose content holds the item named by
 * the item attribute. HasItem also receives the activator. Non-containers fail.
 */
using game.actor;
using game.interactive;
using game.xml;
namespace game.interaction.condition.container
{
	public class ContainerContainsItem : Condition
	{
		public string id;
		public string item;

		public ContainerContainsItem() : base(ConditionType.CONTAINER_CONTAINS_ITEM)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			var interactiveObject = GetInteractiveObjectForId(this.id, activator, activated);
			return (interactiveObject is InteractiveContainer interactiveContainer) && interactiveContainer.ContentContainer.HasItem(activator, this.item);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			item = node.GetAttribute("item");
		}
	}
}
