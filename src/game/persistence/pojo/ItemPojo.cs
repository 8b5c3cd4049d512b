/*
 * Persists an item's name, quantity, first-instance time and three free-form extra strings as
 * keyed attributes. Quantity and FirstInstanceTime are stored as numbers and parsed back with
 * GetInt and GetLong; the rest are strings.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class ItemPojo : Pojo
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
        public string ExtraValue1 { get; set; }
        public string ExtraValue2 { get; set; }
        public string ExtraValue3 { get; set; }
        public long FirstInstanceTime { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 6 matches the entries added. Their order does not matter on load, because
            // SetAttrs matches by key.
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(6, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("q", Quantity);
            attrs = attrs.Add("f", FirstInstanceTime);
            attrs = attrs.Add("e1", ExtraValue1);
            attrs = attrs.Add("e2", ExtraValue2);
            attrs = attrs.Add("e3", ExtraValue3);
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                // Keys not listed here, including any from the base class, are ignored.
                switch (id)
                {
                    case "n": Name = PojoSerializeAttributes.GetString(val); break;
                    case "q": Quantity = PojoSerializeAttributes.GetInt(val); break;
                    case "f": FirstInstanceTime = PojoSerializeAttributes.GetLong(val); break;
                    case "e1": ExtraValue1 = PojoSerializeAttributes.GetString(val); break;
                    case "e2": ExtraValue2 = PojoSerializeAttributes.GetString(val); break;
                    case "e3": ExtraValue3 = PojoSerializeAttributes.GetString(val); break;
                }
            });
        }
    }
}
