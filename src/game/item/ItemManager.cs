/*
 * Singleton registry of item prototypes built from the items descriptor under the content
 * directory. ParseItems walks the XML and turns each item node into an Item through CreateItem. It
 * then derives sorted name lists per category and a ResName-to-sort map. ReinitItems reads that
 * map, so it needs a successful ParseItems first. GetItem returns the shared prototype, while
 * GetItemInInventory asks the persistence layer for the inventory's copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.common;
using game.item.equip;
using game.item.health;
using game.item.use;
using game.logger;
using game.persistence;
using game.util;
using game.xml;

namespace game.item
{
    public class ItemManager
    {
        /// <summary>
        /// Format pattern whose {0} is replaced by SettingsGlobal.ContentDirectory.
        /// </summary>
        public static readonly string DescriptorPath = "{0}/data/items";

        /// <summary>
        /// Values of the type attribute; HEALTH also serves as the name of the attribute that
        /// carries the restore amount.
        /// </summary>
        public static readonly string EQUIP = "equip";
        public static readonly String USE = "use";
        public static readonly String HEALTH = "health";
        public static readonly String MISC = "misc";

        /// <summary>
        /// CreateItem and ReinitItems compare descriptor names against these values to pick
        /// dedicated item classes.
        /// </summary>
        public static readonly string GLOWSTICK = "glowstick";
        public static readonly string FLASHLIGHT1 = "flashlight1";
        public static readonly string FLASHLIGHT2 = "flashlight2";
        public static readonly string LANTERN = "lantern";
        public static readonly string BATTERIES = "batteries";
        public static readonly string PEN = "pen";
        public static readonly string CANDY = "candy";
  
        private static readonly string ITEMS = "items";
        private static readonly string ITEM = "item";
        private static readonly string TYPE = "type";
        private static readonly string NAME = "name";
        private static readonly string SORT = "sort";
        private static readonly string MAX = "max";
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ItemManager));
        
        /// <summary>
        /// One prototype per descriptor name; a later node with the same name replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, Item>  _items = new Dictionary<string, Item>();
        
        /// <summary>
        /// Holds descriptor names, while the category lists and _itemSort hold ResName values. The
        /// two agree as long as the names contain no capitals.
        /// </summary>
        private List<string> _itemList = new List<string>();
        
        /// <summary>
        /// ResName to sort order as read from the descriptor, kept so ReinitItems can give fresh
        /// instances their configured order.
        /// </summary>
        private Dictionary<string, int> _itemSort = new Dictionary<string, int>();

        private List<string> _equipItemList = new List<string>();
        
        private List<string> _useItemList = new List<string>();
        
        private List<string> _healthItemList = new List<string>();

        private static readonly Lazy<ItemManager> Lazy = new Lazy<ItemManager>(() => new ItemManager());

        public static ItemManager Instance => Lazy.Value;

        /// <summary>
        /// Clears the lists, parses, then derives the lists from _items. Any exception is logged
        /// and swallowed, so a failure part way through can leave the registry partly filled.
        /// </summary>
        public void ParseItems()
        {
            _items.Clear();
            _itemList.Clear();
            _equipItemList.Clear();
            _useItemList.Clear();
            _healthItemList.Clear();
            
            Logger.Info("Parsing items descriptor");
            try
            {
                String path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
                Logger.Debug(" - descriptor path : {0}", path);

                // Called for each XML node; only "item" nodes are used. A missing sort, max or
                // health defaults to 0 and a missing type defaults to misc. Nodes without a name
                // are skipped.
                Action<Xmlnode> f = delegate(Xmlnode node)
                {
                    if (node.Name == ITEM)
                    {
                        string type = node.GetAttribute(TYPE, MISC);
                        string name = node.GetAttribute(NAME);
                        int sort = node.GetIntAttribute(SORT, 0);
                        int max = node.GetIntAttribute(MAX, 0);
                        int health = node.GetIntAttribute(HEALTH, 0);

                        if (!String.IsNullOrEmpty(name))
                        {
                            _items[name] = CreateItem(type, name, sort, max, health);
                        }
                    }
                }; 
                
                XmlParser.Parse(path, f, null, delegate(string s, Exception exception) { Logger.Error(exception, s); });

                // Ordinal sorting makes the order independent of culture; capitals sort first, so
                // "Zeta" comes before "apple".
                _itemList.AddRange(_items.Keys);
                _itemList.Sort(StringComparer.Ordinal);

                foreach (Item item in _items.Values)
                {
                    _itemSort[item.ResName] = item.SortOrder;
                }

                _equipItemList.AddRange(_items.Values.Where(item => item is EquipItem).Select(item => item.ResName));
                _equipItemList.Sort(StringComparer.Ordinal);

                // HealthItem derives from UseItem, so health items appear both in this list and in
                // the health list.
                _useItemList.AddRange(_items.Values.Where(item => item is UseItem).Select(item => item.ResName));
                _useItemList.Sort(StringComparer.Ordinal);

                _healthItemList.AddRange(_items.Values.Where(item => item is HealthItem).Select(item => item.ResName));
                _healthItemList.Sort(StringComparer.Ordinal);
 
                Logger.Info("Created {0} items", _items.Count);
                foreach (var pair in _items)
                {
                    Item item = pair.Value;
                    Logger.Trace(" - item {0} :  {1}  : {2} : {3} ", pair.Key, item.ItemType, item.ResName, item.Texture);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading items");
            }
        }
      
        /// <summary>
        /// Dictionary indexer: an unknown name throws KeyNotFoundException instead of returning
        /// null.
        /// </summary>
        public Item GetItem(String name)
        {
            return _items[name];
        }

        public Item GetItemInInventory(String name)
        {
            return PersistenceManager.Instance.InventoryPersistenceManager.GetItem(name);
        }

        /// <summary>
        /// Dedicated classes are matched by name first, so for them the type and max attributes are
        /// ignored and only sort is applied; a "pen" node with type misc still yields a Pen.
        /// Otherwise the type string picks the generic class, and any unrecognised type becomes
        /// MiscItem. The health value reaches only HealthItem. A null or empty name returns null.
        /// </summary>
        public Item CreateItem(string type, string name, int sort, int max, int health)
        {
            if (!string.IsNullOrEmpty(name))
            {
                if (GLOWSTICK.Equals(name))
                {
                    return new Glowstick {SortOrder = sort};
                }

                if (FLASHLIGHT1.Equals(name))
                {
                    return new Flashlight1 {SortOrder = sort};
                }

                if (FLASHLIGHT2.Equals(name))
                {
                    return new Flashlight2 {SortOrder = sort};
                }

                if (LANTERN.Equals(name))
                {
                    return new Lantern {SortOrder = sort};
                }
       
                if (PEN.Equals(name))
                {
                    return new Pen {SortOrder = sort};
                }

                if (CANDY.Equals(name))
                {
                    return new Candy {SortOrder = sort};
                }
                
                // default
                switch (type)
                {
                    case "equip":
                        return new EquipItem(name, sort, max);
                    case "health":
                        return new HealthItem(name, health, sort, max);
                    case "use":
                        return new UseItem(name, sort, max);
                    default:
                        return new misc.MiscItem(name, sort, max);
                }
            }
            return null;
        }

       
        /// <summary>
        /// Replaces the named-item prototypes with fresh instances, dropping any state the old
        /// objects carried, and restores each one's sort order from _itemSort. If one of these
        /// items was absent from the descriptor, the _itemSort lookup throws KeyNotFoundException.
        /// </summary>
        public void ReinitItems()
        {
            Glowstick glowstick = new Glowstick();
            glowstick.SortOrder = _itemSort[glowstick.ResName];
            _items[GLOWSTICK] = glowstick;

            Flashlight1 flashlight1 = new Flashlight1();
            flashlight1.SortOrder = _itemSort[flashlight1.ResName];
            _items[FLASHLIGHT1] = flashlight1;

            Flashlight2 flashlight2 = new Flashlight2();
            flashlight2.SortOrder = _itemSort[flashlight2.ResName];
            _items[FLASHLIGHT2] = flashlight2;

            Lantern lantern = new Lantern();
            lantern.SortOrder = _itemSort[lantern.ResName];
            _items[LANTERN] = lantern;

            
            Pen pen = new Pen();
            pen.SortOrder = _itemSort[pen.ResName];
            _items[PEN] = pen;
            
            Candy candy = new Candy();
            candy.SortOrder = _itemSort[candy.ResName];
            _items[CANDY] = candy;
        }
    }
}
