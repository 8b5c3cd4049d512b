/*
 * Implements inventory persistence with two stores, Records of ItemPojo and a dictionary of Item
 * keyed by string with a starting capacity of 128, and delegates each call to
 * InventoryRecordsManager. Only the ChangeItem overloads receive Records, and every query reads
 * just the Items dictionary.
 */
using System.Collections.Generic;
using game.item;
using game.item.equip;
using game.persistence.pojo;

namespace game.persistence.compact
{
    public class CompactInventoryPersistenceManager : IInventoryPersistenceManager
    {
        protected internal Records<ItemPojo> Records = new Records<ItemPojo>();
        protected internal readonly Dictionary<string, Item> Items = new Dictionary<string, Item>(128);

        /// <summary>
        /// This overload hands over only Records and not Items, while the name-based overload below
        /// passes both stores.
        /// </summary>
        public Item ChangeItem(Item item, int quantity)
        {
            return InventoryRecordsManager.ChangeItem(Records, item, quantity);
        }

        public Item ChangeItem(string itemName, int quantity)
        {
            return InventoryRecordsManager.ChangeItem(Records, Items, itemName, quantity);
        }

        public int GetItemCount(string itemType)
        {
            return InventoryRecordsManager.GetItemCount(Items, itemType);
        }

        public List<EquipItem> GetEquipItems(bool filterEmpty)
        {
            return InventoryRecordsManager.GetEquipItems(Items, filterEmpty);
        }

        public Item GetItem(string itemType)
        {
            return InventoryRecordsManager.GetItem(Items, itemType);
        }

        public bool FilterItem(List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes,
            bool sort)
        {
            return InventoryRecordsManager.FilterItem(Items, listToFill, page, countPerPage, itemTypes, sort);
        }

        public bool HasAllFamiliarItems()
        {
            return InventoryRecordsManager.HasAllFamiliarItems(Items);
        }
    }
}
