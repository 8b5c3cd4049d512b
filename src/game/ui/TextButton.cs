/*
 * Builds a button with three stacked backgrounds (normal, hover and click), each carrying its own
 * copy of the label. Mouse and state overrides switch which background is visible, so only one
 * look shows at a time. The shorter constructors fill in defaults and pass everything to the full
 * constructor.
 */
using game.font;
using game.ninepatch;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.ui {

	public class TextButton : Button {

		readonly Ninepatch _normalBackground;
		readonly Ninepatch _hoverBackground;
		readonly Ninepatch _clickBackground;
		readonly BitmapText _normalText;
		readonly BitmapText _hoverText;
		readonly BitmapText _clickText;
		readonly Color _normalTextColor;
		readonly Color _hoverTextColor;
		readonly Color _clickTextColor;

		public TextButton(string id, NinepatchData normalBackgroundData, string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, int x, int y, int z, int width, int height):
		this(id, normalBackgroundData, Color.White, Color.White, text, textfontData, normalTextColor, hoverTextColor, x, y, z, width, height){

		}
		/// <summary>
		/// Uses one ninepatch for all three states. The click look reuses the hover background tint
		/// and the hover text color.
		/// </summary>
		public TextButton(string id, NinepatchData normalBackgroundData, Color normalBackgroundColor, Color hoverBackgroundColor, string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, int x, int y, int z, int width, int height):
		this(id, normalBackgroundData, normalBackgroundData, normalBackgroundData, normalBackgroundColor, hoverBackgroundColor, hoverBackgroundColor, text, textfontData, normalTextColor, hoverTextColor, hoverTextColor, x, y, z, width, height){

		}
		/// <summary>
		/// Uses the hover ninepatch for the click state too and leaves all backgrounds untinted.
		/// The hover text keeps the normal text color.
		/// </summary>
		public TextButton(string id, NinepatchData normalBackgroundData, NinepatchData hoverBackgroundData, string text, BitmapFontData textfontData, Color normalTextColor, Color clickTextColor, int x, int y, int z, int width, int height):
		this(id, normalBackgroundData, hoverBackgroundData, hoverBackgroundData, Color.White, Color.White, Color.White, text, textfontData, normalTextColor, normalTextColor, clickTextColor, x, y, z, width, height){
		}


		public TextButton(string id, NinepatchData normalBackgroundData, NinepatchData hoverBackgroundData, NinepatchData clickBackgroundData, Color normalBackgroundColor, Color hoverBackgroundColor, Color clickBackgroundColor, string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, Color clickTextColor, int x, int y, int z, int width, int height):base(id, x, y, z, width, height) {
			
			_normalBackground = new Ninepatch("normal-ninepatch-"+id, normalBackgroundData, 0, 0, 0, width, height, false);
			_normalBackground.ColorSet(normalBackgroundColor, false);
			AddChildComponent(_normalBackground);
			UpdateGeometry(0);
			_normalBackground.Visible = true;

			_hoverBackground = new Ninepatch("hover-ninepatch-"+id, hoverBackgroundData, 0, 0, 0, width, height, false);
			_hoverBackground.ColorSet(hoverBackgroundColor, false);
			AddChildComponent(_hoverBackground);
			_hoverBackground.Visible = false;

			_clickBackground = new Ninepatch("click-ninepatch-"+id, clickBackgroundData, 0, 0, 0, width, height, false);
			_clickBackground.ColorSet(clickBackgroundColor, false);
			AddChildComponent(_clickBackground);
			_clickBackground.Visible = false;

			_normalTextColor = normalTextColor; 
			_hoverTextColor = hoverTextColor;
			_clickTextColor = clickTextColor;

			_normalText = new BitmapText("normal-text-"+id, textfontData, text, 0, 0, 0, width, height, true);
			_normalText.SingleLine = true;
			_normalText.UpdateGeometry(0);
			// Centers the label across the background's content area. Content 120 wide and text 80
			// wide gives X = 20.
			int textX = (_normalBackground.ContentItem.Width - _normalText.Width) / 2;
			int textY = 0;
			_normalText.X = textX;
			_normalText.Y = textY;
			_normalText.ColorSet(_normalTextColor, false);
			_normalBackground.AddChildComponent(_normalText);

			_hoverText = new BitmapText("hover-text-"+id, textfontData, text, 0, 0, 0, width, height, true);
			// The hover and click labels are positioned and colored later by PrepareText.
			_hoverBackground.AddChildComponent(_hoverText);

			_clickText = new BitmapText("click-text-"+id, textfontData, text, 0, 0, 0, width, height, true);
			_clickBackground.AddChildComponent(_clickText);

			PrepareText();
		}

		public override void OnMousePressed()
		{
			_normalBackground.Visible = false;
			_clickBackground.Visible = true;
			_hoverBackground.Visible = false;
			base.OnMousePressed();
		}
		/// <summary>
		/// Releasing shows the hover look rather than the normal one. The normal look only returns
		/// through OnExit or the Visible and Inputable setters.
		/// </summary>
		public override void OnMouseReleased()
		{
			_normalBackground.Visible = false;
			_clickBackground.Visible = false;
			_hoverBackground.Visible = true;
			base.OnMouseReleased();
		}
		public override void OnEnter()
		{
			_normalBackground.Visible = false;
			_clickBackground.Visible = false;
			_hoverBackground.Visible = true;
			base.OnEnter();
		}

		public override void OnExit()
		{
			_normalBackground.Visible = true;
			_clickBackground.Visible = false;
			_hoverBackground.Visible = false;
			base.OnExit();
		}

		public override bool Visible {
			get {
				return base.Visible;
			}
			// Any change of visibility also resets the button to its normal look, so it never
			// comes back stuck in hover or click.
			set {
				_normalBackground.Visible = true;
				_clickBackground.Visible = false;
				_hoverBackground.Visible = false;
				base.Visible = value;
			}
		}

		public override bool Inputable {
			get {
				return base.Inputable;
			}
			// As with Visible, changing input state first resets the button to its normal look.
			set {
				_normalBackground.Visible = true;
				_clickBackground.Visible = false;
				_hoverBackground.Visible = false;
				base.Inputable = value;
			}
		}

		public override TextureAtlas TextureAtlas {
			get {
				// Reports the normal background's atlas on behalf of the whole button.
				return _normalBackground.TextureAtlas;
			}
		}

		/// <summary>
		/// All three labels get the same string, and PrepareText then re-measures and re-centers
		/// them.
		/// </summary>
		public void SetText(string text) {
			_normalText.Text = text;
			_hoverText.Text = text;
			_clickText.Text = text;
			PrepareText();
		}

		private void PrepareText() {
			_normalText.SingleLine = true;
			_normalText.UpdateGeometry(0);
			// Only the normal label is measured. Its X offset is reused for the hover and click
			// labels, because they hold the same text in the same font.
			int textX = (_normalBackground.ContentItem.Width - _normalText.Width) / 2;
			int textY = 0;
			_normalText.X = textX;
			_normalText.Y = textY;
			_normalText.ColorSet(_normalTextColor, false);
			_hoverText.SingleLine = true;
			_hoverText.UpdateGeometry(0);
			_hoverText.X = textX;
			_hoverText.Y = textY;
			_hoverText.ColorSet(_hoverTextColor, false);
			_clickText.SingleLine = true;
			_clickText.UpdateGeometry(0);
			_clickText.X = textX;
			_clickText.Y = textY;
			_clickText.ColorSet(_clickTextColor, false);
		}

		public override int Width {
			get {
				return base.Width;
			}
			set {
				// Only the three backgrounds are direct children, so they are resized to match the
				// button. Label offsets keep the values PrepareText last set.
				for(int i=0; i<Children.Count; i++) {
					Children[i].Width = value;
				}
				base.Width = value;
			}
		}

		public override int Height {
			get {
				return base.Height;
			}
			set {
				for(int i=0; i<Children.Count; i++) {
					Children[i].Height = value;
				}
				base.Height = value;
			}
		}
	}
}
