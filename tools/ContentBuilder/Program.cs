using System;
using System.Diagnostics;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// ContentBuilder &lt;contentSourceDir&gt; &lt;outputContentDir&gt;: writes the game's content from the plain sources.
    ///   data/textures.txt       atlas list (data/textures.xnb) and one placeholder image per atlas (atlas/&lt;id&gt;.xnb)
    ///   atlas/images.txt        images loaded directly (atlas/&lt;id&gt;.xnb), e.g. loading0, logos
    ///   data/packs.xml          texture packs (data/packs.xnb)
    ///   data/zones.xml          zones by texture part (data/zones.xnb)
    ///   fonts/&lt;name&gt;.txt       bitmap font rasterized from a TrueType file (fonts/&lt;name&gt;.xnb and fonts/_&lt;name&gt;.xnb)
    ///   effect-gl/&lt;N&gt;.vert+.frag effect (effect-gl/&lt;N&gt;.xnb)
    ///   data/*.xml, level/*.xml other XML descriptors as Xmlnode trees (same path, .xnb)
    ///   data/media.xml          also a short silent WAV under media/&lt;sound|music|ambient|slideshow&gt;/ per file it names
    ///   anything else           copied as it is (string/*.properties, string/sound_credits.txt, ...)
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentBuilder <contentSourceDir> <outputContentDir>");
                return 1;
            }

            var source = Path.GetFullPath(args[0]);
            var output = Path.GetFullPath(args[1]);
            var watch = Stopwatch.StartNew();
            var count = 0;

            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var relative = Path.GetRelativePath(source, file).Replace('\\', '/');
                var target = Path.Combine(output, relative);
                try
                {
                    count += Build(file, relative, Path.ChangeExtension(target, ".xnb"), target, output);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"ContentBuilder: {relative}: {e.Message}");
                    return 1;
                }
            }

            Console.WriteLine($"ContentBuilder: {count} files written to {output} in {watch.ElapsedMilliseconds} ms");
            return 0;
        }

        private static int Build(string file, string relative, string xnb, string target, string output)
        {
            var extension = Path.GetExtension(relative);
            if (relative == "data/textures.txt")
            {
                return AtlasWriter.WriteAtlases(file, output);
            }

            if (relative == "atlas/images.txt")
            {
                return AtlasWriter.WriteImages(file, output);
            }

            if (relative == "data/packs.xml")
            {
                PackWriter.WritePacks(file, xnb);
                return 1;
            }

            if (relative == "data/zones.xml")
            {
                PackWriter.WriteZones(file, xnb);
                return 1;
            }

            if (relative.StartsWith("fonts/") && extension == ".txt")
            {
                return FontWriter.Write(file, output);
            }

            if (relative.StartsWith("effect-gl/"))
            {
                if (extension != ".vert")
                {
                    return 0;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(xnb));
                EffectWriter.Write(file, Path.ChangeExtension(file, ".frag"), xnb);
                return 1;
            }

            if ((relative.StartsWith("data/") || relative.StartsWith("level/")) && extension == ".xml")
            {
                XmlnodeWriter.Write(file, xnb);
                return relative == "data/media.xml" ? 1 + WavWriter.WriteMedia(file, output) : 1;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
            return 1;
        }
    }
}
