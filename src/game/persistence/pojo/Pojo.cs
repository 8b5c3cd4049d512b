/*
 * Base for all saved objects: it writes any pojo to a binary stream and reads it back, recursing
 * into nested pojos. Export asks the subclass for its keyed attributes and nested entries and
 * writes them in a fixed layout. Import reads the same layout, rebuilds the collections and hands
 * them to SetAttrs and then SetComplexTypes. CreatePojo turns a stored type name back into an
 * empty instance, so nested data can be read. Subclasses override the four Get/Set methods and
 * chain to the base, so every level adds its own entries.
 */
using game.logger;
using System;
using System.Runtime.Serialization;

namespace game.persistence.pojo
{
    [Serializable]
    public class Pojo : ISerializable
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Pojo));

        /// <summary>
        /// The layout is the attribute count, then an id and value per attribute. Then comes the
        /// nested-entry count, and for each entry its id, type name, element count and each
        /// element's own Export output. Import must read in exactly this order.
        /// </summary>
        public virtual void Export(BinarySerializer serializer)
        {
            PojoSerializeAttributes attributes = GetAttrs();
            
            serializer.Write(attributes.Length);
            if (attributes.Length > 0)
            {
                attributes.Apply((id, val) =>
                {
                    serializer.Write(id);
                    serializer.Write(val);
                });
            }
            
            PojoSerializeComplexTypes complexs = GetComplexTypes();
            serializer.Write(complexs.Length);
            if (complexs.Length > 0)
            {
                complexs.Apply((id, type, serializables) =>
                {
                    serializer.Write(id);
                    serializer.Write(type);

                    serializer.Write(serializables.Length);
                    for (int i = 0; i < serializables.Length; i++)
                    {
                        ISerializable serializable = serializables[i];
                        // A null element is counted but writes no data. On import the stream stays
                        // aligned only if CreatePojo returns null for the recorded type, which it
                        // does for the ISerializable type name.
                        serializable?.Export(serializer);
                    }
                });
            }
        }

        public virtual void Import(BinaryDeserializer deserializer)
        {
            // Every value is read back as a string; each subclass parses its own values in
            // SetAttrs.
            int attrCount = deserializer.ReadInt32();
            PojoSerializeAttributes attributes = new PojoSerializeAttributes(attrCount);
            
            for (int i = 0; i < attrCount; i++)
            {
                string key = deserializer.ReadString();
                string value = deserializer.ReadString();
                attributes.Add(key, value);
            }
            
            // SetAttrs runs before any nested data is read, so attribute values are already in
            // place when SetComplexTypes runs.
            SetAttrs(attributes);
            
            int complexCount = deserializer.ReadInt32();
            PojoSerializeComplexTypes complexs = new PojoSerializeComplexTypes(complexCount);
            for (int i = 0; i < complexCount; i++)
            {
                string id = deserializer.ReadString();
                string type = deserializer.ReadString();
                int serialiseCount = deserializer.ReadInt32();
                // A count of 1 is stored as a single entry. Any other count, 0 included, is stored
                // as an array together with its type name.
                if (serialiseCount == 1)
                {
                    ISerializable serializable = CreatePojo(type);
                    serializable?.Import(deserializer);
                    complexs.Add(id, serializable);
                }
                else
                {
                    Pojo[] pojos = new Pojo[serialiseCount];
                    for (int j = 0; j < serialiseCount; j++)
                    {
                        ISerializable serializable = CreatePojo(type);
                        serializable?.Import(deserializer);
                        // The cast means every element must be a Pojo subclass or null.
                        pojos[j] = (Pojo) serializable;
                    }
                    complexs.Add(id, (ISerializable[]) pojos, type);
                }
            }
            
            SetComplexTypes(complexs);
        }
        
        /// <summary>
        /// The base level adds nothing; subclasses pass base.GetAttrs() into their own collection
        /// constructor.
        /// </summary>
        public virtual PojoSerializeAttributes GetAttrs()
        {
            return new PojoSerializeAttributes();
        }

        public virtual void SetAttrs(PojoSerializeAttributes attrs)
        {
            
        }

        public virtual PojoSerializeComplexTypes GetComplexTypes()
        {
            return new PojoSerializeComplexTypes();
        }

        public virtual void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            
        }

        /// <summary>
        /// Compares against typeof(X).ToString(), the namespace-qualified class name. Renaming or
        /// moving a pojo class therefore changes the stored name, and older data then hits the
        /// exception. A new pojo class needs a branch here to be importable; the abstract WalkPojo
        /// has none.
        /// </summary>
        public static ISerializable CreatePojo(String type)
        {
            if (type == typeof(CompactPojo).ToString())
            {
                return new CompactPojo();
            }
            
            if (type == typeof(SavePojo).ToString())
            {
                return new SavePojo();
            }
            
            if (type == typeof(MapPojo).ToString())
            {
                return new MapPojo();
            }
            
            if (type == typeof(HeroPojo).ToString())
            {
                return new HeroPojo();
            }
            
            if (type == typeof(BeingPojo).ToString())
            {
                return new BeingPojo();
            }
            
            if (type == typeof(ContentContainerPojo).ToString())
            {
                return new ContentContainerPojo();
            }            
            
            if (type == typeof(ContentItemPojo).ToString())
            {
                return new ContentItemPojo();
            }
            
            if (type == typeof(GlowstickPojo).ToString())
            {
                return new GlowstickPojo();
            }
            
            if (type == typeof(ActorPojo).ToString())
            {
                return new ActorPojo();
            }
            
            if (type == typeof(ActorPojos).ToString())
            {
                return new ActorPojos();
            }
            
            if (type == typeof(AmbientPojo).ToString())
            {
                return new AmbientPojo();
            }
            
            if (type == typeof(MusicPojo).ToString())
            {
                return new MusicPojo();
            }

            if (type == typeof(BehaviourPojo).ToString())
            {
                return new BehaviourPojo();
            }
            
            if (type == typeof(ItemPojo).ToString())
            {
                return new ItemPojo();
            }
            
            if (type == typeof(WalkAroundPojo).ToString())
            {
                return new WalkAroundPojo();
            }
            
            if (type == typeof(WalkInputPojo).ToString())
            {
                return new WalkInputPojo();
            }
            
            if (type == typeof(WalkLookPojo).ToString())
            {
                return new WalkLookPojo();
            }
            
            if (type == typeof(WalkPathPojo).ToString())
            {
                return new WalkPathPojo();
            }
            
            if (type == typeof(WalkRandomPojo).ToString())
            {
                return new WalkRandomPojo();
            }
            
            if (type == typeof(WalkStillPojo).ToString())
            {
                return new WalkStillPojo();
            }

            // The ISerializable name yields null, and Import then adds a null element without
            // reading any data for it.
            if (type == typeof(ISerializable).ToString())
            {
                return null;
            }
            
            throw new SerializationException($"Unexpected type :{type}");
        }

    }
}
