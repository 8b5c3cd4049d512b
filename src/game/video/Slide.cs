/*
 * One slideshow frame: a centered image, with an optional subtitle drawn on a background bar along
 * the image's top edge. The texture and its atlas are looked up at construction so the player can
 * load atlases before display. Display builds the child items once, and every Update recomputes
 * the layout from the parent's size. Key and gamepad listeners steer the owning slideshow only
 * through its flags, which it reads on its next Update.
 */
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;

namespace game.video
{
	using KeyAdapter = game.input.KeyAdapter;
	using KeyEvent = game.input.KeyEvent;
	using Keys = Microsoft.Xna.Framework.Input.Keys;
	using GamepadAdapter = game.input.GamepadAdapter;
	using UiComponent = game.ui.UiComponent;
	using Image = game.ui.Image;
	using game.font;

	public class Slide : UiItem
	{
		private Slideshow slideshow;
		/// <summary>
		/// End time in milliseconds from slideshow start. It also forms the item name, so two
		/// slides with the same end time share a name.
		/// </summary>
		public int time;
		private string image;
		private string text;
		private TextureAtlas atlas;
		private Texture texture;
		private Image imageUI;
		private Image subtitleContainer;
		private Label textLabel;
		private BitmapText textBitmapText;

		public Slide(Slideshow slideshow, int time, string image, string text) : base("slide_" + time)
		{
			this.slideshow = slideshow;
			this.time = time;
			this.image = image;
			this.text = text;
			this.texture = image != null ? TextureManager.Instance.GetTexture(image) : null;
			this.atlas = texture != null ? this.texture.TextureAtlas : null;

			KeyListener = new KeyAdapterImpl(this);
			GamepadListener = new GamepadAdapterImpl(this);
		}

		public override void Display()
		{
			imageUI = new Image("slide-image", texture);
			AddChildComponent(imageUI);

			// Empty text skips the subtitle, and Update then skips its layout because the
			// container stays null.
			if (text.Length > 0)
			{
				Texture subText = TextureManager.Instance.GetTexture("ui_subtitle_background");

				subtitleContainer = new Image("container", subText, 0, 0, 0, subText.Width, subText.Height);
				AddChildComponent(subtitleContainer);

				textBitmapText = new BitmapText("text-dialog", BitmapFontsManager.Instance.GetFont(), "");
				textBitmapText.Shadowed = true;
				textBitmapText.SetAlignCenter();
				textBitmapText.Text = game.text.TextManager.Instance.GetText(text);
				textBitmapText.SetShadow(Color.Black, 1, -1);
				AddChildComponent(textBitmapText);
			}
			// Layout runs once before base.Display so the children are positioned before they are
			// first shown.
			Update(0);
			base.Display();
		}

		/// <summary>
		/// Needs a parent item and a prior Display call. Example: a 1280-wide parent gives a
		/// 1152-wide text box at X 64.
		/// </summary>
		public override void Update(int elapsedMilliseconds)
		{
			Width = ParentItem.Width;
			Height = ParentItem.Height;

			Y = 0;

			imageUI.X = (Width - imageUI.Width) / 2;
			imageUI.Y = (Height - imageUI.Height) / 2;

			if (subtitleContainer != null)
			{
				subtitleContainer.Width = Width;
				subtitleContainer.X = 0;
				subtitleContainer.Y = imageUI.Y;

				textBitmapText.Height = subtitleContainer.Height;
				textBitmapText.Width = (int) (subtitleContainer.Width * 0.9f);
				// The text is updated at its new size before its real height is read for Y.
				textBitmapText.Update(0);

				textBitmapText.X = (Width - textBitmapText.Width) / 2;
				textBitmapText.Y = subtitleContainer.Y + textBitmapText.GetRealTextHeight() - textBitmapText.Font.UiHeight / 2 + 5;
			}

			base.Update(elapsedMilliseconds);
		}

		public override TextureAtlas TextureAtlas
		{
			get
			{
				return atlas;
			}
		}

		public Texture Texture
		{
			get
			{
				return texture;
			}
		}

		private class KeyAdapterImpl : KeyAdapter
		{
			private readonly Slide _parent;

			public KeyAdapterImpl(Slide parent)
			{
				_parent = parent;
			}

			public override void KeyPressed(KeyEvent e)
			{
				// Auto-repeated key events are ignored so one press moves one slide. Escape ends
				// the show and any other key skips ahead.
				if (!e.AutoRepeat)
				{
					if (e.Key == Keys.Escape)
					{
						_parent.slideshow.EndFlag = true;
						e.Consumed = true;
					}
					else
					{
						_parent.slideshow.NextSlideFlag = true;
						e.Consumed = true;
					}
				}
			}
		}

		private class GamepadAdapterImpl : GamepadAdapter
		{
			private readonly Slide _parent;

			public GamepadAdapterImpl(Slide parent)
			{
				_parent = parent;
			}

			/// <summary>
			/// Any button ends the whole slideshow, unlike keys, which only skip a slide.
			/// </summary>
			public override void ButtonPressed(input.GamepadEvent gamepadEvent)
			{
				_parent.slideshow.EndFlag = true;
			}
		}
	}
}
