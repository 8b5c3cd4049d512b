/*
 * Top-level save record. It holds story id, name, date, map name, game id and play time as
 * attributes, plus the full map state as one nested MapPojo. Exporting it through Pojo.Export
 * therefore also writes the nested map and, in turn, its music and ambient entries.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class SavePojo : Pojo
    {
        public String StoryId { get; set; }
        public String Name { get; set; }
        public long Date { get; set; }
        public String Map { get; set; }
        /// <summary>
        /// GameId and TimePlayed are public fields rather than properties but are saved the same
        /// way.
        /// </summary>
        public string GameId;
        public long TimePlayed;
        public MapPojo MapPojo { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The count 6 matches the attributes added below. Date and TimePlayed are longs, read
            // back with GetLong.
            PojoSerializeAttributes attrs =  new PojoSerializeAttributes(6, base.GetAttrs());
            attrs = attrs.Add("s", StoryId);
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("d", Date);
            attrs = attrs.Add("m", Map);
            attrs = attrs.Add("g", GameId);
            attrs = attrs.Add("t", TimePlayed);
            return attrs;
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            PojoSerializeComplexTypes complexs = new PojoSerializeComplexTypes(1, base.GetComplexTypes());
            // Key "m" is also used for the Map attribute. There is no clash, because attributes
            // and nested entries are kept in separate collections and handled by separate methods.
            complexs = complexs.Add("m", MapPojo);
            return complexs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "s": StoryId = PojoSerializeAttributes.GetString(val); break;
                    case "n": Name = PojoSerializeAttributes.GetString(val); break;
                    case "d": Date = PojoSerializeAttributes.GetLong(val); break;
                    case "m": Map = PojoSerializeAttributes.GetString(val); break;
                    case "g": GameId = PojoSerializeAttributes.GetString(val); break;
                    case "t": TimePlayed = PojoSerializeAttributes.GetLong(val); break;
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
                    // Only element 0 is read, and the cast requires the stored element to be a
                    // MapPojo.
                    case "m": MapPojo = (MapPojo) serializables[0]; break;
                }
            });
        }
    }
}
