/*
 * A single-line bitmap text whose geometry is computed as soon as it is constructed.
 */
using game.font;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class Label : BitmapText
    {
        public Label(string id, BitmapFontData font, string text, int x = 0, int y = 0, int z = 0) 
            : base(id, font, text, x,y , z)
        {
            this.SingleLine = true;
            this.UpdateGeometry(0);
        }
    }
}
