/*
 * Provides hand-written serialization. ManualBinaryFormatter wraps a stream in a BinarySerializer
 * or BinaryDeserializer and lets an ISerializable write or read itself through Export or Import;
 * ListStringSerializable does this for a count-prefixed list of strings. PojoSerializeAttributes
 * and PojoSerializeComplexTypes are fixed-capacity builders. Each is sized up front, can be seeded
 * with a parent's entries, is filled by chained Add calls with unique non-empty ids, and is then
 * walked with Apply. Scalars and arrays are turned into invariant-culture strings, with array
 * elements joined by Separator, and the static Get helpers turn scalar strings back into values.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using game.logger;
using game.util;

namespace game.persistence
{
    /// <summary>
    /// Holds a list of strings and stores it as an int count followed by each string in order.
    /// </summary>
    public class ListStringSerializable : ISerializable
    {
        public ListStringSerializable()
        {
            Data = new List<string>();
        }

        public List<string> Data { get; set; }

        /// <summary>
        /// The count is written before the items so that Import knows how many strings to read.
        /// Export and Import must keep the same order of reads and writes.
        /// </summary>
        public virtual void Export(BinarySerializer serializer)
        {
            // Write custom data
            serializer.Write(Data.Count);
            for (int i = 0; i < Data.Count; i++)
            {
                serializer.Write(Data[i]);
            }
        }

        /// <summary>
        /// Reads the count first, then that many strings, and appends each one to Data without
        /// clearing it. On a fresh instance, a list written as ["a", "b"] (count 2) comes back as
        /// those two items. Importing into a Data that already has items keeps the old items ahead
        /// of the new ones.
        /// </summary>
        public void Import(BinaryDeserializer deserializer)
        {
            int dataSize = deserializer.ReadInt32();
            // Read custom data
            for (int i = 0; i < dataSize; i++)
            {
                Data.Add(deserializer.ReadString());
            }
        }
    }

    /// <summary>
    /// Only creates the serializer or deserializer over the given stream and hands it to the
    /// object, so the order of fields is decided by each type's Export and Import.
    /// </summary>
    public abstract class ManualBinaryFormatter
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ManualBinaryFormatter));

        public static void Serialize(Stream stream, ISerializable objectToSerialize)
        {
            // A null object is rejected here with SerializationException instead of failing inside
            // Export.
            if (objectToSerialize == null)
            {
                throw new SerializationException("object is null");
            }

            var serializer = new BinarySerializer(stream);
            objectToSerialize.Export(serializer);
        }

        /// <summary>
        /// T needs a parameterless constructor. A blank instance is created first and then fills
        /// itself from the stream, so Import starts from default state; for ListStringSerializable
        /// that is an empty Data.
        /// </summary>
        public static T Deserialize<T>(Stream stream) where T : ISerializable, new()
        {
            var deserializer = new BinaryDeserializer(stream);

            T t = new T();
            t.Import(deserializer);

            return t;
        }
    }

    /// <summary>
    /// A fixed-capacity set of id/value string pairs held in two parallel arrays: slot i of Ids
    /// pairs with slot i of Values.
    /// </summary>
    public struct PojoSerializeAttributes
    {
        /// <summary>
        /// Placed only between array elements, never before the first or after the last, so a
        /// three-element array yields two separators.
        /// </summary>
        public const char Separator = '█';

        /// <summary>
        /// Stored in place of a null scalar string so that a value slot filled by Add is never
        /// null; GetString turns it back into null.
        /// </summary>
        public const string Null = "NuLL";

        public readonly string[] Ids;
        public readonly string[] Values;

        /// <summary>
        /// The next slot to fill, also reported by Length. It lives in the struct value itself,
        /// while the arrays are shared by every copy of that value.
        /// </summary>
        private int _index;

        /// <summary>
        /// fixedSize is the number of Add calls the value can take. The next Add after that throws
        /// IndexOutOfRangeException when it writes Ids[_index]. With the default of 0, any Add
        /// throws.
        /// </summary>
        public PojoSerializeAttributes(int fixedSize = 0)
        {
            _index = 0;
            Ids = new string[fixedSize];
            Values = new string[fixedSize];
        }

        /// <summary>
        /// Extends a parent: capacity is fixedSize plus the parent's Length, the parent's filled
        /// slots are copied to the front, and _index continues after them. For a parent with 3
        /// entries and fixedSize 2, the arrays hold 5 slots, Length starts at 3, and two more Adds
        /// fit.
        /// </summary>
        public PojoSerializeAttributes(int fixedSize, PojoSerializeAttributes parentAttrs) : this(fixedSize +
            parentAttrs.Length)
        {
            if (parentAttrs.Length > 0)
            {
                _index = parentAttrs.Length;
                System.Array.Copy(parentAttrs.Ids, Ids, parentAttrs.Length);
                System.Array.Copy(parentAttrs.Values, Values, parentAttrs.Length);
            }
        }

        /// <summary>
        /// Visits every slot up to the arrays' capacity, not just Length, so any slot never filled
        /// is passed as a null id and a null value.
        /// </summary>
        public void Apply(System.Action<string, string> actionToApply)
        {
            for (int i = 0; i < Ids.Length; i++)
            {
                actionToApply.Invoke(Ids[i], Values[i]);
            }
        }

        public int Length => _index;

        /// <summary>
        /// Rejects a null or empty id and any id already present, scanning all slots; empty slots
        /// hold null and never match. A null value is stored as the Null marker. Returns this,
        /// which for a struct is a copy that shares the arrays but has its own _index. So in a
        /// chain a.Add(x).Add(y), only the first call advances a's Length.
        /// </summary>
        public PojoSerializeAttributes Add(string id, string value)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new SerializationException("null id");
            }

            for (int i = 0; i < Ids.Length; i++)
            {
                if (Ids[i] == id)
                {
                    throw new SerializationException($"Same id already existing : {id}");
                }
            }

            Ids[_index] = id;
            Values[_index] = value ?? Null;
            _index++;
            return this;
        }

        public PojoSerializeAttributes Add(string id, bool value)
        {
            // Booleans become the single characters t and f, which is what GetBool expects.
            return Add(id, value ? "t" : "f");
        }

        public PojoSerializeAttributes Add(string id, byte value)
        {
            return Add(id, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public PojoSerializeAttributes Add(string id, int value)
        {
            return Add(id, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public PojoSerializeAttributes Add(string id, long value)
        {
            return Add(id, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public PojoSerializeAttributes Add(string id, float value)
        {
            // Invariant culture writes 1.5f as 1.5 even where the machine culture uses a comma, so
            // GetFloat reads it back the same on any locale.
            return Add(id, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A null array is stored as an empty string, the same as an empty array, not as the Null
        /// marker, and null elements become empty strings. For {"a", null, "c"} the stored value is
        /// a██c.
        /// </summary>
        public PojoSerializeAttributes Add(string id, string[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            // values.Length * 2 is only the starting capacity; the builder grows as needed.
            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i] ?? "");
            }

            return Add(id, sb.ToString());
        }

        /// <summary>
        /// Each flag becomes t or f, so {true, false} is stored as t█f.
        /// </summary>
        public PojoSerializeAttributes Add(string id, bool[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i] ? "t" : "f");
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, byte[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        /// <summary>
        /// Each number uses invariant culture, so {1, 20, 300} is stored as 1█20█300.
        /// </summary>
        public PojoSerializeAttributes Add(string id, int[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, long[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, float[] values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        /// <summary>
        /// The IList overloads build the same text as the array overloads, so a List and an array
        /// with the same items store identical values. A null list also becomes an empty string.
        /// </summary>
        public PojoSerializeAttributes Add(string id, IList<string> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i] ?? "");
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, IList<bool> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i] ? "t" : "f");
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, IList<byte> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, IList<int> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, IList<long> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        public PojoSerializeAttributes Add(string id, IList<float> values)
        {
            if (values == null)
            {
                return Add(id, "");
            }

            StringBuilder sb = new StringBuilder(values.Count * 2);
            for (int i = 0; i < values.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(Separator);
                }

                sb.Append(values[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return Add(id, sb.ToString());
        }

        /// <summary>
        /// Maps the Null marker back to null and returns any other value unchanged.
        /// </summary>
        public static string GetString(string val)
        {
            return val == Null ? null : val;
        }

        /// <summary>
        /// Only the exact text t is true; f, the Null marker, an empty string and null all give
        /// false.
        /// </summary>
        public static bool GetBool(string val)
        {
            return "t" == val;
        }

        /// <summary>
        /// Throws ArgumentNullException on null and FormatException on text that is not an
        /// invariant-culture integer, such as the Null marker or an empty string.
        /// </summary>
        public static int GetInt(string val)
        {
            return int.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static long GetLong(string val)
        {
            return long.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses invariant culture, so 1.5 is read with a dot as the decimal separator whatever the
        /// machine locale.
        /// </summary>
        public static float GetFloat(string val)
        {
            return float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Works like PojoSerializeAttributes, but each id pairs with a type name and an array of
    /// ISerializable objects. A single object is kept as a one-element array so every entry has the
    /// same shape.
    /// </summary>
    public struct PojoSerializeComplexTypes
    {
        public readonly string[] Ids;
        public readonly string[] Types;
        public readonly ISerializable[][] Serializables;

        private int _index;

        public PojoSerializeComplexTypes(int fixedSize = 0)
        {
            _index = 0;
            Ids = new string[fixedSize];
            Types = new string[fixedSize];
            Serializables = new ISerializable[fixedSize][];
        }

        /// <summary>
        /// Seeds from a parent the same way as PojoSerializeAttributes. Array.Copy copies
        /// references to the parent's inner arrays, so both values point at the same ISerializable
        /// arrays and objects.
        /// </summary>
        public PojoSerializeComplexTypes(int fixedSize, PojoSerializeComplexTypes parentComplexTypes) :
            this(parentComplexTypes.Length + fixedSize)
        {
            if (parentComplexTypes.Length > 0)
            {
                _index = parentComplexTypes.Length;
                System.Array.Copy(parentComplexTypes.Ids, Ids, parentComplexTypes.Length);
                System.Array.Copy(parentComplexTypes.Types, Types, parentComplexTypes.Length);
                System.Array.Copy(parentComplexTypes.Serializables, Serializables, parentComplexTypes.Length);
            }
        }

        /// <summary>
        /// A null value is still recorded: its type is the name of the ISerializable interface type
        /// and its array holds one null element. Otherwise the type is forcedType if given, else
        /// the runtime type's name, so a subclass is recorded under its own type.
        /// </summary>
        public PojoSerializeComplexTypes Add(string id, ISerializable value, string forcedType = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new SerializationException("null id");
            }

            for (int i = 0; i < Ids.Length; i++)
            {
                if (Ids[i] == id)
                {
                    throw new SerializationException($"Same id already existing : {id}");
                }
            }

            Ids[_index] = id;

            if (value == null)
            {
                Types[_index] = typeof(ISerializable).ToString();
                Serializables[_index] = new ISerializable[1];
            }
            else
            {
                Types[_index] = forcedType ?? value.GetType().ToString();
                Serializables[_index] = new[] {value};
            }

            _index++;
            return this;
        }

        /// <summary>
        /// Stores the caller's array itself and forcedType as given, which may be null, so later
        /// changes to that array show up in this entry.
        /// </summary>
        public PojoSerializeComplexTypes Add(string id, ISerializable[] values, string forcedType)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new SerializationException("null id");
            }

            for (int i = 0; i < Ids.Length; i++)
            {
                if (Ids[i] == id)
                {
                    throw new SerializationException($"Same id already existing : {id}");
                }
            }

            Ids[_index] = id;
            Types[_index] = forcedType;
            Serializables[_index] = values;
            _index++;
            return this;
        }

        /// <summary>
        /// Copies the list into a new array, so later changes to the list do not show up in this
        /// entry, unlike the array overload.
        /// </summary>
        public PojoSerializeComplexTypes Add<T>(string id, IList<T> values, string forcedType) where T : ISerializable
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new SerializationException("null id");
            }

            for (int i = 0; i < Ids.Length; i++)
            {
                if (Ids[i] == id)
                {
                    throw new SerializationException($"Same id already existing : {id}");
                }
            }

            Ids[_index] = id;
            Types[_index] = forcedType;
            ISerializable[] serializables = new ISerializable[values.Count];
            for (int z = 0; z < values.Count; z++)
            {
                serializables[z] = values[z];
            }

            Serializables[_index] = serializables;
            _index++;
            return this;
        }

        /// <summary>
        /// Like PojoSerializeAttributes.Apply, walks the full capacity and passes nulls for
        /// unfilled slots.
        /// </summary>
        public void Apply(System.Action<string, string, ISerializable[]> actionToApply)
        {
            for (int i = 0; i < Ids.Length; i++)
            {
                actionToApply.Invoke(Ids[i], Types[i], Serializables[i]);
            }
        }

        public int Length => _index;
    }
}
