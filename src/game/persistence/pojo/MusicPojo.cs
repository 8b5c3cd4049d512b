/*
 * Persists one music setting as keyed attributes: name, channel, volume and loop flag. SetAttrs
 * restores them by key, and MapPojo holds two of these as nested entries.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class MusicPojo : Pojo
    {
        public string Name { get; set; }
        public string Channel { get; set; }
        public float Volume { get; set; }
        public bool Loop { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(4, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("c", Channel);
            // Volume is a float and comes back through GetFloat; Loop is read with GetBool.
            attrs = attrs.Add("v", Volume);
            attrs = attrs.Add("l", Loop);
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "n": Name = PojoSerializeAttributes.GetString(val); break;
                    case "c": Channel = PojoSerializeAttributes.GetString(val); break;
                    case "v": Volume = PojoSerializeAttributes.GetFloat(val); break;
                    case "l": Loop = PojoSerializeAttributes.GetBool(val); break;
                }
            });
        }
    }
}
