/*
 * A textured quad for one character of bitmap text, carrying its own color, line index and
 * visibility flag.
 */
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class BitmapChar : Quad
	{
		Color _charColor;
		int _lineIndex;
		bool _visible = true;

		public BitmapChar() : base(0, 0, 0, null)
		{
			_charColor = Color.White;
		}

		/// <summary>
		/// Both Init overloads reset the color and visibility, so a reused instance starts visible
		/// with the new color.
		/// </summary>
		public override void Init(float x, float y, float z, Texture texture, Color color)
		{
			base.Init(x, y, z, texture, color);
			_charColor = color;
			_visible = true;
		}

		public override void Init(float x, float y, float z, float width, float height, Texture texture, Color color)
		{
			base.Init(x, y, z, width, height, texture, color);
			_charColor = color;
			_visible = true;
		}

		public Color CharColor
		{
			get => _charColor;
			set => _charColor = value;
		}

		public bool Visible
		{
			get => _visible;
			set => _visible = value;
		}

		public int LineIndex
		{
			get => _lineIndex;
			set => _lineIndex = value;
		}
	}
}
