/*
 * Carries an actor behaviour. Its three type strings travel as simple attributes and the nested
 * WalkPojo as a complex type under "wp"; each part is read back by the matching Set method after
 * the base class has read its own part.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BehaviourPojo : Pojo
    {
        public WalkPojo WalkPojo { get; set; }
        public string MoodType { get; set; }
        public string SightType { get; set; }
        public string SpeedType { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // 3 matches the three Add calls.
            var c = new PojoSerializeAttributes(3, base.GetAttrs());
            c = c.Add("mo", this.MoodType);
            c = c.Add("si", this.SightType);
            return c = c.Add("sp", this.SpeedType);
        }

        /// <summary>
        /// WalkPojo is not flattened into attributes but stored whole as one complex entry under
        /// "wp".
        /// </summary>
        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            return new PojoSerializeComplexTypes(1, base.GetComplexTypes()).Add("wp", this.WalkPojo);
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "mo":
                        this.MoodType = PojoSerializeAttributes.GetString(val);
                        break;
                    case "si":
                        this.SightType = PojoSerializeAttributes.GetString(val);
                        break;
                    case "sp":
                        this.SpeedType = PojoSerializeAttributes.GetString(val);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Only the first object under "wp" is used and cast to WalkPojo; without that key,
        /// WalkPojo stays null.
        /// </summary>
        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "wp":
                        this.WalkPojo = (WalkPojo)serializables[0];
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
