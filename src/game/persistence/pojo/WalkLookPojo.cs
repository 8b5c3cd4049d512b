/*
 * Stores a look target string under "l" and a see-through flag under "s", with the flag read back
 * by GetBool.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkLookPojo : WalkPojo
    {
        public string LookTarget { get; set; }
        public bool SeeThrough { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 2 matches the entries added below. Keys not matched in SetAttrs are
            // ignored.
            PojoSerializeAttributes attrs = new PojoSerializeAttributes(2, base.GetAttrs());
            attrs = attrs.Add("l", LookTarget);
            attrs = attrs.Add("s", SeeThrough);
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "l": LookTarget = PojoSerializeAttributes.GetString(val); break;
                    case "s": SeeThrough = PojoSerializeAttributes.GetBool(val); break;
                }
            });
        }
    }
}
