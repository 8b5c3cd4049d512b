/*
 * Builds and drives a full-screen options dialog. A centered panel holds rows for language, key
 * and gamepad bindings, sound and music volume, gamma, window mode and resolution, an apply
 * button, and a title box, with gamepad legend images above the panel. The constructor lays out
 * every row once with a running x/y cursor and registers a fixed list of focusable buttons.
 * Keyboard and gamepad listeners move a selection index through that list and pass left/right
 * presses to each row's paired arrow buttons. Display reloads the current display, volume and
 * language state on every opening, and Update recenters everything against the parent size.
 * Display changes take effect only through ApplyDisplay, while volume and language changes go to
 * settings at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.font;
using game.input;
using game.logger;
using game.manager;
using game.ninepatch;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using game.util;
using System;
using System.Collections.Generic;

namespace game.ui
{
    /// <summary>
    /// The overlay covers its parent, and the panel inside it is rebuilt only by constructing a new
    /// instance. Two parallel index pairs keep what the player is browsing apart from what is
    /// actually applied, so browsing resolutions or window modes changes nothing until ApplyDisplay
    /// runs.
    /// </summary>
    public class OptionMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(OptionMenu));

        /// <summary>
        /// Both z constants hold 1: DefaultZ is given to the container, the backdrops and the
        /// panel, and DEFAULT_Z to the value boxes behind each arrow pair.
        /// </summary>
        private static readonly int DefaultZ = 1;
        private static readonly int DEFAULT_Z = 1;

        /// <summary>
        /// Starting width of the panel; Update centers the panel using whatever width it has.
        /// </summary>
        private static readonly int MENU_WIDTH = 300;

        /// <summary>
        /// Starting height only: the constructor ends by setting the panel height to the measured
        /// height of its content.
        /// </summary>
        private static readonly int MENU_HEIGHT = 220;

        /// <summary>
        /// Row layout columns follow from these values: label at x 6, colon at 6 + 120 + 6 = 132,
        /// and the left arrow or full-width button at 132 + 6 + 6 = 144.
        /// </summary>
        private static readonly int TEXT_OFFSET_X = 6;
        private static readonly int TEXT_OFFSET_Y = 6;

        private static readonly int TEXT_WIDTH = 120;

        private static readonly int TEXT_DOT_WIDTH = 6;

        /// <summary>
        /// Added to every value box and full-width button, so the boxes are 70 + 30 = 100 wide and
        /// the buttons 104 + 30 = 134 wide. A 134-wide button at x 144 ends at 278, the same edge
        /// as a 15-wide right arrow at 263.
        /// </summary>
        private static readonly int COMPONENT_EXTRA_WIDTH = 30;

        /// <summary>
        /// Parent of every row control. The constructor positions the children once and Update
        /// moves only this panel, so the row coordinates are laid out from the panel's origin.
        /// </summary>
        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;

        private readonly Image _blackBackgroundImage;

        private readonly Image _backgroundImage;

        private readonly Ninepatch _title;

        private readonly TextButton _closeButton;

        /// <summary>
        /// Focus order for keyboard and gamepad navigation: the resolution row first and the close
        /// button last, which is the reverse of the increasing y order the constructor uses to
        /// place the rows. Only left arrows are listed for the arrow rows, and each right arrow
        /// follows its left arrow's highlight in SelectButton.
        /// </summary>
        private readonly List<Button> _buttons = new List<Button>();

        /// <summary>
        /// Holds the music, sound, controls and language row labels once the constructor has
        /// finished.
        /// </summary>
        private readonly List<Label> _labels = new List<Label>();

        /// <summary>
        /// Both heights are measured from the regular font in the constructor. _buttonHeight is
        /// used for every arrow, value box and full-width button, and _textHeight sets the gap
        /// between most rows.
        /// </summary>
        private int _textHeight;
        private int _buttonHeight;

        /// <summary>
        /// Index into _buttons of the focused entry, where -1 means nothing is focused. Every input
        /// handler checks for &gt;= 0 before indexing.
        /// </summary>
        private int _indexSelectedButton;

        /// <summary>
        /// One-shot focus request: Display selects this index and then sets it back to -1, so a
        /// later opening starts with no selection unless the request is set again.
        /// </summary>
        private int _buttonIndexToSelectOnOpening = -1;

        /// <summary>
        /// Run by the close button when set; when it is null, the close button hides the current
        /// component instead.
        /// </summary>
        private Action _closeCallback;

        /// <summary>
        /// Each arrow row has a left arrow, a right arrow and a text showing the current value.
        /// Only the left arrow is focusable, and keyboard or gamepad "right" input is forwarded to
        /// the right arrow of the focused row.
        /// </summary>
        private readonly TextButton _resolutionLeftArrow;
        private readonly TextButton _resolutionRightArrow;
        private readonly Label _resolutionText;

        private readonly TextButton _windowLeftArrow;
        private readonly TextButton _windowRightArrow;
        private readonly Label _windowText;

        private readonly TextButton _applyButton;

        private readonly TextButton _gammaButton;

        private readonly TextButton _bindKeysButton;

        private readonly TextButton _bindPadButton;

        private readonly TextButton _musicLeftArrow;
        private readonly TextButton _musicRightArrow;
        private readonly BitmapText _musicText;

        private readonly TextButton _soundLeftArrow;
        private readonly TextButton _soundRightArrow;
        private readonly BitmapText _soundText;

        private readonly TextButton _langLeftArrow;
        private readonly TextButton _langRightArrow;
        private readonly BitmapText _langText;

        /// <summary>
        /// Static, so it outlives a menu instance that is replaced when the language changes.
        /// ChangeLang sets it. While it is set, Hide skips saving settings, and the close button
        /// clears it and clears all components held by UiComponent before leaving.
        /// </summary>
        private static bool LOCALE_CHANGED;

        /// <summary>
        /// Built lazily by InitResolution and kept across openings. _indexResolutions is the entry
        /// shown in the row, and _currentIndexResolutions is the entry last applied; ApplyDisplay
        /// compares the two.
        /// </summary>
        private List<string> _resolutions;
        private int _currentIndexResolutions;
        private int _indexResolutions;
        /// <summary>
        /// These strings are compared by value in InitWindowMode and ApplyDisplay and appended to
        /// "text.options.window.mode." to look up display text, so renaming one changes all three
        /// uses. The two indices work like the resolution pair: shown versus applied.
        /// </summary>
        private readonly string[] _windowModes = {"fullscreen", "windowed", "borderless"};
        private int _currentIndexWindowMode;
        private int _indexWindowMode;

        /// <summary>
        /// Legend shown above the panel: select button icon plus " : " text on the left, back
        /// button text plus icon on the right.
        /// </summary>
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        /// <summary>
        /// The 1000 by 1000 size given here is only a starting value, because Update copies the
        /// parent's size on every call.
        /// </summary>
        public OptionMenu() : base("menu-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            // The overlay stays hidden until Display is called.
            Visible = false;

            // A white box texture tinted black serves as an opaque backdrop; Update stretches it
            // to the overlay's full size.
            _blackBackgroundImage = new Image("black-background", game.texture.TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black, false);
            AddChildComponent(_blackBackgroundImage);

            // Drawn at its own size and centered in the overlay by Update.
            _backgroundImage = new Image("background", game.texture.TextureManager.Instance.GetTexture("ui_start_background_extras"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            // The panel's ninepatch data is kept in a field because the constructor later needs
            // its top and bottom insets to compute the final panel height.
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MENU_WIDTH, MENU_HEIGHT, false);
            AddChildComponent(_menu);

            // White boxes back the value texts and the title, and buttons are pink with a blue
            // hover patch.
            var numberNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var buttonNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var buttonHoverNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            var regularFontData = BitmapFontsManager.Instance.GetFont();
            var titleFontData = BitmapFontsManager.Instance.GetBoldFont();
            var controlsFont = BitmapFontsManager.Instance.GetDefaultFont();
            var controlsBoldFont = BitmapFontsManager.Instance.GetDefaultBoldFont();

            // Button height is the font line height plus the button patch's vertical insets,
            // raised to the checkbox texture height when that is taller. For example, a 10-pixel
            // font with insets of 4 and 4 gives 18, and a 20-pixel checkbox raises it to 20.
            _buttonHeight = regularFontData.UiHeight + buttonNinepatchData.InsetBottom + buttonNinepatchData.InsetTop;

            var checkBoxHeight = TextureManager.Instance.GetTexture("ui_checkbox_not_checked").Height;
            if (_buttonHeight < checkBoxHeight)
            {
                _buttonHeight = checkBoxHeight;
            }

            _textHeight = regularFontData.UiHeight;

            // Running layout cursor for the panel. offsetY is used as horizontal padding around
            // the close button and the title, not as a vertical offset.
            var x = 4;
            var y = 0;
            var offsetY = 2;

            // The label is created only to measure the text width and is never added to the panel.
            // The close button is made that width plus 2 * 4 = 8 pixels.
            var closeButtonText = "<   " + TextManager.Instance.GetText("button.back");
            var temp = new Label("dummy", regularFontData, closeButtonText, 0, 0, 0);
            _closeButton = new TextButton("back",
                buttonNinepatchData, buttonHoverNinepatchData,
                closeButtonText, regularFontData, Color.White, Pink,
                0, 0, 0, temp.Width + offsetY * 4, regularFontData.UiHeight + buttonNinepatchData.InsetBottom + buttonNinepatchData.InsetTop);
            // If the language changed while the menu was open, the flag is cleared and all
            // UiComponent components are cleared before leaving. The caller's callback then takes
            // over, or, if there is none, the current component is hidden.
            _closeButton.Callback = () =>
            {
                if (LOCALE_CHANGED)
                {
                    LOCALE_CHANGED = false;
                    UiComponent.Instance.ClearAllComponents();
                }

                if (_closeCallback != null)
                {
                    _closeCallback.Invoke();
                }
                else
                {
                    UiComponent.Instance.HideCurrentComponent();
                }
            };
            _closeButton.X = x;
            _closeButton.Y = y;
            _menu.AddChildComponent(_closeButton);

            // The language row starts 6 * 4 = 24 pixels below the close button row.
            x = TEXT_OFFSET_X;
            y += TEXT_OFFSET_Y * 4;

            var textLang = new Label("language-label", regularFontData, TextManager.Instance.GetText("text.options.language"), 0, 0, 0);
            textLang.X = x;
            textLang.Y = y;

            // Moves to the colon column at 6 + 120 + 6 = 132.
            x = x + TEXT_WIDTH + TEXT_OFFSET_X;

            var dotTextLang = new Label("music-dot-label", regularFontData, ":", 0, 0, 0);
            dotTextLang.X = x;
            dotTextLang.Y = y;

            // Moves to the arrow column at 132 + 6 + 6 = 144.
            x = x + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _langLeftArrow = new TextButton("previous-lang",
                buttonNinepatchData, buttonHoverNinepatchData,
                "<", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _langLeftArrow.Callback = () =>
            {
                ChangeLang(-1);
            };
            _langLeftArrow.X = x;
            _langLeftArrow.Y = y;

            // The value box starts 2 pixels right of the left arrow. With the arrow at 144 and 15
            // wide, the box spans x 161 to 261 and is _buttonHeight tall.
            var numberLangNinepatch = new Ninepatch("lang-ninepatch", numberNinepatchData, x + _langLeftArrow.Width + 2, y, DEFAULT_Z,
                70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);

            // Starting x for the value text is 144 + 6 + 15 = 165. Update recenters the text in
            // its box whenever its width changes.
            x += TEXT_OFFSET_X + _langLeftArrow.Width;

            _langText = new BitmapText("lang-text", regularFontData, "-", 0, 0, 0, 0, 0, false);
            _langText.ColorSet(Blue, false);
            _langText.SingleLine = true;
            _langText.X = x;
            // Centers the text vertically inside the button-height row. For example, a button
            // height of 20 and a text height of 12 give an offset of 4.
            _langText.Y = y + (_buttonHeight - _langText.GetTextHeight()) / 2;

            // The right arrow goes at 165 + 6 + 62 + 30 = 263, leaving a 2-pixel gap after the
            // value box, which ends at 261.
            x = x + TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            _langRightArrow = new TextButton("next-lang",
                buttonNinepatchData, buttonHoverNinepatchData,
                ">", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _langRightArrow.Callback = () =>
            {
                ChangeLang(1);
            };
            _langRightArrow.X = x;
            _langRightArrow.Y = y;

            _menu.AddChildComponent(textLang);
            _menu.AddChildComponent(dotTextLang);
            _menu.AddChildComponent(_langLeftArrow);
            _menu.AddChildComponent(numberLangNinepatch);
            _menu.AddChildComponent(_langText);
            _menu.AddChildComponent(_langRightArrow);



            // The full-width button column is 6 + 120 + 6 + 6 + 6 = 144, the same x as the left
            // arrows.
            x = TEXT_OFFSET_X + TEXT_WIDTH + TEXT_OFFSET_X + TEXT_DOT_WIDTH + TEXT_OFFSET_X;
            // The gamepad binding button sits one text row below the language row. The key binding
            // button then sits a button height plus 2 further down, and the "controls" label and
            // colon are aligned with that second button.
            y += _textHeight + TEXT_OFFSET_Y;
            _bindPadButton = new TextButton("back",
                buttonNinepatchData, buttonHoverNinepatchData,
                TextManager.Instance.GetText("text.options.controls.pad"), regularFontData, Color.White, Pink,
                0, 0, 0, 104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            _bindPadButton.Callback = () =>
            {
                // Opening the gamepad screen replaces this menu. Its close callback reopens the
                // options with the same _closeCallback, so the original exit route survives the
                // round trip.
                UiComponent.Instance.ShowGamepadScreen().CloseCallback = () =>
                {
                    UiComponent.Instance.ShowOptions(_closeCallback);
                };
            };
            _bindPadButton.X = x;
            _bindPadButton.Y = y;
            y += _buttonHeight + 2;

            _bindKeysButton = new TextButton("bindkeys",
                buttonNinepatchData, buttonHoverNinepatchData,
                TextManager.Instance.GetText("text.options.controls.keys"), regularFontData, Color.White, Pink,
                0, 0, 0, 104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            _bindKeysButton.Callback = () =>
            {
                UiComponent.Instance.ShowBindKeyScreen().CloseCallback = () =>
                {
                    // The property returns _closeCallback, so this reopens the options with the
                    // same exit route as the gamepad and gamma screens.
                    UiComponent.Instance.ShowOptions(CloseCallback);
                };
            };
            _bindKeysButton.X = x;
            _bindKeysButton.Y = y;

            x = TEXT_OFFSET_X;

            var textControl = new Label("controls-label", regularFontData, TextManager.Instance.GetText("text.options.controls"), 0, 0, 0);
            textControl.X = x;
            textControl.Y = y;

            x = x + TEXT_WIDTH + TEXT_OFFSET_X;

            var dotTextControl = new Label("controls-dot-label", regularFontData, ":", 0, 0, 0);
            dotTextControl.X = x;
            dotTextControl.Y = y;

            _menu.AddChildComponent(textControl);
            _menu.AddChildComponent(dotTextControl);
            _menu.AddChildComponent(_bindKeysButton);
            _menu.AddChildComponent(_bindPadButton);

            x = TEXT_OFFSET_X;
            y += _buttonHeight + TEXT_OFFSET_Y;

            var textSound = new Label("sound-label", regularFontData, TextManager.Instance.GetText("text.options.sound"), 0, 0, 0);
            textSound.X = x;
            textSound.Y = y;

            x = x + TEXT_WIDTH + TEXT_OFFSET_X;

            var dotTextSound = new Label("sound-dot-label", regularFontData, ":", 0, 0, 0);
            dotTextSound.X = x;
            dotTextSound.Y = y;

            x = x + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _soundLeftArrow = new TextButton("previous-sound",
                buttonNinepatchData, buttonHoverNinepatchData,
                "<", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            // Repeat is set only on the four volume arrows. Keyboard and gamepad input reaches
            // these arrows through simulated mouse press and release, not through OnUse.
            _soundLeftArrow.Callback = () => { ChangeSound(-1); };
            _soundLeftArrow.Repeat = true;
            _soundLeftArrow.X = x;
            _soundLeftArrow.Y = y;

            var numberSoundNinepatch = new Ninepatch("sound-ninepatch", numberNinepatchData, x + _soundLeftArrow.Width + 2, y, DEFAULT_Z,
                70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);

            x += TEXT_OFFSET_X + _soundLeftArrow.Width;

            // The placeholder "000" uses the controls font; InitSound overwrites it on every
            // Display.
            _soundText = new BitmapText("sound-text", controlsFont, "000", 0, 0, 0, 0, 0, false);
            _soundText.ColorSet(Blue, false);
            _soundText.SingleLine = true;
            _soundText.X = x;
            _soundText.Y = y + (_buttonHeight - _soundText.GetTextHeight()) / 2;

            x = x + TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            _soundRightArrow = new TextButton("next-sound",
                buttonNinepatchData, buttonHoverNinepatchData,
                ">", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _soundRightArrow.Callback = () => { ChangeSound(1); };
            _soundRightArrow.Repeat = true;
            _soundRightArrow.X = x;
            _soundRightArrow.Y = y;

            _menu.AddChildComponent(textSound);
            _menu.AddChildComponent(dotTextSound);
            _menu.AddChildComponent(_soundLeftArrow);
            _menu.AddChildComponent(numberSoundNinepatch);
            _menu.AddChildComponent(_soundText);
            _menu.AddChildComponent(_soundRightArrow);

            x = TEXT_OFFSET_X;
            y += _textHeight + TEXT_OFFSET_Y;

            var textMusic = new Label("music-label", regularFontData, TextManager.Instance.GetText("text.options.music"), 0, 0, 0);
            textMusic.X = x;
            textMusic.Y = y;

            x = x + TEXT_WIDTH + TEXT_OFFSET_X;

            var dotTextMusic = new Label("music-dot-label", regularFontData, ":", 0, 0, 0);
            dotTextMusic.X = x;
            dotTextMusic.Y = y;

            x = x + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _musicLeftArrow = new TextButton("previous-music",
                buttonNinepatchData, buttonHoverNinepatchData,
                "<", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _musicLeftArrow.Callback = () => { ChangeMusic(-1); };
            _musicLeftArrow.Repeat = true;
            _musicLeftArrow.X = x;
            _musicLeftArrow.Y = y;

            var numberMusicNinepatch = new Ninepatch("music-ninepatch", numberNinepatchData, x + _musicLeftArrow.Width + 2, y, DEFAULT_Z,
                70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);

            x += TEXT_OFFSET_X + _musicLeftArrow.Width;

            _musicText = new BitmapText("music-text", controlsFont, "000", 0, 0, 0, 0, 0, false);
            _musicText.ColorSet(Blue, false);
            _musicText.SingleLine = true;
            _musicText.X = x;
            _musicText.Y = y + (_buttonHeight - _musicText.GetTextHeight()) / 2;

            x = x + TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            _musicRightArrow = new TextButton("next-music",
                buttonNinepatchData, buttonHoverNinepatchData,
                ">", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _musicRightArrow.Callback = () => { ChangeMusic(1); };
            _musicRightArrow.Repeat = true;
            _musicRightArrow.X = x;
            _musicRightArrow.Y = y;

            _menu.AddChildComponent(textMusic);
            _menu.AddChildComponent(dotTextMusic);
            _menu.AddChildComponent(_musicLeftArrow);
            _menu.AddChildComponent(numberMusicNinepatch);
            _menu.AddChildComponent(_musicText);
            _menu.AddChildComponent(_musicRightArrow);


            // The gamma button sits in the full-width column one text row below the music row.
            y += _textHeight + TEXT_OFFSET_Y;

            x = TEXT_OFFSET_X + TEXT_WIDTH + TEXT_OFFSET_X + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _gammaButton = new TextButton("gamma-button",
                buttonNinepatchData, buttonHoverNinepatchData,
                TextManager.Instance.GetText("text.options.gamma"), regularFontData, Color.White, Pink,
                0, 0, 0, 104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            _gammaButton.Callback = () =>
            {
                UiComponent.Instance.ShowGammaScreen().CloseCallback = () =>
                {
                    UiComponent.Instance.ShowOptions(_closeCallback);
                };
            };
            _gammaButton.X = x;
            _gammaButton.Y = y;

            _menu.AddChildComponent(_gammaButton);

            // The column x is saved here and restored after the apply button, so the window mode
            // row uses the same x.
            var previousX = x;

            y += _textHeight + TEXT_OFFSET_Y;

            _applyButton = new TextButton("apply-button",
                buttonNinepatchData, buttonHoverNinepatchData,
                TextManager.Instance.GetText("text.options.apply"), regularFontData, Color.White, Pink,
                0, 0, 0, 104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            _applyButton.Callback = () => { ApplyDisplay(); };
            _applyButton.X = x;
            _applyButton.Y = y;

            x = previousX;

            // The window mode row has no label of its own. The "display" label below it is aligned
            // with the resolution row, which follows a button height plus 2 further down.
            y += _textHeight + TEXT_OFFSET_Y;


            _windowLeftArrow = new TextButton("previous-window",
                buttonNinepatchData, buttonHoverNinepatchData,
                "<", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _windowLeftArrow.Callback = () => { ChangeWindowMode(-1); };
            _windowLeftArrow.X = x;
            _windowLeftArrow.Y = y;

            // The window mode box uses the same geometry as the other value boxes: 2 pixels after
            // the left arrow and 100 wide.
            var numberWindowNinepatch = new Ninepatch("window-ninepatch", numberNinepatchData, x + _windowLeftArrow.Width + 2, y, DEFAULT_Z,
                70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);

            x += TEXT_OFFSET_X + _windowLeftArrow.Width;

            // Window mode and resolution texts use Label with no vertical centering, unlike the
            // BitmapText values. Update recenters only their x.
            _windowText = new Label("window-text", regularFontData, "", 0, 0, 0);
            _windowText.ColorSet(Blue, false);
            _windowText.SingleLine = true;
            _windowText.X = x;
            _windowText.Y = y;

            x = x + TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            _windowRightArrow = new TextButton("next-window",
                buttonNinepatchData, buttonHoverNinepatchData,
                ">", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _windowRightArrow.Callback = () => { ChangeWindowMode(1); };
            _windowRightArrow.X = x;
            _windowRightArrow.Y = y;

            x = TEXT_OFFSET_X;
            y += _buttonHeight + 2;

            var textResolution = new Label("res-label", regularFontData, TextManager.Instance.GetText("text.options.display"), 0, 0, 0);
            textResolution.X = x;
            textResolution.Y = y;

            x = x + TEXT_WIDTH + TEXT_OFFSET_X;

            var dotTextResolution = new Label("res-dot-label", regularFontData, ":", 0, 0, 0);
            dotTextResolution.X = x;
            dotTextResolution.Y = y;

            x = x + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _resolutionLeftArrow = new TextButton("previous-resolution",
                buttonNinepatchData, buttonHoverNinepatchData,
                "<", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _resolutionLeftArrow.Callback = () => { ChangeResolution(-1); };
            _resolutionLeftArrow.X = x;
            _resolutionLeftArrow.Y = y;

            var numberResolutionNinepatch = new Ninepatch("res-ninepatch", numberNinepatchData, x + _resolutionLeftArrow.Width + 2, y, DEFAULT_Z,
                70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);

            x += TEXT_OFFSET_X + _resolutionLeftArrow.Width;

            _resolutionText = new Label("res-text", regularFontData, "", 0, 0, 0);
            _resolutionText.ColorSet(Blue, false);
            _resolutionText.SingleLine = true;
            _resolutionText.X = x;
            _resolutionText.Y = y;

            x = x + TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            _resolutionRightArrow = new TextButton("next-resolution",
                buttonNinepatchData, buttonHoverNinepatchData,
                ">", regularFontData, Color.White, Pink,
                0, 0, 0, 15, _buttonHeight);
            _resolutionRightArrow.Callback = () => { ChangeResolution(1); };
            _resolutionRightArrow.X = x;
            _resolutionRightArrow.Y = y;

            _menu.AddChildComponent(textResolution);
            _menu.AddChildComponent(dotTextResolution);
            _menu.AddChildComponent(_resolutionLeftArrow);
            _menu.AddChildComponent(numberResolutionNinepatch);
            _menu.AddChildComponent(_resolutionText);
            _menu.AddChildComponent(_resolutionRightArrow);

            _menu.AddChildComponent(_windowLeftArrow);
            _menu.AddChildComponent(numberWindowNinepatch);
            _menu.AddChildComponent(_windowText);
            _menu.AddChildComponent(_windowRightArrow);

            _menu.AddChildComponent(_applyButton);

            // After the resolution row, y moves past the button plus 12 pixels of spacing to place
            // the title box.
            y += _buttonHeight;

            y += TEXT_OFFSET_Y * 2;

            // The title is the localized "button.options" text, uppercased with invariant culture
            // rules.
            var titleText = new Label("title-text", titleFontData, TextManager.Instance.GetText("button.options").ToUpperInvariant(), 0, 0, 0);
            titleText.ColorSet(Blue, false);

            var titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_options"), 0, 0, 0);

            offsetY = 2;

            // Title box width is icon + text + 12 + 2 * 3, and its height is the icon height plus
            // the white patch's vertical insets.
            var w = titleImage.Width + titleText.Width + 12 + offsetY * 3;
            var h = titleImage.Height + numberNinepatchData.InsetTop + numberNinepatchData.InsetBottom;
            _title = new Ninepatch("title-container", numberNinepatchData, 0, 0, 0, w, h, false);
            _title.X = 4;
            _title.Y = y;

            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImage);

            var offsetX = titleImage.Width + offsetY * 2;
            // Centers the text in the space right of the icon, which starts at icon width + 4. The
            // box is icon + text + 18 wide, so the text lands at icon width + 4 + (18 - 4) / 2 =
            // icon width + 11.
            titleText.X = offsetX + (_title.Width - offsetX - titleText.Width) / 2;
            titleText.Y = 0;

            titleImage.X = offsetY;
            titleImage.Y = 0;

            // The final panel height is the cursor after the title plus the title's height plus
            // the panel patch's top and bottom insets. This replaces the MENU_HEIGHT starting
            // value, and Update centers the panel with it.
            y += _title.Height + _menuNinepatchData.InsetTop + _menuNinepatchData.InsetBottom;
            _menu.Height = y;

            _labels.Add(textMusic);
            _labels.Add(textSound);
            _labels.Add(textControl);
            _labels.Add(textLang);

            // Order matters: PreviousButton and NextButton step through this list, ChangeLang uses
            // the language arrow's position (index 8) to restore focus, and _indexSelectedButton
            // values refer to these positions.
            _buttons.Add(_resolutionLeftArrow);
            _buttons.Add(_windowLeftArrow);
            _buttons.Add(_applyButton);
            _buttons.Add(_gammaButton);
            _buttons.Add(_musicLeftArrow);
            _buttons.Add(_soundLeftArrow);
            _buttons.Add(_bindKeysButton);
            _buttons.Add(_bindPadButton);
            _buttons.Add(_langLeftArrow);
            _buttons.Add(_closeButton);

            var fontGamepadLegend = BitmapFontsManager.Instance.GetFont();

            // Legend icons come from the textures bound to the UI select and back inputs, so they
            // follow the current bindings at construction time.
            _gamepadButtonOk = new Image("legend_ok_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
                0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", fontGamepadLegend, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
            _gamepadTextOk.ColorSet(LegendTextColor, false);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            _gamepadButtonCancel = new Image("legend_cancel_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName),
                0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", fontGamepadLegend, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
            _gamepadTextCancel.ColorSet(LegendTextColor, false);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);

            // Legend visibility is fixed here from whether a gamepad is present when the menu is
            // built. Update positions the legend on every call whether it is visible or not.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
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

            // Every focusable button gets both a hover and a use sound. The right arrows get only
            // the use sound, and the close button is given both again afterwards.
            var hoverSoundEffect = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var useSoundEffect = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            foreach (var button in _buttons)
            {
                button.SoundHover = hoverSoundEffect;
                button.SoundUse = useSoundEffect;
            }
            _resolutionRightArrow.SoundUse = useSoundEffect;
            _windowRightArrow.SoundUse = useSoundEffect;
            _musicRightArrow.SoundUse = useSoundEffect;
            _soundRightArrow.SoundUse = useSoundEffect;
            _langRightArrow.SoundUse = useSoundEffect;
            _closeButton.SoundHover = hoverSoundEffect;
            _closeButton.SoundUse = useSoundEffect;

            // Non-repeated key presses navigate, activate, or step the language, window and
            // resolution rows. Auto-repeated presses only drive the two volume rows, and key
            // releases end the simulated mouse press on those rows. Navigation keys report
            // Consumed whether or not a button is focused.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = (e) =>
                {
                    if (e.AutoRepeat == false)
                    {
                        // Escape runs the close button's action, the same path as clicking "back".
                        if (e.Key == Keys.Escape)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }

                        // Each direction accepts both the bound input action and the fixed arrow
                        // key, so the menu stays usable even if the bindings change.
                        if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            PreviousButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            NextButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                        {
                            // Confirming on the resolution or window row applies the pending
                            // display choice. On the volume and language rows it does nothing,
                            // because those take effect through left and right. Any other focused
                            // button is activated.
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _resolutionLeftArrow)
                                {
                                    ApplyDisplay();
                                }
                                else if (button == _windowLeftArrow)
                                {
                                    ApplyDisplay();
                                }
                                else if (button != _musicLeftArrow && button != _soundLeftArrow && button != _langLeftArrow)
                                {
                                    _buttons[_indexSelectedButton].OnUse();
                                }
                            }
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
                        {
                            // A first left press steps only the resolution, window and language
                            // rows. The volume rows ignore it here and react once the key
                            // auto-repeats.
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _resolutionLeftArrow || button == _windowLeftArrow || button == _langLeftArrow)
                                {
                                    button.OnUse();
                                }
                            }
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                // The focused entry is always a left arrow, so right input is
                                // routed to the right arrow of the same row.
                                if (button == _resolutionLeftArrow)
                                {
                                    _resolutionRightArrow.OnUse();
                                }
                                else if (button == _windowLeftArrow)
                                {
                                    _windowRightArrow.OnUse();
                                }
                                else if (button == _langLeftArrow)
                                {
                                    _langRightArrow.OnUse();
                                }
                            }
                            e.Consumed = true;
                        }
                    }
                    else
                    {
                        // Auto-repeat drives the volume rows by pressing their arrow as if with
                        // the mouse, repeated on each repeat event. The release handler below
                        // sends the matching release.
                        if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _musicLeftArrow || button == _soundLeftArrow)
                                {
                                    button.OnMousePressed();
                                }
                            }
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _musicLeftArrow)
                                {
                                    _musicRightArrow.OnMousePressed();
                                }
                                else if (button == _soundLeftArrow)
                                {
                                    _soundRightArrow.OnMousePressed();
                                }
                            }
                            e.Consumed = true;
                        }
                    }
                },
                KeyReleasedAction = (e) =>
                {
                    // Release handling does not check AutoRepeat, so releasing left or right
                    // always ends any simulated press on the focused volume row.
                    if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var button = _buttons[_indexSelectedButton];
                            if (button == _musicLeftArrow || button == _soundLeftArrow)
                            {
                                button.OnMouseReleased();
                            }
                        }
                        e.Consumed = true;
                    }
                    else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var button = _buttons[_indexSelectedButton];
                            if (button == _musicLeftArrow)
                            {
                                _musicRightArrow.OnMouseReleased();
                            }
                            else if (button == _soundLeftArrow)
                            {
                                _soundRightArrow.OnMouseReleased();
                            }
                        }
                        e.Consumed = true;
                    }
                }
            };

            // Same behavior as the keyboard handler but mapped to gamepad UI buttons. These
            // handlers do not mark the event as consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = (gamepadEvent) =>
                {
                    if (gamepadEvent.AutoRepeat == false)
                    {
                        // The gamepad back button closes the menu the same way Escape does.
                        if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                        else if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            PreviousButton();
                        }
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextButton();
                        }
                        else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _resolutionLeftArrow)
                                {
                                    ApplyDisplay();
                                }
                                else if (button == _windowLeftArrow)
                                {
                                    ApplyDisplay();
                                }
                                else if (button != _musicLeftArrow && button != _soundLeftArrow && button != _langLeftArrow)
                                {
                                    _buttons[_indexSelectedButton].OnUse();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _resolutionLeftArrow || button == _windowLeftArrow || button == _langLeftArrow)
                                {
                                    button.OnUse();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _resolutionLeftArrow)
                                {
                                    _resolutionRightArrow.OnUse();
                                }
                                else if (button == _windowLeftArrow)
                                {
                                    _windowRightArrow.OnUse();
                                }
                                else if (button == _langLeftArrow)
                                {
                                    _langRightArrow.OnUse();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Held gamepad left or right drives the volume arrows with simulated mouse
                        // presses, as in the keyboard auto-repeat branch.
                        if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _musicLeftArrow || button == _soundLeftArrow)
                                {
                                    button.OnMousePressed();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var button = _buttons[_indexSelectedButton];
                                if (button == _musicLeftArrow)
                                {
                                    _musicRightArrow.OnMousePressed();
                                }
                                else if (button == _soundLeftArrow)
                                {
                                    _soundRightArrow.OnMousePressed();
                                }
                            }
                        }
                    }
                },
                ButtonReleasedAction = (gamepadEvent) =>
                {
                    // Ends any simulated press on the focused volume row when the gamepad
                    // direction is released.
                    if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var button = _buttons[_indexSelectedButton];
                            if (button == _musicLeftArrow || button == _soundLeftArrow)
                            {
                                button.OnMouseReleased();
                            }
                        }
                    }
                    else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var button = _buttons[_indexSelectedButton];
                            if (button == _musicLeftArrow)
                            {
                                _musicRightArrow.OnMouseReleased();
                            }
                            else if (button == _soundLeftArrow)
                            {
                                _soundRightArrow.OnMouseReleased();
                            }
                        }
                    }
                }
            };

            // The callback clears the keyboard and gamepad selection: -1 is out of range, so
            // SelectButton exits every button. Hide resets this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });

        }

        /// <summary>
        /// Runs each time the menu is shown. Update(0) sizes and centers the layout before the base
        /// display, and then every row reloads its state from the current display, audio and
        /// locale, so values changed elsewhere appear.
        /// </summary>
        public override void Display()
        {
            Update(0);
            base.Display();

            Inputable = true;

            InitResolution();
            InitWindowMode();

            InitMusic();
            InitSound();

            InitLang();

            // Turns on the CRT effect while the menu is open; Hide switches it off.
            UiComponent.Instance.SetEffectCrt();

            // A pending index from SetButtonIndexToSelectOnOpening is focused once and then
            // cleared. The default of -1 leaves every button unfocused.
            SelectButton(_buttonIndexToSelectOnOpening);
            _buttonIndexToSelectOnOpening = -1;
        }

        /// <summary>
        /// Layout runs on every update, so ParentItem must be set before the first Display. Items
        /// are centered with integer halves: for a parent 1280 wide and a panel 300 wide, the panel
        /// goes to (1280 - 300) / 2 = 490.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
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

            // Centers each value text horizontally in a 72 + 30 = 102-wide span after its left
            // arrow. A 40-pixel text after an arrow at 144 with width 15 gets (102 - 40) / 2 + 159
            // = 190.
            _resolutionText.X = (72 + COMPONENT_EXTRA_WIDTH - _resolutionText.Width) / 2 + _resolutionLeftArrow.X + _resolutionLeftArrow.Width;
            _windowText.X = (72 + COMPONENT_EXTRA_WIDTH - _windowText.Width) / 2 + _windowLeftArrow.X + _windowLeftArrow.Width;

            _soundText.X = (72 + COMPONENT_EXTRA_WIDTH - _soundText.Width) / 2 + _soundLeftArrow.X + _soundLeftArrow.Width;
            _musicText.X = (72 + COMPONENT_EXTRA_WIDTH - _musicText.Width) / 2 + _musicLeftArrow.X + _musicLeftArrow.Width;
            _langText.X = (72 + COMPONENT_EXTRA_WIDTH - _langText.Width) / 2 + _langLeftArrow.X + _langLeftArrow.Width;

            // Gamepad OK
            var y = _menu.Y - _gamepadButtonOk.Height - TEXT_OFFSET_Y;
            // The legend row sits one icon height plus 6 pixels above the panel, and its left icon
            // aligns with the panel's left edge.
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = y;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            // Gamepad CANCEL
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            // The cancel icon is right-aligned with the panel, and its text sits directly to its
            // left at the same y as the OK text.
            _gamepadButtonCancel.Y = y;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            // The base update runs after positioning, so children are updated with the current
            // layout.
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index outside the list, including -1, selects null, which exits every button and
        /// leaves _indexSelectedButton at -1.
        /// </summary>
        public void SelectButton(int num)
        {
            if (num >= 0 && num < _buttons.Count)
            {
                SelectButton(_buttons[num]);
            }
            else
            {
                SelectButton(null);
            }
        }

        /// <summary>
        /// Enters the chosen button and exits all others, and each right arrow mirrors its row's
        /// left arrow. The stored index comes from IndexOf, so a null or unlisted button results in
        /// -1. With an empty list nothing changes.
        /// </summary>
        public void SelectButton(Button selectedButton)
        {
            if (_buttons.Count > 0)
            {
                foreach (var button in _buttons)
                {
                    if (button == selectedButton)
                    {
                        button.OnEnter();
                        if (button == _resolutionLeftArrow)
                        {
                            _resolutionRightArrow.OnEnter();
                        }
                        else if (button == _windowLeftArrow)
                        {
                            _windowRightArrow.OnEnter();
                        }
                        else if (button == _musicLeftArrow)
                        {
                            _musicRightArrow.OnEnter();
                        }
                        else if (button == _soundLeftArrow)
                        {
                            _soundRightArrow.OnEnter();
                        }
                        else if (button == _langLeftArrow)
                        {
                            _langRightArrow.OnEnter();
                        }
                    }
                    else
                    {
                        button.OnExit();
                        if (button == _resolutionLeftArrow)
                        {
                            _resolutionRightArrow.OnExit();
                        }
                        else if (button == _windowLeftArrow)
                        {
                            _windowRightArrow.OnExit();
                        }
                        else if (button == _musicLeftArrow)
                        {
                            _musicRightArrow.OnExit();
                        }
                        else if (button == _soundLeftArrow)
                        {
                            _soundRightArrow.OnExit();
                        }
                        else if (button == _langLeftArrow)
                        {
                            _langRightArrow.OnExit();
                        }
                    }
                }
                _indexSelectedButton = _buttons.IndexOf(selectedButton);
            }
        }

        /// <summary>
        /// Wraps backwards: with 10 buttons, index 0 moves to 9. With nothing selected (-1), it
        /// also goes to the last entry, the close button.
        /// </summary>
        public void PreviousButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton > 0)
                {
                    _indexSelectedButton--;
                }
                else
                {
                    _indexSelectedButton = _buttons.Count - 1;
                }

                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Wraps forwards: with 10 buttons, index 9 moves to 0. From -1, the increment gives 0, the
        /// first entry.
        /// </summary>
        public void NextButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton != _buttons.Count - 1)
                {
                    _indexSelectedButton++;
                }
                else
                {
                    _indexSelectedButton = 0;
                }

                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Finds the shown and applied index for the current back buffer size. The size is
        /// formatted as "WxH", for example "1280x720", to match the listed entries. A size missing
        /// from the list is appended to the cached list, so it stays selectable on later openings.
        /// </summary>
        private void InitResolution()
        {
            if (_resolutions == null)
            {
                _resolutions = DisplayManager.ListScreenResolutions(true);
            }

            var width = DisplayManager.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
            var height = DisplayManager.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;
            var res = $"{width}x{height}";
            _indexResolutions = _resolutions.IndexOf(res);
            if (_indexResolutions == -1)
            {
                _resolutions.Add(res);
                _indexResolutions = _resolutions.IndexOf(res);
            }
            _currentIndexResolutions = _indexResolutions;
            // An offset of 0 only refreshes the shown text at the current index.
            ChangeResolution(0);
        }

        /// <summary>
        /// Steps through the list with wrap-around at both ends. With 5 entries, index 4 + 1 gives
        /// 5, which wraps to 0, and 0 - 1 wraps to 4. The list must not be empty.
        /// </summary>
        private void ChangeResolution(int offset)
        {
            _indexResolutions += offset;
            if (_indexResolutions < 0)
            {
                _indexResolutions = _resolutions.Count - 1;
            }

            if (_indexResolutions >= _resolutions.Count)
            {
                _indexResolutions = 0;
            }

            _resolutionText.Text = _resolutions[_indexResolutions];
        }

        /// <summary>
        /// Fullscreen is checked first, so a window that reports both fullscreen and borderless is
        /// shown as fullscreen.
        /// </summary>
        private void InitWindowMode()
        {
            if (DisplayManager.Instance.GraphicsDeviceManager.IsFullScreen)
            {
                _indexWindowMode = Array.IndexOf(_windowModes, "fullscreen");
            }
            else if (DisplayManager.Instance.GameWindow.IsBorderless)
            {
                _indexWindowMode = Array.IndexOf(_windowModes, "borderless");
            }
            else
            {
                _indexWindowMode = Array.IndexOf(_windowModes, "windowed");
            }

            _currentIndexWindowMode = _indexWindowMode;

            ChangeWindowMode(0);
        }

        private void ChangeWindowMode(int offset)
        {
            _indexWindowMode += offset;
            if (_indexWindowMode < 0)
            {
                _indexWindowMode = _windowModes.Length - 1;
            }

            if (_indexWindowMode >= _windowModes.Length)
            {
                _indexWindowMode = 0;
            }

            // The display text is looked up by mode name, for example
            // "text.options.window.mode.windowed".
            _windowText.Text = TextManager.Instance.GetText($"text.options.window.mode.{_windowModes[_indexWindowMode]}");
        }

        /// <summary>
        /// Does nothing unless the shown resolution or window mode differs from the applied one.
        /// The current back buffer size is the fallback if the entry can't be split and parsed; for
        /// example, "1920x1080" parses to 1920 and 1080.
        /// </summary>
        private void ApplyDisplay()
        {
            if (_indexResolutions != _currentIndexResolutions || _indexWindowMode != _currentIndexWindowMode)
            {
                var w = DisplayManager.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
                var h = DisplayManager.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;
                try
                {
                    var wh = _resolutions[_indexResolutions].Split('x');
                    w = int.Parse(wh[0]);
                    h = int.Parse(wh[1]);
                }
                catch (Exception ex)
                {
                    // A malformed entry is logged, and the change continues with the current back
                    // buffer size.
                    Logger.Error(ex, "Error while parsing resolution {0}", _resolutions[_indexResolutions]);
                }
                // The fullscreen flag and size go through ChangeDisplay before the borderless flag
                // is set on the window. The applied indices are then updated so a second apply is
                // a no-op.
                DisplayManager.Instance.ChangeDisplay(_windowModes[_indexWindowMode] == "fullscreen", w, h);
                DisplayManager.Instance.GameWindow.IsBorderless = _windowModes[_indexWindowMode] == "borderless";
                _currentIndexResolutions = _indexResolutions;
                _currentIndexWindowMode = _indexWindowMode;

                // Update display settings
                SettingsGeneral.GFX_RESOLUTION.Value = $"{w}x{h}";
                // Settings are written from what the graphics device and window report after the
                // change, not from the chosen mode string. The resolution setting uses the parsed
                // or fallback size.
                SettingsGeneral.GFX_WINDOWED.Value = DisplayManager.Instance.GraphicsDeviceManager.IsFullScreen ? "false" : "true";
                SettingsGeneral.GFX_BORDERLESS.Value = DisplayManager.Instance.GameWindow.IsBorderless ? "true" : "false";
            }
        }

        private void InitMusic()
        {
            // "D2" pads to two digits: 5 becomes "05" and 99 stays "99". This is also the way
            // ChangeMusic refreshes the text.
            _musicText.Text = SettingsManager.Instance.MusicVolume.ToString("D2");
        }

        /// <summary>
        /// Steps the volume by one and skips the step when it would go below 0 or the value is
        /// already 100. The result goes through MathUtils.Constraint with bounds 0 and 99 and is
        /// pushed to the music player as a fraction, for example 50 becoming 0.5f. It is also
        /// stored as a string setting.
        /// </summary>
        private void ChangeMusic(int offsetValue)
        {
            var value = SettingsManager.Instance.MusicVolume;
            if ((offsetValue < 0 && value > 0) || (offsetValue > 0 && value < 100))
            {
                value += offsetValue;
                value = MathUtils.Constraint(value, 0, 99);
                SoundMusicComponent.Instance.MaxMusicVolume = value / 100.0f;
                SettingsGeneral.MUSIC_VOLUME.Value = value.ToString();
                InitMusic();
            }
        }

        /// <summary>
        /// Same two-digit format as the music value.
        /// </summary>
        private void InitSound()
        {
            _soundText.Text = SettingsManager.Instance.SoundVolume.ToString("D2");
        }

        /// <summary>
        /// Mirrors ChangeMusic for sound effects: same step, bounds 0 and 99, fraction for
        /// SoundMusicComponent, and string setting.
        /// </summary>
        private void ChangeSound(int offsetValue)
        {
            var value = SettingsManager.Instance.SoundVolume;
            if ((offsetValue < 0 && value > 0) || (offsetValue > 0 && value < 100))
            {
                value += offsetValue;
                value = MathUtils.Constraint(value, 0, 99);
                SoundMusicComponent.Instance.MaxSoundVolume = value / 100.0f;
                SettingsGeneral.SOUND_VOLUME.Value = value.ToString();
                InitSound();
            }
        }

        /// <summary>
        /// Shows the loaded bundle's "locale.name" text with its first letter capitalized.
        /// </summary>
        private void InitLang()
        {
            var lang = TextManager.Instance.GetText("locale.name", null, true);
            _langText.Text = StringUtil.CapitalizeFirstLetter(lang);
        }

        /// <summary>
        /// Finds the position of the current locale in the available list by a linear scan, steps
        /// it with wrap-around, stores the new locale, and reloads the text bundles. For example,
        /// with 3 locales and the current at position 2, a step of +1 wraps to 0. The options are
        /// then reloaded with focus requested on the language arrow, index 8.
        /// </summary>
        private void ChangeLang(int offsetValue)
        {
            // Set before anything else so Hide, triggered by the reload, does not save, and so the
            // close button later clears the other cached components.
            LOCALE_CHANGED = true;
            var i = 0;
            foreach (var availableLocale in SettingsManager.Instance.AvailableLocales)
            {
                if (availableLocale == SettingsManager.Instance.Locale)
                {
                    break;
                }
                i++;
            }
            i += offsetValue;
            if (i < 0)
            {
                i = SettingsManager.Instance.AvailableLocales.Count - 1;
            }
            else if (i == SettingsManager.Instance.AvailableLocales.Count)
            {
                i = 0;
            }
            var value = SettingsManager.Instance.AvailableLocales[i];
            SettingsGeneral.LOCALE.Value = value;
            TextManager.Instance.InitBundles();
            var num = _buttons.IndexOf(_langLeftArrow);
            UiComponent.Instance.ReloadOptions(num);
        }

        /// <summary>
        /// Stored until the next Display, which focuses this index once.
        /// </summary>
        public void SetButtonIndexToSelectOnOpening(int i)
        {
            _buttonIndexToSelectOnOpening = i;
        }

        /// <summary>
        /// Turns input off and saves settings unless a language change is pending. It then switches
        /// off the CRT effect and resets the mouse adapter, which requires MouseListener to still
        /// be the InitialMoveMouseAdapter set in the constructor.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;

            if (!LOCALE_CHANGED)
            {
                SettingsManager.Instance.SaveSettings();
            }
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();

            base.Hide();
        }

        /// <summary>
        /// Textures are drawn from the shared UI atlas.
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// Exit route for the close button. The bind, gamepad and gamma screens pass it back into
        /// ShowOptions so it survives reopening the menu.
        /// </summary>
        public Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }
    }
}
