/*
 * Persists a map's name, global light, background color and camera bounds as attributes, and two
 * music and two ambient entries as nested pojos. Attributes and nested pojos travel in separate
 * collections. Pojo.Import calls SetAttrs first and SetComplexTypes after, and each sees only its
 * own kind. Each nested pojo is saved with its own attributes through the same Export and Import
 * path.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class MapPojo : Pojo
    {
        public string Name { get; set; }
        public string GlobalLightColor { get; set; }
        public bool GlobalLightOn { get; set; }
        public String BackgroundColor { get; set; }
        public int CameraBoundariesLeft { get; set; }
        public int CameraBoundariesRight { get; set; }
        public int CameraBoundariesTop { get; set; }
        public int CameraBoundariesBottom { get; set; }

        public MusicPojo MusicPojo1 { get; set; }
        public MusicPojo MusicPojo2 { get; set; }

        public AmbientPojo AmbientPojo1 { get; set; }
        public AmbientPojo AmbientPojo2 { get; set; }


        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 8 matches the attribute entries added below.
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(8, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("glc", GlobalLightColor);
            // GlobalLightOn is a bool and is read back with GetBool.
            attrs = attrs.Add("glo", GlobalLightOn);
            attrs = attrs.Add("bc", BackgroundColor);
            attrs = attrs.Add("cbl", CameraBoundariesLeft);
            attrs = attrs.Add("cbr", CameraBoundariesRight);
            attrs = attrs.Add("cbt", CameraBoundariesTop);
            attrs = attrs.Add("cbb", CameraBoundariesBottom);
            return attrs;
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            // The count 4 matches the nested entries. The ids m1, m2, a1 and a2 are kept apart
            // from the attribute ids, since the two kinds are stored separately.
            PojoSerializeComplexTypes complexs =  new PojoSerializeComplexTypes(4, base.GetComplexTypes());
            complexs = complexs.Add("m1", MusicPojo1);
            complexs = complexs.Add("m2", MusicPojo2);
            complexs = complexs.Add("a1", AmbientPojo1);
            complexs = complexs.Add("a2", AmbientPojo2);
            return complexs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "n": Name = PojoSerializeAttributes.GetString(val); break;
                    case "glc": GlobalLightColor = PojoSerializeAttributes.GetString(val); break;
                    case "glo": GlobalLightOn = PojoSerializeAttributes.GetBool(val); break;
                    case "bc": BackgroundColor = PojoSerializeAttributes.GetString(val); break;
                    case "cbl": CameraBoundariesLeft = PojoSerializeAttributes.GetInt(val); break;
                    case "cbr": CameraBoundariesRight = PojoSerializeAttributes.GetInt(val); break;
                    case "cbt": CameraBoundariesTop = PojoSerializeAttributes.GetInt(val); break;
                    case "cbb": CameraBoundariesBottom = PojoSerializeAttributes.GetInt(val); break;
                }
            });
        }

        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            // Each id holds a single pojo, so only element 0 is read; Import passes a one-element
            // entry when the stored count is 1. The cast throws InvalidCastException if the
            // element under that id is of another class.
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "m1": MusicPojo1 = (MusicPojo) serializables[0]; break;
                    case "m2": MusicPojo2 = (MusicPojo) serializables[0]; break;
                    case "a1": AmbientPojo1 = (AmbientPojo) serializables[0]; break;
                    case "a2": AmbientPojo2 = (AmbientPojo) serializables[0]; break;
                       
                }
            });
        }
    }
}
