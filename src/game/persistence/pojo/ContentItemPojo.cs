/*
 * Records one stack in a container, an item type name and a quantity, under the keys "t" and "q"
 * on top of the base Pojo attributes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class ContentItemPojo : Pojo
    {
        public string Itemtype { get; set; }
        public int Quantity { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            var c = new PojoSerializeAttributes(2, base.GetAttrs());
            c = c.Add("t", this.Itemtype);
            return c = c.Add("q", this.Quantity);
        }

        /// <summary>
        /// A missing "q" leaves Quantity at 0 and a missing "t" leaves Itemtype null; any other key
        /// is ignored.
        /// </summary>
        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "t":
                        this.Itemtype = PojoSerializeAttributes.GetString(val);
                        break;
                    case "q":
                        this.Quantity = PojoSerializeAttributes.GetInt(val);
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
