using System;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes an uncompressed XNB file (platform 'd', version 5) holding one object read by one reader.
    /// </summary>
    internal static class Xnb
    {
        public const string GameAssembly = "Game";
        public const string XmlReader = "game.xml.XmlContentReader, " + GameAssembly;
        public const string AtlasReader = "game.texture.TextureAtlasContentReader, " + GameAssembly;
        public const string PackReader = "game.texture.TexturePackContentReader, " + GameAssembly;
        public const string ZoneReader = "game.zone.ZoneContentReader, " + GameAssembly;
        public const string FontReader = "game.font.BitmapFontContentReader, " + GameAssembly;
        public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";

        public static void Write(string path, string readerName, Action<BinaryWriter> payload)
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write("XNBd"u8.ToArray());
                writer.Write((byte)5);
                writer.Write((byte)0);
                writer.Write(0);
                writer.Write7BitEncodedInt(1);
                writer.Write(readerName);
                writer.Write(0);
                writer.Write7BitEncodedInt(0);
                writer.Write7BitEncodedInt(1);
                payload(writer);
            }

            var bytes = stream.ToArray();
            BitConverter.TryWriteBytes(bytes.AsSpan(6), bytes.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>A Texture2D of SurfaceFormat Color, one level, rows top to bottom, bytes R,G,B,A.</summary>
        public static void WriteTexture(string path, int width, int height, byte[] rgba)
        {
            Write(path, Texture2DReader, writer =>
            {
                writer.Write(0);
                writer.Write(width);
                writer.Write(height);
                writer.Write(1);
                writer.Write(rgba.Length);
                writer.Write(rgba);
            });
        }
    }
}
