using System.IO;

namespace game.persistence
{
    public class BinaryDeserializer
    {
        private readonly BinaryReader _reader;

        public BinaryDeserializer(Stream stream)
        {
            _reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
        }

        public int ReadInt32()
        {
            return _reader.ReadInt32();
        }

        public string ReadString()
        {
            return _reader.ReadString();
        }

        public byte[] ReadBytes(int count)
        {
            return _reader.ReadBytes(count);
        }
    }
}
