/*
 * Stores three integer settings, area, walk time and wait time, under keys "wa", "wkt" and "wit".
 * WalkPojo and Pojo add no entries of their own, so these three are the full set.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkRandomPojo : WalkPojo
    {
        public int WalkArea { get; set; }
        public int WalkTime { get; set; }
        public int WaitTime { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 3 matches the entries below; SetAttrs reads each back through GetInt.
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(3, base.GetAttrs());
            attrs = attrs.Add("wa", WalkArea);
            attrs = attrs.Add("wkt", WalkTime);
            attrs = attrs.Add("wit", WaitTime);
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "wa": WalkArea = PojoSerializeAttributes.GetInt(val); break;
                    case "wkt": WalkTime = PojoSerializeAttributes.GetInt(val); break;
                    case "wit": WaitTime = PojoSerializeAttributes.GetInt(val); break;
                }
            });
        }
    }
}
