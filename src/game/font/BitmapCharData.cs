/*
 * Holds one glyph of a bitmap font: its texture region, placement offsets, advance and character
 * code.
 */
using game.texture;

namespace game.font
{
	public class BitmapCharData : Texture
	{
		public int Code;

		public int OffsetX;

		public int OffsetY;

		public int AdvanceX;

		public int LineHeight;

		public int Base;

		public bool Halfwidth;

		public bool IsTexture;

		public override string ToString()
		{
			return string.Format("{0}", (char) Code);
		}
	}
}
