/*
 * Shows a full-screen save warning with an image and text, dismissed by any fresh key press, a
 * gamepad select or back press, or any mouse click. Each path calls the close button's OnUse,
 * whose callback runs CloseCallback when one is set and otherwise opens the in-game menu. Update
 * centers everything on the parent every frame, and Display and Hide switch the CRT effect on and
 * off.
 */
using System;
using game.common;
using game.font;
using game.input;
using game.ninepatch;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class WarningSaveScreen : UiItem
	{
		private static readonly int DefaultZ = 1;

		private static readonly int MenuWidth = 300;
		private static readonly int MenuHeight = 220;

		private static readonly int ButtonWidth = 160;
		private static readonly int ButtonSeparate = 2;

		private readonly Ninepatch _menu;
		private readonly Ninepatch _menu2;
		private readonly Image _warningImage;
		private readonly BitmapText _textWarning;
		private readonly ImageButton _closeButton;

		private Action _closeCallback;

		private int _timeDisplayed;

		public WarningSaveScreen() : base("warning-save-container", 0, 0, DefaultZ, 1000, 1000)
		{
			Visible = false;

			NinepatchData ninepatchBlackData = NinepatchManager.Instance.GetNinepatchData("ui_box_black");
			NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
			NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

			BitmapFontData simpleFont = BitmapFontsManager.Instance.GetFont();

			// Two black 10000 × 10000 ninepatches, centered in Update, form the backdrop for any
			// parent size.
			_menu = new Ninepatch("menu-ninepatch", ninepatchBlackData, 0, 0, DefaultZ, 10000, 10000);
			AddChildComponent(_menu);

			_menu2 = new Ninepatch("menu2-ninepatch", ninepatchBlackData, 0, 0, DefaultZ, 10000, 10000);
			AddChildComponent(_menu2);

			_warningImage = new Image("warning", TextureManager.Instance.GetTexture("ui_save_warning"));
			AddChildComponent(_warningImage);

			// The warning text box is MenuWidth by MenuHeight with centered alignment.
			_textWarning = new BitmapText("warning-text", simpleFont, TextManager.Instance.GetText("warning.saves"), 0, 0, 0, MenuWidth, MenuHeight, true);
			_textWarning.SetAlignCenter();
			AddChildComponent(_textWarning);

			string runText = TextManager.Instance.GetText("button.done");
			Label dummyCloseButtonLabel = new Label("dummy", simpleFont, runText, 0, 0, 0);
			// The button shows the select-button legend texture rather than text.
			_closeButton = _closeButton = new ImageButton("close", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, DefaultZ) {
				Callback = () =>
				{
					if (_closeCallback != null)
					{
						_closeCallback.Invoke();
					}
					else
					{
						UiComponent.Instance.ShowInGameMenu();
					}
				}
			};
			// The button is attached only when a gamepad is present, but the input handlers below
			// still call OnUse on it.
			if (GamepadManager.Instance.HasGamepad)
			{
				AddChildComponent(_closeButton);
			}

			SoundFx hover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
			SoundFx select = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
			_closeButton.SoundHover = hover;
			_closeButton.SoundUse = select;

			KeyListener = new KeyAdapter
			{
				KeyPressedAction = e =>
				{
					// Any key that is not an auto-repeat dismisses the screen, and the event is
					// marked consumed.
					if (!e.AutoRepeat)
					{
						_closeButton.OnUse();
						e.Consumed = true;
					}
				}
			};
			GamepadListener = new GamepadAdapter
			{
				ButtonPressedAction = gamepadEvent =>
				{
					if (!gamepadEvent.AutoRepeat)
					{
						// On a gamepad only back or select dismiss it; other buttons are ignored.
						if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
						{
							_closeButton.OnUse();
						}
					}
				}
			};
			// A click anywhere on the screen dismisses it.
			MouseListener = new MouseAdapter
			{
				MouseClickedAction = (even) =>
				{
					_closeButton.OnUse();
				}
			};
		}

		public override void Display()
		{
			// Layout runs before the base display so that positions match the parent size.
			Update(0);

			base.Display();

			Inputable = true;

			UiComponent.Instance.SetEffectCrt();
		}

		public override void Update(int elapsedMilliseconds) {
			// Size = parent
			Width = ParentItem.Width;
			Height = ParentItem.Height;

			// Setup
			X = 0;
			Y = 0;

			// Setup menus
			_menu.X = (Width - _menu.Width) / 2;
			_menu.Y = (Height - _menu.Height) / 2;

			_menu2.X = (Width - _menu2.Width) / 2;
			_menu2.Y = (Height - _menu2.Height) / 2;

			// Setup images
			_warningImage.X = (Width - _warningImage.Width) / 2;
			// The items stack from the image: parent height 240 and a 64 px image give image Y
			// 112, text Y 96, and button Y 96 minus the text's real height minus the button
			// height.
			_warningImage.Y = (Height - _warningImage.Height) / 2 + 24;

			// Setup text
			_textWarning.X = (Width - _textWarning.Width) / 2;
			_textWarning.Y = _warningImage.Y - 16;

			// Setup buttons
			_closeButton.X = (Width - _closeButton.Width) / 2;
			_closeButton.Y = _textWarning.Y - _textWarning.GetRealTextHeight() - _closeButton.Height;

			_timeDisplayed += elapsedMilliseconds;

			base.Update(elapsedMilliseconds);
		}

		public override void Hide()
		{
			Inputable = false;

			// Input is disabled and the CRT effect set in Display is removed.
			UiComponent.Instance.SetEffectNone();

			base.Hide();
		}

		/// <summary>
		/// When set, this runs on dismissal in place of opening the in-game menu.
		/// </summary>
		public Action CloseCallback { get => _closeCallback;
            set => _closeCallback = value; }
        public override TextureAtlas TextureAtlas { get => UiComponent.UiAtlas; }
	}
}
