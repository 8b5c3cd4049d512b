/*
 * Base for every inventory entry. The constructor derives a snake_case resource name from a class
 * name, builds the "item.<res>.name" and "item.<res>.desc" text keys from it, and looks up
 * inventory and look textures; if a lookup throws, that texture stays null. Count, sort order, the
 * three extra strings and the first-instance timestamp are mutable state. CreatePojo copies that
 * state out and LoadFromPojo copies it back in. Subclasses decide through ItemActions which
 * actions the item offers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using game.item.action;
using game.item.equip;
using game.item.health;
using game.item.misc;
using game.item.use;
using game.persistence.pojo;
using game.texture;
using game.util;

namespace game.item
{
    /**
     * Items represent an abstraction of game inventory entry which can be displayed in the game inventory and used or equipped for use.
     */
    public abstract class Item
    {
        private readonly string name;
        private readonly string resName;
        private readonly string description;
        private readonly int maxCount;
        protected ItemType type;
        protected int sortOrder;
        
        /// <summary>
        /// Prefix for texture keys: with resName "candy" the constructor asks for
        /// "ui_item_candy_inventory" and "ui_item_candy_look".
        /// </summary>
        private static String TEXT_PREFIX = "ui_item_";

        private Texture texture;
        private Texture textureLook;
        private int count;
        protected string extraValue1 = null;
        protected string extraValue2 = null;
        protected string extraValue3 = null;
        /// <summary>
        /// Milliseconds from TimeUtil at construction; LoadFromPojo overwrites it with the stored
        /// value.
        /// </summary>
        protected long firstInstanceTime;

        public Item(ItemType type, string className, int sortOrder, int maxCount)
        {
            this.type = type;
            this.sortOrder = sortOrder;
            this.firstInstanceTime = TimeUtil.ToUnixTimeMilliseconds();
            this.maxCount = maxCount;
            count = 0;

            // A null className falls back to the runtime type name, so a subclass that passes null
            // gets its resource name from its own class; for example Candy becomes "candy".
            resName = FormatResName(className != null ? className : this.GetType().Name);
            name = "item." + resName + ".name";
            description = "item." + resName + ".desc";
            
            // A missing texture is not treated as an error: the exception is swallowed and the
            // property stays null, so callers must cope with a null Texture or TextureLook.
            try
            {
                this.texture = TextureManager.Instance.GetTexture(TEXT_PREFIX + resName + "_inventory");
            } catch (Exception) { /* non existent */ }

            try
            {
                textureLook = TextureManager.Instance.GetTexture(TEXT_PREFIX + resName + "_look");
            } catch (Exception) { /* non existent */ }
        }

        /// <summary>
        /// Returns false for a null action and otherwise whatever the action reports; the item's
        /// own state is not consulted.
        /// </summary>
        public bool ExecuteAction (ItemAction action)
        {
            return action != null ? action.ExecuteAction() : false;
        }

        /// <summary>
        /// Turns PascalCase into lower snake_case by lowering each ASCII capital and putting an
        /// underscore before it, except at the very start. "EquipItem" gives "equip_item" and
        /// "Flashlight1" gives "flashlight1". Lowercase letters, digits and underscores pass
        /// through, so an already snake_case name is unchanged. Consecutive capitals each get their
        /// own underscore, so "ABC" becomes "a_b_c".
        /// </summary>
        public string FormatResName(string name)
        {
            StringBuilder sb = new StringBuilder(name.Length+3);
            foreach (char c in name)
                {
                if (c >= 'A' && c <= 'Z')
                {
                    if(sb.Length!=0) { sb.Append("_"); }
                    sb.Append(Char.ToLowerInvariant(c));
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        public string GetStringCount()
        {
            return Count.ToString();
        }

        public string Name => name;

        public string ResName => resName;

        public virtual string Description => description;
        
        public Texture Texture => texture;
        
        public Texture TextureLook => textureLook;
        
        public ItemType ItemType => type;

        public int SortOrder { get => sortOrder; set => sortOrder = value; }

        public int MaxCount => maxCount;

        /// <summary>
        /// Plain setter with no check against MaxCount; any value, including a negative one, is
        /// stored.
        /// </summary>
        public int Count { get => count; set => count = value; }
        
        /** This method doesn't check the max count, so Count property can be still modified after this call */
        public void SetCountForce(int count) {
            this.Count = count;
        }

        public string ExtraValue1 { get => extraValue1; set => extraValue1 = value; }
        
        public string ExtraValue2 { get => extraValue2; set => extraValue2 = value; }
        
        public string ExtraValue3 { get => extraValue3; set => extraValue3 = value; }
        
        public long FirstInstanceTime { get => firstInstanceTime; set => firstInstanceTime = value; }

        public abstract List<ItemAction> ItemActions { get; }

        /// <summary>
        /// The pojo's Name holds ResName, not the "item.&lt;res&gt;.name" text key held by the Name
        /// property.
        /// </summary>
        public virtual ItemPojo CreatePojo()
        {
            return new ItemPojo
            {
                Name = ResName, Quantity = Count, ExtraValue1 = ExtraValue1, ExtraValue2 = ExtraValue2, ExtraValue3 = ExtraValue3,
                FirstInstanceTime = this.firstInstanceTime
            };
        }

        /// <summary>
        /// Restores only the mutable fields. Name, type, max count and textures come from the
        /// constructor, so an object of the right item class must exist before loading.
        /// </summary>
        public virtual void LoadFromPojo(ItemPojo pojo)
        {
            Count = pojo.Quantity;
            extraValue1 = pojo.ExtraValue1;
            extraValue2 = pojo.ExtraValue2;
            extraValue3 = pojo.ExtraValue3;
            this.firstInstanceTime = pojo.FirstInstanceTime;
        }
    }
}
