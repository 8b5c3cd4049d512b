/*
 * Holds one id with one or more values flattened into a single string joined by "|", plus a tag
 * for the element type. Each constructor overload sets the tag from its array type. For example,
 * new PojoData("q", 3, 4) gives Type INTEGER, Value "3|4" and IsList true.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class PojoData
    {
        public static readonly string SEPARATOR = "|";
        public PojoDataType Type { get; set; }
        public bool IsList { get; set; }

        public string Id { get; set; }
        public string Value { get; set; }

        public PojoData()
        {
        }

        public PojoData(string id, params string[] values)
        {
            this.Id = id;
            this.Type = PojoDataType.STRING;
            // IsList is true whenever at least one value is given, a single value included. With
            // no values, Value is "" and IsList is false.
            this.IsList = values.Length != 0;
            this.Value = string.Join(PojoData.SEPARATOR, values);
        }

        public PojoData(string id, params int[] values)
        {
            this.Id = id;
            this.Type = PojoDataType.INTEGER;
            this.IsList = values.Length != 0;
            this.Value = string.Join(PojoData.SEPARATOR, values);
        }

        public PojoData(string id, params long[] values)
        {
            this.Id = id;
            this.Type = PojoDataType.LONG;
            this.IsList = values.Length != 0;
            this.Value = string.Join(PojoData.SEPARATOR, values);
        }

        public PojoData(string id, params float[] values)
        {
            this.Id = id;
            this.Type = PojoDataType.FLOAT;
            this.IsList = values.Length != 0;
            this.Value = string.Join(PojoData.SEPARATOR, values);
        }
    }
}
