/*
 * Keeps a dictionary of items keyed by resource name in step with a Records<ItemPojo> store.
 * Loading rebuilds each item from the catalogue by name and then loads its saved pojo into it.
 * Saving writes each item's CreatePojo result under its ResName. ChangeItem adjusts a count, never
 * below zero, and writes that one item back at once. The file also lists equip items, pages
 * through filtered items in a shared sort order, and checks for a fixed set of familiar items.
 * Lookups lower-case the requested name, so they only find items whose ResName is stored in lower
 * case.
 */
using System;
using game.actor;
using game.item;
using game.item.equip;
using game.item.misc;
using game.logger;
using game.persistence.pojo;
using game.util;
using System.Collections.Generic;

namespace game.persistence
{
    // Persistence of Items/Inventory
    internal static class InventoryRecordsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryRecordsManager));

        internal static void UpdateItemsFromState(Records<ItemPojo> records, Dictionary<string, Item> items)
        {
            foreach (var itemPojo in records.Entries)
            {
                UpdateItemFromState(items, itemPojo);
            }
        }

        /// <summary>
        /// Builds a fresh item with count 0 from the pojo's name and lets LoadFromPojo fill it,
        /// replacing any dictionary entry with the same ResName. A null pojo is ignored; an unknown
        /// name is only warned about.
        /// </summary>
        internal static void UpdateItemFromState(Dictionary<string, Item> items, ItemPojo pojo)
        {
            if (pojo != null)
            {
                Item item = GenerateItem(pojo.Name, 0);
                if (item != null)
                {
                    item.LoadFromPojo(pojo);
                    items[item.ResName] = item;
                }
                else
                {
                    Logger.Warn("Trying to use an item that does not exist : {0}", pojo.Name);
                }
            }
        }

        internal static void UpdateStateFromItems(Records<ItemPojo> records, Dictionary<string, Item> items)
        {
            foreach (Item item in items.Values)
            {
                UpdateStateFromItem(records, item);
            }
        }


        /// <summary>
        /// Overwrites or appends the record under the item's ResName, so each item has at most one
        /// record.
        /// </summary>
        internal static void UpdateStateFromItem(Records<ItemPojo> records, Item item)
        {
            ItemPojo pojo = item.CreatePojo();
            records[item.ResName] = pojo;
        }

        /// <summary>
        /// Returns null when ItemManager throws KeyNotFoundException. An ArgumentException instead
        /// yields a new MiscItem with that name. Each generated item gets the given count and the
        /// current Unix time in milliseconds as FirstInstanceTime, which the sorter uses as a
        /// tie-break.
        /// </summary>
        internal static Item GenerateItem(string itemName, int count)
        {
            Item item;
            try
            {
                item = ItemManager.Instance.GetItem(itemName);
            }
            catch (KeyNotFoundException)
            {
                item = null;
            }
            catch (ArgumentException)
            {
                item = new MiscItem(itemName, 10, 0);
            }

            if (item != null)
            {
                item.SetCountForce(count);
                item.FirstInstanceTime = TimeUtil.ToUnixTimeMilliseconds();
            }

            return item;
        }


        /// <summary>
        /// Applies the delta and floors the count at zero, then persists it. For example, a count
        /// of 3 with a quantity of -5 gives -2, which becomes 0.
        /// </summary>
        internal static Item ChangeItem(Records<ItemPojo> records, Item item, int quantity)
        {
            item.SetCountForce(item.Count + quantity);
            if (item.Count < 0)
            {
                item.SetCountForce(0);
            }

            UpdateStateFromItem(records, item);
            return item;
        }

        /// <summary>
        /// An item missing from the dictionary is generated at count 0 and stored before the delta
        /// is applied. Null is returned only when the name is unknown to the catalogue.
        /// </summary>
        internal static Item ChangeItem(Records<ItemPojo> records, Dictionary<string, Item> items, string itemName, int quantity)
        {
            Item item = GetItem(items, itemName);
            if (item == null)
            {
                item = InventoryRecordsManager.GenerateItem(itemName, 0);
                if (item == null)
                {
                    Logger.Warn("Trying to use an item that does not exist : {0}", itemName);
                    return null;
                }
                items[item.ResName] = item;
            }

            return ChangeItem(records, item, quantity);
        }

        internal static int GetItemCount(Dictionary<string, Item> items, string itemType)
        {
            Item item = GetItem(items, itemType);
            if (item == null)
            {
                return 0;
            }

            return item.Count;
        }
        
        /// <summary>
        /// Returns EQUIP items, sorted, with zero or negative counts left out only when filterEmpty
        /// is true.
        /// </summary>
        internal static List<EquipItem> GetEquipItems(Dictionary<string, Item> items, bool filterEmpty)
        {
            List<EquipItem> itemList = new List<EquipItem>();
            foreach (Item item in items.Values)
            {
                if (ItemType.EQUIP == item.ItemType && (!filterEmpty || item.Count > 0))
                {
                    itemList.Add((EquipItem) item);
                }
            }
            itemList.Sort(_itemSorter);
            return itemList;
        }
        
        
        internal static Item GetItem(Dictionary<string, Item> items, string itemType)
        {
            Item item = null;
            items.TryGetValue(itemType.ToLowerInvariant(), out item);
            return item;
        }

        /// <summary>
        /// Higher SortOrder comes first; on equal SortOrder, the item with the later
        /// FirstInstanceTime comes first.
        /// </summary>
        private static readonly Comparer<Item> _itemSorter = Comparer<Item>.Create((item1, item2) =>
        {
            if (item1.SortOrder != item2.SortOrder)
            {
                return item2.SortOrder.CompareTo(item1.SortOrder);
            }

            return item2.FirstInstanceTime.CompareTo(item1.FirstInstanceTime);
        });


        /// <summary>
        /// Fills listToFill with matching items whose count is positive, plus credits at any count.
        /// It then shifts the requested page to the front and nulls every slot after it, so the
        /// list keeps its full length. Example: 10 items with 4 per page and page 5 gives lastPage
        /// 2, page clamped to 2, items 8 and 9 moved to slots 0 and 1, slots 2 to 9 set to null,
        /// and false returned.
        /// </summary>
        internal static bool FilterItem(Dictionary<string, Item> items, List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes, bool sort)
        {
            listToFill.Clear();
            
            foreach (Item item in items.Values)
            {
                if (itemTypes.Contains(item.ItemType))
                {
                    if (item.Count > 0 || "credits" == item.ResName)
                    {
                        listToFill.Add(item);
                    }
                }
            }
            if (sort)
            {
                listToFill.Sort(_itemSorter);
            }
        
            // last page = nb items / nb per page
            // ex : 5 elts/4 per page = page 1
            // 4 elts/4 per page = page 0
            int lastPage = listToFill.Count / countPerPage;
            // An exact multiple does not start a new page. For example, 8 items at 4 per page
            // gives 8/4 = 2, which is reduced to 1.
            if (lastPage != 0 && listToFill.Count % countPerPage == 0)
            {
                lastPage--;
            }
            page = page <= lastPage ? page : lastPage;
        
            int start = page * countPerPage;
            int end = start + countPerPage;
            end = end <= listToFill.Count ? end : listToFill.Count;
        
            int debug = 0;
            for (int i = start; i < end; i++)
            {
                // The read index i is never behind the write index i - start, so each item is
                // copied before its slot can be overwritten.
                listToFill[i - start] = listToFill[i];
                debug++;
            }
            for (int i = debug; i < listToFill.Count; i++)
            {
                listToFill[i] = null;
            }
        
            // True means a later page exists after the one now shown.
            return page < lastPage;
        }

        /// <summary>
        /// True only when each of the nine familiar items listed below has a positive count; the
        /// lookup treats a missing item as count 0.
        /// </summary>
        internal static bool HasAllFamiliarItems(Dictionary<string, Item> items)
        {
            List<string> familiars = new List<string>(){"fam_bat", "fam_cat", "fam_crow", "fam_owl", "fam_rat", "fam_snake", "fam_spider", "fam_toad", "fam_wolf"};
            for (int i = 0; i < familiars.Count; i++)
            {
                if (GetItemCount(items, familiars[i]) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
