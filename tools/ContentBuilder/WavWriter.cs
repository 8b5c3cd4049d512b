using System.IO;
using System.Xml.Linq;

namespace ContentBuilder
{
    /// <summary>
    /// A short silent WAV (16-bit mono 22050 Hz PCM) for each file data/media.xml names, where the sound code opens it:
    /// media/sound/&lt;file&gt;, media/music/&lt;main_file|intro_file&gt;, media/ambient/&lt;file&gt;, media/slideshow/&lt;audio&gt;.
    /// </summary>
    internal static class WavWriter
    {
        private const int SampleRate = 22050;

        public static int WriteMedia(string mediaXmlPath, string output)
        {
            var count = 0;
            foreach (var node in XDocument.Load(mediaXmlPath).Root.Descendants())
            {
                var (folder, seconds) = node.Name.LocalName switch
                {
                    "sound" => ("sound", 0.1),
                    "music" => ("music", 1.0),
                    "ambient" => ("ambient", 1.0),
                    "slideshow" => ("slideshow", 1.0),
                    _ => (null, 0.0)
                };
                foreach (var attribute in new[] { "file", "main_file", "intro_file", "audio" })
                {
                    var file = (string)node.Attribute(attribute);
                    if (folder != null && !string.IsNullOrEmpty(file))
                    {
                        Write(Path.Combine(output, "media", folder, file), (int)(seconds * SampleRate));
                        count++;
                    }
                }
            }

            return count;
        }

        private static void Write(string path, int samples)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write("RIFF"u8.ToArray());
            writer.Write(36 + samples * 2);
            writer.Write("WAVEfmt "u8.ToArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(SampleRate);
            writer.Write(SampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data"u8.ToArray());
            writer.Write(samples * 2);
            writer.Write(new byte[samples * 2]);
        }
    }
}
