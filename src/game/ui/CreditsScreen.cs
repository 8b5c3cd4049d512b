/*
 * A credits screen that scrolls lines of text downward through a fixed 300 by 200 panel. Display
 * clears the panel and loads the localized credits text, then a sound credits file from content,
 * into a line queue. It then places up to 32 lines stacked upward. Update runs in 16 ms steps: it
 * moves each line down one pixel, drops lines that pass MenuHeight, and adds the next queued line
 * above the newest one, while re-centering everything on the parent. Escape, Enter, the interact
 * key, or the gamepad select or back button triggers the back button, which opens the extras menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.common;
using game.font;
using game.input;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace game.ui;

public class CreditsScreen : UiItem
{
	/// <summary>
	/// Builds every fixed element once and starts hidden. The credit lines themselves are created
	/// in Display.
	/// </summary>
	public CreditsScreen()
		: base("credits-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
	{
		Visible = false;
		_textToDisplayQueue = new Queue<string>();
		_bitmapTextQueue = new Queue<BitmapText>(_queueSize);
		NinepatchManager ninepatchManager = NinepatchManager.Instance;
		NinepatchData ninepatchContainerRed = ninepatchManager.GetNinepatchData("ui_container_blue");
		NinepatchData ninepatchBoxWhite = ninepatchManager.GetNinepatchData("ui_box_white");
		NinepatchData ninepatchBoxPink = ninepatchManager.GetNinepatchData("ui_box_pink");
		NinepatchData ninepatchBoxBlue = ninepatchManager.GetNinepatchData("ui_box_blue");
		TextureManager textureManager = TextureManager.Instance;
		BitmapFontsManager bitmapFontsManager = BitmapFontsManager.Instance;
		BitmapFontData fontRegular = bitmapFontsManager.GetFont();
		BitmapFontData fontBold = bitmapFontsManager.GetBoldFont();
		// The white box texture tinted black gives a solid backdrop, which Update stretches to the
		// screen size.
		_blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
		_blackBackgroundImage.ColorSet(Color.Black);
		AddChildComponent(_blackBackgroundImage);
		Texture textureBackground = textureManager.GetTexture("ui_start_background_02");
		_backgroundImage = new Image("background", textureBackground, 0, 0, DefaultZ);
		AddChildComponent(_backgroundImage);
		int horizontalSeparate = 2;
		_menu = new Ninepatch("menu-ninepatch", ninepatchContainerRed, 0, 0, DefaultZ, MenuWidth, MenuHeight, false);
		AddChildComponent(_menu);
		Label titleText = new Label("title-text", fontBold, TextManager.Instance.GetText("button.credits").ToUpperInvariant(), 0, 0, 0);
		titleText.ColorSet(Blue);
		Texture textureBackIcon = textureManager.GetTexture("ui_ico_credits");
		Image titleImage = new Image("title-image", textureBackIcon, 0, 0, 0);
		int labelWidth = horizontalSeparate;
		// labelHeight is used as the title box width: the text, the icon, 12 pixels, and three
		// 2-pixel gaps.
		int labelHeight = titleText.Width + titleImage.Width + 12 + labelWidth * 3;
		int titleHeight = fontBold.UiHeight + ninepatchBoxWhite.SourceInsetTop + ninepatchBoxWhite.SourceInsetBottom;
		_title = new Ninepatch("title-container", ninepatchBoxWhite, 0, 0, 0, labelHeight, titleHeight, false);
		AddChildComponent(_title);
		_title.AddChildComponent(titleText);
		_title.AddChildComponent(titleImage);
		int positionX = titleImage.Width + labelWidth * 2;
		// Centers the title text in the space to the right of the icon and its two gaps. Example:
		// a 100-wide box, a 16-wide icon (positionX 20) and 40-wide text give X = 20 + (100 - 20 -
		// 40) / 2 = 40.
		titleText.X = positionX + (_title.Width - positionX - titleText.Width) / 2;
		titleText.Y = 0;
		titleImage.X = labelWidth;
		titleImage.Y = (_title.Height - titleImage.Height) / 2;
		string backString = "<   " + TextManager.Instance.GetText("button.back");
		// Measures the back text so the button can be 8 pixels wider than it.
		Label dummy = new Label("dummy", fontRegular, backString, 0, 0, 0);
		int buttonHeight = fontRegular.UiHeight + ninepatchBoxPink.InsetBottom + ninepatchBoxPink.InsetTop;
		_closeButton = new TextButton("back", ninepatchBoxPink, ninepatchBoxBlue, backString, fontRegular, Color.White, Blue, 0, 0, 0, dummy.Width + horizontalSeparate * 4, buttonHeight);
		_closeButton.Callback = delegate
		{
			UiComponent.Instance.ShowExtrasMenu();
		};
		// The button stays hidden, but the key and gamepad listeners below still trigger it
		// through OnUse.
		_closeButton.Visible = false;
		AddChildComponent(_closeButton);
		SoundFx soundListFocus = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
		SoundFx soundScreenForward = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
		_closeButton.SoundHover = soundListFocus;
		_closeButton.SoundUse = soundScreenForward;
		BitmapFontData bitmapFontUi = bitmapFontsManager.GetFont();
		Texture backTexture = textureManager.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName);
		_gamepadButtonOk = new Image("legend_ok_image", backTexture, 0, 0, 0);
		AddChildComponent(_gamepadButtonOk);
		_gamepadTextOk = new Label("legend_ok_text", bitmapFontUi, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
		_gamepadTextOk.ColorSet(LegendTextColor);
		_gamepadTextOk.SetShadow(LegendTextShadowColor, 1);
		AddChildComponent(_gamepadTextOk);
		Texture cancelTexture = textureManager.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName);
		_gamepadButtonCancel = new Image("legend_cancel_image", cancelTexture, 0, 0, 0);
		AddChildComponent(_gamepadButtonCancel);
		_gamepadTextCancel = new Label("legend_cancel_text", bitmapFontUi, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
		_gamepadTextCancel.ColorSet(LegendTextColor);
		_gamepadTextCancel.SetShadow(LegendTextShadowColor, 1);
		AddChildComponent(_gamepadTextCancel);
		// Only the back legend is shown here, and only when a gamepad is present. The select
		// legend stays hidden either way.
		if (GamepadManager.Instance.HasGamepad)
		{
			_gamepadButtonOk.Visible = false;
			_gamepadTextOk.Visible = false;
			_gamepadButtonCancel.Visible = true;
			_gamepadTextCancel.Visible = true;
		}
		else
		{
			_gamepadButtonOk.Visible = false;
			_gamepadTextOk.Visible = false;
			_gamepadButtonCancel.Visible = false;
			_gamepadTextCancel.Visible = false;
		}
		KeyListener = new KeyAdapter
		{
			KeyPressedAction = delegate(KeyEvent e)
			{
				// Auto-repeat presses are ignored, so holding a key does not fire the back action
				// again and again.
				if (!e.AutoRepeat && (e.Key == Keys.Escape || e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e)))
				{
					_closeButton.OnUse();
					e.Consumed = true;
				}
			}
		};
		GamepadListener = new GamepadAdapter
		{
			ButtonPressedAction = delegate(GamepadEvent gamepadEvent)
			{
				if (!gamepadEvent.AutoRepeat && (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)))
				{
					_closeButton.OnUse();
				}
			}
		};
	}

	public override void Display()
	{
		// Resets all scrolling state so each opening starts again from the first credit line.
		_latestBitmapText = null;
		_textToDisplayQueue.Clear();
		_bitmapTextQueue.Clear();
		_menu.ContentItem.RemoveAllChildComponent();
		// The localized text is split into lines. A line starting with an underscore is later
		// shown in bold.
		string keysString = TextManager.Instance.GetText("text.credits.ui");
		try
		{
			using StringReader reader = new StringReader(keysString);
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				if (line != null)
				{
					_textToDisplayQueue.Enqueue(line);
				}
			}
		}
		catch (IOException)
		{
		}
		// Sound credits are queued after the UI credits. Any failure is ignored and keeps whatever
		// lines were already read.
		try
		{
			using StreamReader reader = new StreamReader(TitleContainer.OpenStream($"{SettingsGlobal.ContentDirectory}/string/sound_credits.txt"));
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				if (line != null)
				{
					_textToDisplayQueue.Enqueue(line);
				}
			}
		}
		catch (Exception)
		{
		}
		// The first line sits 20 pixels above the origin, and the next 31 calls stack lines above
		// it, fewer if the queue runs out.
		QueueText(-20);
		for (int i = 0; i < _queueSize - 1; i++)
		{
			QueueText();
		}
		// This call only lays out if time left over from earlier updates has already reached 16
		// ms. The counter is reset afterward.
		Update(0);
		base.Display();
		Inputable = true;
		UiComponent.Instance.SetEffectCrt();
		_elapsedTime = 0;
	}

	public override void Update(int elapsedMilliseconds)
	{
		// Runs at most one step per call, because 16 ms is subtracted only once and the rest
		// carries over. Example: 40 ms leaves 24, so the next call steps again even with 0
		// elapsed.
		_elapsedTime += elapsedMilliseconds;
		if (_elapsedTime < 16)
		{
			return;
		}
		_elapsedTime -= 16;
		Width = ParentItem.Width;
		Height = ParentItem.Height;
		X = 0;
		Y = 0;
		_blackBackgroundImage.X = 0;
		_blackBackgroundImage.Y = 0;
		_blackBackgroundImage.Width = Width;
		_blackBackgroundImage.Height = Height;
		_backgroundImage.X = (Width - _backgroundImage.Width) / 2;
		_backgroundImage.Y = (Height - _backgroundImage.Height) / 2;
		_menu.X = (Width - _menu.Width) / 2;
		_menu.Y = (Height - _menu.Height) / 2;
		// Iterates backward so that removing a line does not skip the next one. A line whose Y
		// exceeds MenuHeight is removed and replaced by the next queued line. Once the queue is
		// empty, the panel slowly empties.
		for (int i = _menu.ContentItem.Children.Count - 1; i >= 0; i--)
		{
			UiItem uiComponent = _menu.ContentItem.Children[i];
			uiComponent.Y++;
			uiComponent.PositionChanged = true;
			if (uiComponent.Y > MenuHeight)
			{
				_menu.ContentItem.RemoveChildComponent(uiComponent);
				QueueText();
			}
		}
		// The title box sits at the panel's bottom-left, 8 pixels in from the left and 4 pixels up
		// from the bottom.
		_title.X = _menu.X + 8;
		_title.Y = _menu.Y + _menu.Height - _title.Height - 4;
		// The legends sit above the panel with a ButtonSeparate gap. Select is on the left; back
		// is right-aligned, with its text to the left of its icon.
		int gamepadButtonsStartY = _menu.Y - _gamepadButtonOk.Height - ButtonSeparate;
		_gamepadButtonOk.X = _menu.X;
		_gamepadButtonOk.Y = gamepadButtonsStartY;
		_gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
		_gamepadTextOk.Y = gamepadButtonsStartY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
		_gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
		_gamepadButtonCancel.Y = _gamepadButtonOk.Y;
		_gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
		_gamepadTextCancel.Y = _gamepadTextOk.Y;
		base.Update(elapsedMilliseconds);
	}

	public override void Hide()
	{
		// Disables input and removes the CRT effect that Display turned on.
		Inputable = false;
		UiComponent.Instance.SetEffectNone();
		base.Hide();
	}

	private BitmapText QueueText(int extraOffset = 0)
	{
		// Each line takes up at least one pixel more than the regular font's line height, even if
		// its measured height is smaller.
		int minimumHeight = BitmapFontsManager.Instance.GetFont().LineHeight + 1;
		if (_textToDisplayQueue.Count > 0)
		{
			string text = _textToDisplayQueue.Dequeue();
			// Places the new line above the newest line's current Y, offset by the larger of its
			// real height and minimumHeight. Example: the newest line at Y -20 with height 30
			// gives -50. With no newest line, Y is just extraOffset.
			int y = extraOffset + ((_latestBitmapText != null) ? (_latestBitmapText.Y - ((_latestBitmapText.GetRealTextHeight() > minimumHeight) ? _latestBitmapText.GetRealTextHeight() : minimumHeight)) : 0);
			bool bold = false;
			// A leading underscore selects the bold font and is not displayed.
			if (text.StartsWith("_"))
			{
				text = text.Substring(1);
				bold = true;
			}
			BitmapFontData font = bold ? BitmapFontsManager.Instance.GetBoldFont() : BitmapFontsManager.Instance.GetFont();
			// Wraps to the panel width minus 8 and centers each line.
			BitmapText bitmapText = new BitmapText("credits-line", font, text, 0, y, 0, MenuWidth - 8, MenuHeight, true);
			bitmapText.SetAlignCenter();
			bitmapText.Update(0);
			_menu.AddChildComponent(bitmapText);
			_latestBitmapText = bitmapText;
		}
		return null;
	}

	public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

	private static readonly int DefaultZ = 1;

	private static readonly int MenuWidth = 300;

	/// <summary>
	/// Also the Y beyond which a scrolled line is removed.
	/// </summary>
	private static readonly int MenuHeight = 200;

	private static readonly int ButtonWidth = 160;

	private static readonly int ButtonSeparate = 2;

	private readonly Image _blackBackgroundImage;

	private readonly Image _backgroundImage;

	private readonly Ninepatch _menu;

	private readonly Ninepatch _title;

	private readonly Queue<string> _textToDisplayQueue;

	private readonly Queue<BitmapText> _bitmapTextQueue;

	/// <summary>
	/// The anchor for placing the next line. Display clears it so the first line uses only its
	/// offset.
	/// </summary>
	private BitmapText _latestBitmapText;

	private readonly TextButton _closeButton;

	/// <summary>
	/// The number of lines created when the screen is displayed.
	/// </summary>
	private readonly int _queueSize = 32;

	/// <summary>
	/// Milliseconds gathered toward the next 16 ms scroll step.
	/// </summary>
	private int _elapsedTime;

	private readonly Image _gamepadButtonOk;

	private readonly Label _gamepadTextOk;

	private readonly Image _gamepadButtonCancel;

	private readonly Label _gamepadTextCancel;
}
