namespace game.persistence
{
    /// <summary>
    /// A persisted object writing and reading its own fields
    /// </summary>
    public interface ISerializable
    {
        void Export(BinarySerializer serializer);

        void Import(BinaryDeserializer deserializer);
    }
}
