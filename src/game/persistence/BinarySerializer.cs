using System.IO;

namespace game.persistence
{
    public class BinarySerializer
    {
        private readonly BinaryWriter _writer;

        public BinarySerializer(Stream stream)
        {
            _writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
        }

        public void Write(int value)
        {
            _writer.Write(value);
        }

        public void Write(string value)
        {
            _writer.Write(value);
        }

        public void Write(byte[] value)
        {
            _writer.Write(value);
        }
    }
}
