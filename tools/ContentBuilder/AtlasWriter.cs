using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
    /// <summary>
    /// Placeholder art. data/textures.txt lists the atlases: a line "atlas &lt;id&gt; &lt;name&gt; [manual] [important]", then one
    /// line per part "&lt;part&gt; &lt;width&gt; &lt;height&gt; [rrggbb]". atlas/images.txt lists the images loaded directly, one
    /// "&lt;id&gt; &lt;width&gt; &lt;height&gt; [rrggbb]" a line. A part is a flat colour derived from its name with a darker
    /// 1-pixel edge, or flat rrggbb without an edge when given. '#' starts a comment.
    /// </summary>
    internal static class AtlasWriter
    {
        private sealed class Part
        {
            public string Name;
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public string Color;
        }

        private sealed class Atlas
        {
            public string Id;
            public string Name;
            public bool Manual;
            public bool Important;
            public List<Part> Parts = new List<Part>();
        }

        public static int WriteAtlases(string sourcePath, string output)
        {
            var atlases = new List<Atlas>();
            foreach (var words in ReadLines(sourcePath))
            {
                if (words[0] == "atlas")
                {
                    atlases.Add(new Atlas
                    {
                        Id = words[1],
                        Name = words.Length > 2 ? words[2] : words[1],
                        Manual = words.Contains("manual"),
                        Important = words.Contains("important")
                    });
                }
                else
                {
                    atlases[^1].Parts.Add(ReadPart(words));
                }
            }

            foreach (var atlas in atlases)
            {
                var (width, height) = Pack(atlas.Parts);
                var pixels = new byte[width * height * 4];
                atlas.Parts.ForEach(part => Paint(pixels, width, part));
                Xnb.WriteTexture(Path.Combine(output, "atlas", atlas.Id + ".xnb"), width, height, pixels);
            }

            Xnb.Write(Path.Combine(output, "data", "textures.xnb"), Xnb.AtlasReader, writer =>
            {
                writer.Write(atlases.Count);
                foreach (var atlas in atlases)
                {
                    writer.Write(atlas.Id);
                    writer.Write(atlas.Name);
                    writer.Write(atlas.Important);
                    writer.Write(atlas.Manual);
                    writer.Write(atlas.Parts.Count);
                    foreach (var part in atlas.Parts)
                    {
                        writer.Write(part.Name);
                        writer.Write(part.X);
                        writer.Write(part.Y);
                        writer.Write(part.Width);
                        writer.Write(part.Height);
                        writer.Write(part.X);
                        writer.Write(part.Y);
                        writer.Write(part.X + part.Width);
                        writer.Write(part.Y + part.Height);
                    }
                }
            });
            return atlases.Count + 1;
        }

        public static int WriteImages(string sourcePath, string output)
        {
            var count = 0;
            foreach (var words in ReadLines(sourcePath))
            {
                var part = ReadPart(words);
                var pixels = new byte[part.Width * part.Height * 4];
                Paint(pixels, part.Width, part);
                Xnb.WriteTexture(Path.Combine(output, "atlas", part.Name + ".xnb"), part.Width, part.Height, pixels);
                count++;
            }

            return count;
        }

        public static IEnumerable<string[]> ReadLines(string path)
        {
            foreach (var line in File.ReadLines(path))
            {
                var text = line.Split('#')[0].Trim();
                if (text.Length > 0)
                {
                    yield return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        private static Part ReadPart(string[] words)
        {
            return new Part
            {
                Name = words[0],
                Width = int.Parse(words[1]),
                Height = int.Parse(words[2]),
                Color = words.Length > 3 ? words[3] : null
            };
        }

        /// <summary>Shelf packing, tallest first, 1 pixel apart; returns the atlas size.</summary>
        private static (int, int) Pack(List<Part> parts)
        {
            var width = Math.Max(256, parts.Select(p => p.Width + 1).DefaultIfEmpty(0).Max());
            int x = 0, y = 0, shelf = 0;
            foreach (var part in parts.OrderByDescending(p => p.Height))
            {
                if (x + part.Width > width)
                {
                    x = 0;
                    y += shelf + 1;
                    shelf = 0;
                }

                part.X = x;
                part.Y = y;
                x += part.Width + 1;
                shelf = Math.Max(shelf, part.Height);
            }

            return (width, Math.Max(1, y + shelf));
        }

        private static void Paint(byte[] pixels, int stride, Part part)
        {
            var flat = part.Color != null;
            var fill = flat ? Convert.FromHexString(part.Color) : ColorOf(part.Name);
            var edge = fill.Select(c => (byte)(c * 55 / 100)).ToArray();
            for (var j = 0; j < part.Height; j++)
            {
                for (var i = 0; i < part.Width; i++)
                {
                    var onEdge = !flat && (i == 0 || j == 0 || i == part.Width - 1 || j == part.Height - 1);
                    var colour = onEdge ? edge : fill;
                    var offset = ((part.Y + j) * stride + part.X + i) * 4;
                    pixels[offset] = colour[0];
                    pixels[offset + 1] = colour[1];
                    pixels[offset + 2] = colour[2];
                    pixels[offset + 3] = 255;
                }
            }
        }

        /// <summary>A mid-bright colour from the FNV-1a hash of the name.</summary>
        private static byte[] ColorOf(string name)
        {
            var hash = 2166136261;
            foreach (var c in name)
            {
                hash = (hash ^ c) * 16777619;
            }

            var hue = hash % 360 / 60.0;
            var saturation = 0.45 + (hash >> 9) % 30 / 100.0;
            var value = 0.70 + (hash >> 17) % 25 / 100.0;
            var f = hue - Math.Floor(hue);
            double p = value * (1 - saturation), q = value * (1 - saturation * f), t = value * (1 - saturation * (1 - f));
            var rgb = (int)hue switch
            {
                0 => new[] { value, t, p },
                1 => new[] { q, value, p },
                2 => new[] { p, value, t },
                3 => new[] { p, q, value },
                4 => new[] { t, p, value },
                _ => new[] { value, p, q }
            };
            return rgb.Select(v => (byte)(v * 255)).ToArray();
        }
    }
}
