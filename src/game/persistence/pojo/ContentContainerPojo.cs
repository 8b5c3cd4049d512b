/*
 * Extends the actor pojo for containers. The Locked flag joins the attributes under "l", and the
 * list of content items is stored as a complex type under "i" together with the item type's name.
 */
using System;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    public class ContentContainerPojo : ActorPojo
    {
        public System.Collections.Generic.List<ContentItemPojo> Items { get; set; }

        public bool Locked { get; set; }

        /// <summary>
        /// Items starts as an empty list, so a container loaded without an "i" key has no items
        /// rather than a null list.
        /// </summary>
        public ContentContainerPojo()
        {
            this.Items = new System.Collections.Generic.List<ContentItemPojo>();
        }

        public override PojoSerializeAttributes GetAttrs()
        {
            // 1 matches the single Add.
            return new PojoSerializeAttributes(1, base.GetAttrs()).Add("l", this.Locked);
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            return new PojoSerializeComplexTypes(1, base.GetComplexTypes()).Add("i", this.Items, typeof(ContentItemPojo).ToString());
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "l":
                        this.Locked = PojoSerializeAttributes.GetBool(val);
                        break;
                    default:
                        break;
                }
            });
        }

        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "i":
                        // The loaded objects are copied into a ContentItemPojo array and wrapped
                        // in a new list, replacing whatever Items held.
                        var array = new ContentItemPojo[serializables.Length];
                        Array.Copy(serializables, array, serializables.Length);
                        this.Items = new System.Collections.Generic.List<ContentItemPojo>(array);
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
