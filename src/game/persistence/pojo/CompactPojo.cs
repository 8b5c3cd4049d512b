/*
 * Extends a save entry with three opaque byte sections for actors, items and variables. They are
 * written after the base fields as length-prefixed blocks and read back in the same order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using game.util;

namespace game.persistence.pojo
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class CompactPojo : SavePojo
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(CompactPojo));

        public byte[] ActorsData { get; set; }
        public byte[] ItemsData { get; set; }
        public byte[] VariablesData { get; set; }

        /// <summary>
        /// Each array must be non-null because its Length is written first; an empty array writes
        /// only a zero length.
        /// </summary>
        public override void Export(BinarySerializer serializer)
        {
            base.Export(serializer);

            serializer.Write(ActorsData.Length);
            serializer.Write(ActorsData);
            serializer.Write(ItemsData.Length);
            serializer.Write(ItemsData);
            serializer.Write(VariablesData.Length);
            serializer.Write(VariablesData);
        }

        /// <summary>
        /// Reads in exactly Export's order; swapping two sections would give one manager another
        /// manager's bytes.
        /// </summary>
        public override void Import(BinaryDeserializer deserializer)
        {
            base.Import(deserializer);

            var length = deserializer.ReadInt32();
            this.ActorsData = deserializer.ReadBytes(length);
            length = deserializer.ReadInt32();
            this.ItemsData = deserializer.ReadBytes(length);
            length = deserializer.ReadInt32();
            this.VariablesData = deserializer.ReadBytes(length);
        }
    }
}
