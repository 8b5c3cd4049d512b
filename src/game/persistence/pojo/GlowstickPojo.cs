/*
 * Saves and restores a glowstick's color under key "c", on top of the attributes that ActorPojo
 * provides.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class GlowstickPojo : ActorPojo
    {
        public string Color { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 1 matches the single entry added here.
            return new PojoSerializeAttributes(1, base.GetAttrs()).Add("c", Color);
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "c": Color = PojoSerializeAttributes.GetString(val); break;
                }
            });
        }
    }
}
