/*
 * Reads and writes XNA Color values as text and offers a fixed table of named colors. One format
 * is four decimal channels joined by '-' in R, G, B, A order, and ExportColor writes it so that
 * ImportColor can read it back. The other is a hex string of six or eight digits, read by
 * ImportHexColor. Every import takes a fallback color, White unless one is given, and returns it
 * for null, malformed or wrongly sized input instead of throwing. The single-argument overloads
 * just pass White to the two-argument versions.
 */
#region Using

using Microsoft.Xna.Framework;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;

#endregion

namespace game.util
{
    public abstract class ColorUtil
    {
        #region Color Lists

        /// <summary>
        /// Index 0 and index 1 both hold Color.Transparent, so the named colors begin at index 2.
        /// This array is public and mutable.
        /// </summary>
        public static Color[] AllColors = new[]
        {
            Color.Transparent,
            Color.Transparent,
            Color.AliceBlue,
            Color.AntiqueWhite,
            Color.Aqua,
            Color.Aquamarine,
            Color.Azure,
            Color.Beige,
            Color.Bisque,
            Color.Black,
            Color.BlanchedAlmond,
            Color.Blue,
            Color.BlueViolet,
            Color.Brown,
            Color.BurlyWood,
            Color.CadetBlue,
            Color.Chartreuse,
            Color.Chocolate,
            Color.Coral,
            Color.CornflowerBlue,
            Color.Cornsilk,
            Color.Crimson,
            Color.Cyan,
            Color.DarkBlue,
            Color.DarkCyan,
            Color.DarkGoldenrod,
            Color.DarkGray,
            Color.DarkGreen,
            Color.DarkKhaki,
            Color.DarkMagenta,
            Color.DarkOliveGreen,
            Color.DarkOrange,
            Color.DarkOrchid,
            Color.DarkRed,
            Color.DarkSalmon,
            Color.DarkSeaGreen,
            Color.DarkSlateBlue,
            Color.DarkSlateGray,
            Color.DarkTurquoise,
            Color.DarkViolet,
            Color.DeepPink,
            Color.DeepSkyBlue,
            Color.DimGray,
            Color.DodgerBlue,
            Color.Firebrick,
            Color.FloralWhite,
            Color.ForestGreen,
            Color.Fuchsia,
            Color.Gainsboro,
            Color.GhostWhite,
            Color.Gold,
            Color.Goldenrod,
            Color.Gray,
            Color.Green,
            Color.GreenYellow,
            Color.Honeydew,
            Color.HotPink,
            Color.IndianRed,
            Color.Indigo,
            Color.Ivory,
            Color.Khaki,
            Color.Lavender,
            Color.LavenderBlush,
            Color.LawnGreen,
            Color.LemonChiffon,
            Color.LightBlue,
            Color.LightCoral,
            Color.LightCyan,
            Color.LightGoldenrodYellow,
            Color.LightGray,
            Color.LightGreen,
            Color.LightPink,
            Color.LightSalmon,
            Color.LightSeaGreen,
            Color.LightSkyBlue,
            Color.LightSlateGray,
            Color.LightSteelBlue,
            Color.LightYellow,
            Color.Lime,
            Color.LimeGreen,
            Color.Linen,
            Color.Magenta,
            Color.Maroon,
            Color.MediumAquamarine,
            Color.MediumBlue,
            Color.MediumOrchid,
            Color.MediumPurple,
            Color.MediumSeaGreen,
            Color.MediumSlateBlue,
            Color.MediumSpringGreen,
            Color.MediumTurquoise,
            Color.MediumVioletRed,
            Color.MidnightBlue,
            Color.MintCream,
            Color.MistyRose,
            Color.Moccasin,
            Color.MonoGameOrange,
            Color.NavajoWhite,
            Color.Navy,
            Color.OldLace,
            Color.Olive,
            Color.OliveDrab,
            Color.Orange,
            Color.OrangeRed,
            Color.Orchid,
            Color.PaleGoldenrod,
            Color.PaleGreen,
            Color.PaleTurquoise,
            Color.PaleVioletRed,
            Color.PapayaWhip,
            Color.PeachPuff,
            Color.Peru,
            Color.Pink,
            Color.Plum,
            Color.PowderBlue,
            Color.Purple,
            Color.Red,
            Color.RosyBrown,
            Color.RoyalBlue,
            Color.SaddleBrown,
            Color.Salmon,
            Color.SandyBrown,
            Color.SeaGreen,
            Color.SeaShell,
            Color.Sienna,
            Color.Silver,
            Color.SkyBlue,
            Color.SlateBlue,
            Color.SlateGray,
            Color.Snow,
            Color.SpringGreen,
            Color.SteelBlue,
            Color.Tan,
            Color.Teal,
            Color.Thistle,
            Color.Tomato,
            Color.Turquoise,
            Color.Violet,
            Color.Wheat,
            Color.White,
            Color.WhiteSmoke,
            Color.Yellow,
            Color.YellowGreen,
        };

        #endregion

        public static string ExportColor(Color color)
        {
            // Opaque red (255, 0, 0, 255) becomes "255-0-0-255".
            return string.Format("{0}-{1}-{2}-{3}", color.R, color.G, color.B, color.A);
        }

        public static Color ImportColor(string color)
        {
            return ImportColor(color, Color.White);
        }

        /// <summary>
        /// Anything past the fourth part is ignored. Fewer than four parts makes the indexing
        /// throw. A part that is not a number makes Convert.ToInt32 throw. Both failures land in
        /// the catch.
        /// </summary>
        public static Color ImportColor(string colorstring, Color baseColor)
        {
            Color result = baseColor;

            try
            {
                if (colorstring != null)
                {
                    // A negative channel such as "-5" would itself be split on its minus sign and
                    // shift the parts after it.
                    var colors = colorstring.Split('-');
                    result = new Color(Convert.ToInt32(colors[0]), Convert.ToInt32(colors[1]), Convert.ToInt32(colors[2]), Convert.ToInt32(colors[3]));
                }
            }
            catch (Exception e)
            {
                // This repeats the starting value so that the fallback holds even when the error
                // happens after some work was done.
                result = baseColor;
            }

            return result;
        }

        public static Color ImportHexColor(string hexcolor)
        {
            return ImportHexColor(hexcolor, Color.White);
        }

        /// <summary>
        /// Unlike ImportColor, an unsupported length does not throw. It just leaves result at
        /// baseColor. A '#' prefix makes "#FF0000" seven characters long, so it gets the fallback.
        /// </summary>
        public static Color ImportHexColor(string hexcolor, Color baseColor)
        {
            Color result = baseColor;

            try
            {
                if (hexcolor != null)
                {
                    if (hexcolor.Length == 6)
                    {
                        // RRGGBB, so "FF8000" gives (255, 128, 0). The three-argument Color
                        // constructor makes the color fully opaque.
                        result = new Color(
                            int.Parse(hexcolor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(hexcolor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(hexcolor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)
                        );
                    }
                    else if (hexcolor.Length == 8)
                    {
                        // RRGGBBAA: the last pair is alpha, so "FF800080" gives (255, 128, 0,
                        // 128).
                        result = new Color(
                            int.Parse(hexcolor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(hexcolor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(hexcolor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber),
                            int.Parse(hexcolor.Substring(6, 2), System.Globalization.NumberStyles.HexNumber)
                        );
                    }
                }
            }
            catch (Exception e)
            {
                result = baseColor;
            }

            return result;
        }
    }
}
