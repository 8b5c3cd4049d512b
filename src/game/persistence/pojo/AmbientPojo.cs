/*
 * Carries the saved settings of an ambient sound source and maps its seven properties to short
 * attribute keys and back, on top of the base Pojo's attributes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class AmbientPojo : Pojo
    {
        public string Name { get; set; }
        public string Source { get; set; }
        public string Channel { get; set; }
        public float MaxVolume { get; set; }
        public int MaxRadius { get; set; }
        public int MinRadius { get; set; }
        public int Loop { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // 7 matches the Add calls that follow, and each key here must match a case in
            // SetAttrs.
            var c = new PojoSerializeAttributes(7, base.GetAttrs());
            c = c.Add("na", this.Name);
            c = c.Add("so", this.Source);
            c = c.Add("ch", this.Channel);
            // MaxVolume is the only float and goes through GetFloat, while the radii and Loop are
            // ints.
            c = c.Add("mv", this.MaxVolume);
            c = c.Add("mxr", this.MaxRadius);
            c = c.Add("mnr", this.MinRadius);
            return c = c.Add("lp", this.Loop);
        }

        /// <summary>
        /// Base keys are read first from the same attrs, and unknown keys are ignored. A missing
        /// key leaves the property at its default, e.g. 0 for MaxRadius or null for Source.
        /// </summary>
        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "na":
                        this.Name = PojoSerializeAttributes.GetString(val);
                        break;
                    case "so":
                        this.Source = PojoSerializeAttributes.GetString(val);
                        break;
                    case "ch":
                        this.Channel = PojoSerializeAttributes.GetString(val);
                        break;
                    case "mv":
                        this.MaxVolume = PojoSerializeAttributes.GetFloat(val);
                        break;
                    case "mxr":
                        this.MaxRadius = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "mnr":
                        this.MinRadius = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "lp":
                        this.Loop = PojoSerializeAttributes.GetInt(val);
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
