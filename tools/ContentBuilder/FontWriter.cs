using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbTrueTypeSharp;

namespace ContentBuilder
{
    /// <summary>
    /// fonts/&lt;name&gt;.txt: "key value" lines: ttf &lt;path&gt;, size &lt;pixel height&gt;, uiheight &lt;line step&gt;,
    /// wordbreak &lt;true|false&gt;, chars &lt;code&gt;|&lt;first-last&gt;... Writes fonts/&lt;name&gt;.xnb (BitmapFontData) and the
    /// glyph image fonts/_&lt;name&gt;.xnb (white, alpha = coverage).
    /// </summary>
    internal static unsafe class FontWriter
    {
        private const int ImageWidth = 256;

        private sealed class Glyph
        {
            public int Code;
            public int Advance;
            public int OffsetX;
            public int OffsetY;
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public byte[] Alpha;
        }

        public static int Write(string sourcePath, string output)
        {
            var settings = AtlasWriter.ReadLines(sourcePath).ToDictionary(words => words[0], words => words[1..]);
            var name = Path.GetFileNameWithoutExtension(sourcePath);
            var size = int.Parse(settings["size"][0]);
            var wordBreak = settings.TryGetValue("wordbreak", out var value) && bool.Parse(value[0]);

            var info = StbTrueType.CreateFont(File.ReadAllBytes(settings["ttf"][0]), 0);
            var scale = StbTrueType.stbtt_ScaleForPixelHeight(info, size);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(info, &ascent, &descent, &lineGap);
            var basePx = (int)Math.Round(ascent * scale);
            var lineHeight = basePx + (int)Math.Round(-descent * scale);
            var uiHeight = settings.TryGetValue("uiheight", out value) ? int.Parse(value[0]) : lineHeight + 1;

            var glyphs = new List<Glyph>();
            foreach (var code in Codes(settings["chars"]))
            {
                if (StbTrueType.stbtt_FindGlyphIndex(info, code) != 0)
                {
                    glyphs.Add(Rasterize(info, code, scale, basePx));
                }
            }

            var height = Pack(glyphs);
            var pixels = new byte[ImageWidth * height * 4];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (byte)(i % 4 == 3 ? 0 : 255);
            }

            foreach (var glyph in glyphs)
            {
                for (var j = 0; j < glyph.Height; j++)
                {
                    for (var i = 0; i < glyph.Width; i++)
                    {
                        pixels[((glyph.Y + j) * ImageWidth + glyph.X + i) * 4 + 3] = glyph.Alpha[j * glyph.Width + i];
                    }
                }
            }

            Xnb.WriteTexture(Path.Combine(output, "fonts", "_" + name + ".xnb"), ImageWidth, height, pixels);
            Xnb.Write(Path.Combine(output, "fonts", name + ".xnb"), Xnb.FontReader, writer =>
            {
                writer.Write(name);
                writer.Write("_" + name);
                writer.Write(basePx);
                writer.Write(size);
                writer.Write(lineHeight);
                writer.Write(uiHeight);
                writer.Write(wordBreak);
                writer.Write(false);
                writer.Write(glyphs.Count);
                foreach (var glyph in glyphs)
                {
                    writer.Write(basePx);
                    writer.Write(glyph.Code);
                    writer.Write(false);
                    writer.Write(glyph.Advance);
                    writer.Write(lineHeight);
                    writer.Write(glyph.OffsetX);
                    writer.Write(glyph.OffsetY);
                    writer.Write(glyph.X);
                    writer.Write(glyph.Y);
                    writer.Write(glyph.Width);
                    writer.Write(glyph.Height);
                    writer.Write(glyph.X);
                    writer.Write(glyph.Y);
                    writer.Write(glyph.X + glyph.Width);
                    writer.Write(glyph.Y + glyph.Height);
                }

                var indices = Enumerable.Repeat(-1, glyphs[^1].Code + 1).ToArray();
                for (var i = 0; i < glyphs.Count; i++)
                {
                    indices[glyphs[i].Code] = i;
                }

                writer.Write(indices.Length);
                Array.ForEach(indices, writer.Write);
            });
            return 2;
        }

        private static IEnumerable<int> Codes(string[] ranges)
        {
            var codes = new SortedSet<int>();
            foreach (var range in ranges)
            {
                var bounds = range.Split('-').Select(int.Parse).ToArray();
                for (var code = bounds[0]; code <= bounds[^1]; code++)
                {
                    codes.Add(code);
                }
            }

            return codes;
        }

        /// <summary>
        /// The game draws a glyph at the pen position, its top OffsetY below the line top, and moves the pen by
        /// OffsetX + Width: the cell runs from the pen (or the glyph's left edge if that is further left) to the advance.
        /// </summary>
        private static Glyph Rasterize(StbTrueType.stbtt_fontinfo info, int code, float scale, int basePx)
        {
            int advance, bearing, x0, y0, x1, y1;
            StbTrueType.stbtt_GetCodepointHMetrics(info, code, &advance, &bearing);
            StbTrueType.stbtt_GetCodepointBitmapBox(info, code, scale, scale, &x0, &y0, &x1, &y1);
            var glyph = new Glyph { Code = code, Advance = (int)Math.Round(advance * scale) };
            var left = Math.Min(0, x0);
            glyph.Width = Math.Max(glyph.Advance, x1) - left;
            glyph.Height = Math.Max(0, y1 - y0);
            glyph.OffsetX = glyph.Advance - glyph.Width;
            glyph.OffsetY = basePx + y0;
            glyph.Alpha = new byte[glyph.Width * glyph.Height];
            if (x1 > x0 && y1 > y0)
            {
                fixed (byte* alpha = glyph.Alpha)
                {
                    StbTrueType.stbtt_MakeCodepointBitmap(info, alpha + (x0 - left), x1 - x0, y1 - y0, glyph.Width,
                        scale, scale, code);
                }
            }

            return glyph;
        }

        /// <summary>Rows of glyphs 1 pixel apart; returns the image height.</summary>
        private static int Pack(List<Glyph> glyphs)
        {
            int x = 0, y = 0, row = 0;
            foreach (var glyph in glyphs)
            {
                if (x + glyph.Width > ImageWidth)
                {
                    x = 0;
                    y += row + 1;
                    row = 0;
                }

                glyph.X = x;
                glyph.Y = y;
                x += glyph.Width + 1;
                row = Math.Max(row, glyph.Height);
            }

            return y + row;
        }
    }
}
