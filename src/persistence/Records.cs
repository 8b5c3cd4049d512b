/*
 * Holds an ordered set of id/entry pairs as two parallel lists, where Ids[i] pairs with
 * Entries[i]; the methods here keep both lists the same length. Setting through the indexer
 * replaces an existing id in place or appends a new one at the end, and getting an unknown id
 * returns null. Export writes a count, one type tag for the whole set, then each id followed by
 * either a class name and its payload or a string. Import reads that layout back through the
 * indexer, merging into the current contents rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using game.item;
using game.logger;
using game.persistence.pojo;
using Microsoft.Xna.Framework;

namespace game.persistence
{
    [Serializable]
    public class Records<T> : ISerializable where T : class
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Records<>));

        public List<string> Ids = new List<string>();
        public List<T> Entries = new List<T>();
        
        public void Clear()
        {
            Ids.Clear();
            Entries.Clear();
        }

        public int Count()
        {
            return Ids.Count;
        }

        public T this[string id]
        {
            get
            {
                int index = Ids.IndexOf(id);
                // A linear search by id; a missing id gives null, the same result as an id stored
                // with a null entry.
                return index == -1 ? null : Entries[index];
            }
            set
            {
                int index = Ids.IndexOf(id);
                if (index != -1)
                {
                    Entries[index] = value;
                }
                else
                {
                    Ids.Add(id);
                    Entries.Add(value);
                }
            }
        }

        public bool Remove(string id)
        {
            int index = Ids.IndexOf(id);
            // Ids.Remove drops the first occurrence, which is the index that IndexOf found, so the
            // matching entry at that index is the one removed.
            if (index != -1 && Ids.Remove(id))
            {
                Entries.RemoveAt(index);
                return true;
            }
            return false;
        }

        public void Export(BinarySerializer serializer)
        {
            serializer.Write(Ids.Count);
            if (Ids.Count > 0)
            {
                // The type tag comes from the first non-null entry, or from T when every entry is
                // null. Every entry is then written in that same mode.
                T entry = Entries.Find(e => e != null);
                bool isSerializable = entry is ISerializable || (entry == null && typeof(ISerializable).IsAssignableFrom(typeof(T)));
                bool isString = entry is string || (entry == null && typeof(T) == typeof(string));

                if (isSerializable)
                {
                    serializer.Write(typeof(ISerializable).ToString());
                }
                else if (isString)
                {
                    serializer.Write(typeof(string).ToString());
                }
                else
                {
                    throw new SerializationException("type unknown for serialization");
                }

                for (int i = 0; i < Ids.Count; i++)
                {
                    string id = Ids[i];
                    entry = Entries[i];
                    serializer.Write(id);
                    if (isSerializable)
                    {
                        // Each serializable entry writes its runtime type name, which Import
                        // passes to Pojo.CreatePojo. A null entry writes the ISerializable tag and
                        // no payload.
                        string name = entry == null ? typeof(ISerializable).ToString() : entry.GetType().ToString();
                        serializer.Write(name);
                        (entry as ISerializable)?.Export(serializer);
                    }
                    else if (isString)
                    {
                        // A null string is written as an empty string, so it reads back as ""
                        // rather than null.
                        serializer.Write((entry as string) ?? string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the layout Export writes. Entries are merged through the indexer without clearing
        /// first, so ids already present are overwritten and new ids are appended. Any exception is
        /// logged and then rethrown.
        /// </summary>
        public void Import(BinaryDeserializer deserializer)
        {
            try
            {
                int count = deserializer.ReadInt32();
                if (count > 0)
                {
                    string type = deserializer.ReadString();
                    bool isSerializable = type == typeof(ISerializable).ToString();
                    bool isString = type == typeof(string).ToString();
                    if (!isSerializable && !isString)
                    {
                        throw new SerializationException(string.Format("type unknown for deserialization : {0}", type));
                    }

                    for (int i = 0; i < count; i++)
                    {
                        string id = deserializer.ReadString();
                        if (isSerializable)
                        {
                            string typeName = deserializer.ReadString();
                            // The result is null when the created pojo is not a T or not
                            // ISerializable; the id is then stored with a null entry, and no
                            // payload is read for it.
                            ISerializable entry = Pojo.CreatePojo(typeName) as T as ISerializable;
                            if (entry != null)
                            {
                                entry.Import(deserializer);

                                this[id] = entry as T;
                            } 
                            else
                            {
                                this[id] = null;
                            }
                        }
                        else if (isString)
                        {
                            T value = deserializer.ReadString() as T;
                            this[id] = value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

    }
}
