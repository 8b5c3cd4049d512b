/*
 * Adds a hero's running sound, texture pack, equipped item and glowstick color settings to the
 * attributes of BeingPojo. Each goes under a short key that SetAttrs maps back to its property.
 * GlowstickColorHistory is the only list value: it starts empty and on load is rebuilt from a
 * single string.
 */
using System;
using System.Collections.Generic;

namespace game.persistence.pojo
{
    [Serializable]
    public class HeroPojo : BeingPojo
    {
        public string RunningSound { get; set; }
        public string TexturePackType { get; set; }

        public string TexturePackOption { get; set; }

        public String EquipedItem { get; set; }
        public string GlowstickColor { get; set; }
        public List<string> GlowstickColorHistory { get; set; }

        public HeroPojo()
        {
            // Keeps the history non-null even when loaded data has no "gch" entry.
            this.GlowstickColorHistory = new List<string>();
        }
        
        public override PojoSerializeAttributes GetAttrs()
        {
            // The first argument, 6, matches the number of entries added below.
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(6, base.GetAttrs());
            attrs = attrs.Add("rs", RunningSound);
            attrs = attrs.Add("tpt", TexturePackType);
            attrs = attrs.Add("tpo", TexturePackOption);
            attrs = attrs.Add("eq", EquipedItem);
            attrs = attrs.Add("gc", GlowstickColor);
            attrs = attrs.Add("gch", GlowstickColorHistory);
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            // Apply hands over every stored pair, base-class keys included. Keys not listed here
            // fall through the switch, so these keys must stay distinct from those of the base
            // classes.
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "rs": RunningSound = PojoSerializeAttributes.GetString(val); break;
                    case "tpt": TexturePackType = PojoSerializeAttributes.GetString(val); break;
                    case "tpo": TexturePackOption = PojoSerializeAttributes.GetString(val); break;
                    case "eq": EquipedItem = PojoSerializeAttributes.GetString(val); break;
                    case "gc": GlowstickColor = PojoSerializeAttributes.GetString(val); break;
                    // Splits on the '█' character, so "red█blue" gives a two-item list, and no
                    // color may contain that character.
                    case "gch": GlowstickColorHistory = new List<string>(val.Split('█')); break;
                }
            });
        }
    }
}
