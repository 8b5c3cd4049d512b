/*
 * Checks the item currently in use, which is held in the static CurrentlyUsedItem shared by every
 * instance.
 */
using game.actor;
using game.item.use;
using game.persistence;
using game.xml;
namespace game.interaction.condition.item
{
	public class ItemUsed : Condition
	{
		public static readonly string ANY_ITEM = "any_item";
		/// <summary>
		/// Nothing in this class assigns it; all ItemUsed conditions read the same value.
		/// </summary>
		public static UseItem CurrentlyUsedItem;
		public string id;

		public ItemUsed() : base(ConditionType.ITEM_USED)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			if (ANY_ITEM == id)
			{
				// With any_item, the test passes whenever some item is in use.
				return CurrentlyUsedItem != null;
			}
			 
			if (CurrentlyUsedItem == null)
			{ 
				return false;
			}
			
			// Passes when the inventory entry for id is the same object as the item in use.
			return PersistenceManager.Instance.InventoryPersistenceManager.GetItem(id) == CurrentlyUsedItem;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
