/*
 * Serializes a list of actor pojos as a count followed, for each item, by its runtime type name
 * and its own data. Import reads the same layout and rebuilds each item through Pojo.CreatePojo
 * from that name, so subclasses such as BeingPojo come back as their own type.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class ActorPojos : System.Collections.Generic.List<ActorPojo>, ISerializable
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(ActorPojos));

        public void Export(BinarySerializer serializer)
        {
            serializer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                var item = this[i];
                serializer.Write(item.GetType().ToString());
                item.Export(serializer);
            }
        }

        public void Import(BinaryDeserializer deserializer)
        {
            var count = deserializer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var item = Pojo.CreatePojo(deserializer.ReadString()) as ActorPojo;
                item.Import(deserializer);
                Add(item);
            }
        }
    }
}
