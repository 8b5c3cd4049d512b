/*
 * Stores inventory for a save state in two forms: the serialized Records and a live dictionary of
 * Item objects keyed by string, which most queries and name-based changes use. Loading rebuilds
 * the dictionary from Records, and saving writes the dictionary back into Records, so the two are
 * synchronized only at those points.
 */
using game.item;
using game.item.equip;
using game.logger;
using game.persistence.pojo;
using System;
using System.Collections.Generic;

namespace game.persistence
{
    public class LegacyInventoryPersistenceManager : LegacyAbstractPersistenceManager<ItemPojo>, IInventoryPersistenceManager
    {

        private static readonly Logger LOGGER = LogManager.GetLogger(typeof(LegacyInventoryPersistenceManager));

        // Inventory record handling
        private static readonly String INVENTORY = "i";

        private readonly Dictionary<String, Item> _items;

        public LegacyInventoryPersistenceManager()
        {
            _items = new Dictionary<String, Item>();
        }

        /**
         * Charge les items de la partie depuis le fichier de sauvegarde 
         */
        public override void LoadState(string name)
        {
            // Order matters: Records is replaced first, then the dictionary is emptied and items
            // reinitialized before being refilled from the new Records.
            base.LoadState(name);
            _items.Clear();
            ItemManager.Instance.ReinitItems();
            InventoryRecordsManager.UpdateItemsFromState(Records, _items);
        }

        public override void SaveStateAs(String name)
        {
            // Pushes the live dictionary into Records before the base class serializes it.
            InventoryRecordsManager.UpdateStateFromItems(Records, _items);
            base.SaveStateAs(name);
        }

        public Item ChangeItem(Item item, int quantity)
        {
            // This overload passes only Records, unlike the name-based one, which also receives
            // the dictionary.
            return InventoryRecordsManager.ChangeItem(Records, item, quantity);
        }

        public Item ChangeItem(string itemName, int quantity)
        {
            return InventoryRecordsManager.ChangeItem(Records, _items, itemName, quantity);
        }

        public int GetItemCount(string itemType)
        {
            return InventoryRecordsManager.GetItemCount(_items, itemType);
        }
        public List<EquipItem> GetEquipItems(bool filterEmpty)
        {
            return InventoryRecordsManager.GetEquipItems(_items, filterEmpty);
        }
        public Item GetItem(string itemType)
        {
            return InventoryRecordsManager.GetItem(_items, itemType);
        }

        public bool FilterItem(List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes, bool sort)
        {
            return InventoryRecordsManager.FilterItem(_items, listToFill, page, countPerPage, itemTypes, sort);
        }

        public bool HasAllFamiliarItems()
        {
            return InventoryRecordsManager.HasAllFamiliarItems(_items);
        }

        /// <summary>
        /// Returns the live dictionary itself, so callers that change it, such as ResetCurrentState
        /// clearing it, change this manager's state directly.
        /// </summary>
        public Dictionary<string, Item> Items
        {
            get
            {
                return _items;
            }
        }

        protected override String RecordName
        {
            get
            {
                return INVENTORY;
            }
        }
        protected override Logger Logger
        {
            get
            {
                return LOGGER;
            }
        }
    }
}
