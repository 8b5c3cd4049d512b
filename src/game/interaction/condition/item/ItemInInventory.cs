/*
 * Checks that the persisted inventory holds at least count of the item named by id. The reserved
 * id lighting_item instead sums four light items.
 */
using game.actor;
using game.component;
using game.item;
using game.persistence;
using game.xml;
namespace game.interaction.condition.item
{
	public class ItemInInventory : Condition
	{
		public static readonly string LIGHTING_ITEM = "lighting_item";
		public string id;
		public int count;

		public ItemInInventory() : base(ConditionType.ITEM_IN_INVENTORY)
		{

		}

		public override bool Test(Actor activator, Actor activated)
		{
			if (LIGHTING_ITEM == this.id)
			{
				var flashlightCount = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(ItemManager.FLASHLIGHT1);
				var maxFlashlightCount = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(ItemManager.FLASHLIGHT2);
				var lanternCount = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(ItemManager.LANTERN);
				var glowstickCount = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(ItemManager.GLOWSTICK);

				// The four counts are summed, so one flashlight and one glowstick satisfy count=2.
				return (flashlightCount + maxFlashlightCount + lanternCount + glowstickCount) >= this.count;
			}

			var item = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(this.id);

			// A missing item fails; with count 0, any item that is present passes.
			return item is not null && item.Count >= this.count;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
			count = node.GetIntAttribute("count");
		}
	}
}
