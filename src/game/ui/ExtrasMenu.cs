/*
 * Builds the full-screen extras panel: a black fill, a centered background, and a blue container.
 * The container holds a column of text buttons that open the achievements, videoclub, cutscene,
 * gallery, soundtrack, credits and social screens, plus a title box and a back button, with
 * gamepad hints shown above it. The constructor creates every piece once and records the
 * selectable buttons in _buttons, whose order drives both the layout and keyboard or gamepad
 * navigation. Update lays everything out again against the parent's size. Display lays out,
 * highlights the first button and enables input and the CRT effect, and Hide reverses that. The
 * current highlight lives in _indexSelectedButton, which the key, gamepad and mouse handlers all
 * share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.input;
using game.ninepatch;
using game.sound;
using game.texture;
using game.font;
using game.logger;
using game.manager;
using game.text;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    public class ExtrasMenu : UiItem
    {
        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;

        private readonly TextButton _achievementsButton;
        private readonly TextButton _videoclubButton;
        private readonly TextButton _cutscenesButton;
        private readonly TextButton _artButton;
        private readonly TextButton _ostButton;
        private readonly TextButton _creditsButton;
        private readonly TextButton _socialButton;
        private readonly Ninepatch _title;
        private readonly TextButton _closeButton;

        /// <summary>
        /// Selectable buttons in navigation order; _indexSelectedButton indexes into this list. The
        /// back button is appended after the layout loop, so it can be navigated to but is not
        /// positioned by that loop.
        /// </summary>
        private readonly List<TextButton> _buttons = new List<TextButton>(8);

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        /// <summary>
        /// -1 means nothing is highlighted; mouse movement sets it, and so does SelectButton when
        /// it gets a button that is not in the list.
        /// </summary>
        private int _indexSelectedButton = -1;

        /// <summary>
        /// Starting value only; the constructor replaces it with the font's UI height plus the pink
        /// ninepatch's top and bottom insets.
        /// </summary>
        private int _buttonHeight = 18;
        /// <summary>
        /// Also replaced in the constructor, by a width derived from the widest measured label.
        /// </summary>
        private int _buttonWidth = ButtonWidth;

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ExtrasMenu));

        /// <summary>
        /// The z-index
        /// </summary>
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// Initial value for _buttonWidth before the constructor measures the labels.
        /// </summary>
        private static readonly int ButtonWidth = 180;
        /// <summary>
        /// Pixel gap between stacked buttons, also used before the title box and between the legend
        /// and the container.
        /// </summary>
        private static readonly int ButtonSeparate = 4;

        /// <summary>
        /// Construct the panel
        /// </summary>
        public ExtrasMenu() : base("menu-container", 0, 0, DefaultZ, 1000, 1000)
        {
            // Starts hidden until Display is called.
            Visible = false;

            NinepatchData ninepatchDataWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData ninepatchDataPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData ninepatchDataBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
            BitmapFontData boldBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();

            // Pink and blue ninepatches are both passed to every button, so only the pink insets
            // are used to size the height around one line of text.
            _buttonHeight = buttonBitmapFontData.UiHeight + ninepatchDataPink.InsetBottom + ninepatchDataPink.InsetTop;
            _buttonWidth = ButtonWidth;
            // Throwaway Labels measure four localized captions to find the widest; the other
            // buttons' captions are not part of this measurement.
            int maxWidth = new[] { "button.credits", "button.cutscenes", "button.videoclub", "button.exit" }
                .Select(txt => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(txt), 0, 0))
                .Select(label => label.Width)
                .Max();
            // Adds 40 pixels of margin to the widest label, with a floor of 80: a widest label of
            // 100 gives 140, and one of 60 gives 80.
            _buttonWidth = maxWidth < 80 ? 80 : maxWidth + 40;

            _blackBackgroundImage = new Image("black-background",
                TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            // The white box texture is tinted black; Update stretches it over the whole panel.
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);
            _backgroundImage = new Image("background",
                TextureManager.Instance.GetTexture("ui_start_background_extras"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            _achievementsButton = new TextButton("ach",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("achievements.title"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            // The button is always built, but it is listed, and so laid out and navigable, only in
            // debug mode or when the achievement manager allows its screen.
            if (Game.Debug || AchievementManager.Instance.DisplayScreen())
            {
                _buttons.Add(_achievementsButton);
            }
            // The achievement screen receives a callback that reopens this menu when it closes.
            _achievementsButton.Callback = () => { UiComponent.Instance.ShowAchievementScreen(() => { UiComponent.Instance.ShowExtrasMenu(); }); };

            _videoclubButton = new TextButton("video",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.videoclub"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_videoclubButton);
            _videoclubButton.Callback = () =>
            {
                // A new list of tape ids is built each time the button is used.
                UiComponent.Instance.ShowVideosScreen("button.videoclub", "ui_ico_videoclub", "ui_start_background_videoclub", new List<string>{
                    "Tape_01","Tape_02","Tape_03","Tape_04","Tape_05","Tape_06","Tape_07","Tape_08","Tape_09","Tape_10","Tape_losttape1","Tape_losttape2","Tape_losttape3","mirror_crests"
                });
            };

            _cutscenesButton = new TextButton("cut",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.cutscenes"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_cutscenesButton);
            _cutscenesButton.Callback = () =>
            {
                UiComponent.Instance.ShowVideosScreen("button.cutscenes", "ui_ico_cutscenes", "ui_start_background_cutscenes", new List<string>{
                        "cutscene_01",
                        "cutscene_02",
                        "cutscene_03_atia",
                        "cutscene_04_cave",
                        "cutscene_05_awakes",
                        "cutscene_06_buildings",
                        "cutscene_07_back",
                        "cutscene_08_dream",
                        "cutscene_09_poison",
                        "cutscene_10_reborn",
                        "cutscene_11_goodbye",
                        "cutscene_12_boss",
                        "cutscene_13_chapman"
                });
            };

            _artButton = new TextButton("art",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.gallery"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_artButton);
            // Gathered once at construction: only textures already loaded whose names begin with
            // "art_" appear in the gallery, and later textures are not picked up.
            List<string> imageNames = TextureManager.Instance.GetTextures().
                Select(texture => texture.Name).
                Where(name => name.StartsWith("art_")).ToList();
            if (imageNames.Count > 0)
            {
                // Sorts with the default string comparer, so the gallery order is alphabetical by
                // texture name.
                imageNames.Sort();
            }
            _artButton.Callback = () =>
            {
                // The lambda captures the list built above, so every visit shows the same images.
                UiComponent.Instance.ShowImagesScreen("button.gallery", "ui_ico_gallery", "ui_start_background_02", imageNames);
            };

            _ostButton = new TextButton("ost",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.ost"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_ostButton);
            _ostButton.Callback = () => { UiComponent.Instance.ShowOstScreen(); };

            _creditsButton = new TextButton("credits",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.credits"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_creditsButton);
            _creditsButton.Callback = () => { UiComponent.Instance.ShowCreditsScreen(); };

            _socialButton = new TextButton("social",
                ninepatchDataPink, ninepatchDataBlue,
                TextManager.Instance.GetText("button.social"),
                buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_socialButton);
            _socialButton.Callback = () => { UiComponent.Instance.ShowLinkscreen(() => { UiComponent.Instance.ShowExtrasMenu(); }); };

            // The container width leaves 40 pixels on each side of the buttons; the height of 100
            // is provisional because Update recomputes it from the button count.
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            int menuWidth = _buttonWidth + 80;
            int menuHeight = 100;

            // Main menu and title
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, menuWidth, menuHeight);
            AddChildComponent(_menu);

            // Centers the column: with menuWidth = _buttonWidth + 80 this is always 40.
            int x = (menuWidth - _buttonWidth) / 2;
            int y = ButtonSeparate;
            // The first row starts at two gaps plus one button height. This leaves a band at the
            // low-Y edge of the container, where the back button stays at its constructor position
            // of 0,0.
            y += ButtonSeparate + _buttonHeight;
            // Walks the list backwards, so the last-added button gets the smallest Y and the first
            // gets the largest, next to the title.
            for (int i = _buttons.Count - 1; i >= 0; i--)
            {
                TextButton button = _buttons[i];
                button.X = x;
                button.Y = y;
                _menu.AddChildComponent(button);
                y += _buttonHeight + ButtonSeparate;
            }

            // The title text is upper-cased with invariant culture rules so the result does not
            // depend on the user's locale.
            Label titleText = new Label("title-text", boldBitmapFontData, TextManager.Instance.GetText("button.extras").ToUpperInvariant(), 0, 0);
            titleText.ColorSet(Blue);
            Image titleImg = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0);
            int titlePadding = 2;
            // Sums icon, text, a fixed 12 and three paddings: a 16-pixel icon and 50-pixel text
            // give 16 + 50 + 12 + 6 = 84.
            int titleWidth = titleImg.Width + titleText.Width + 12 + titlePadding * 3;
            int titleHeight = titleImg.Height + ninepatchDataWhite.InsetTop + ninepatchDataWhite.InsetBottom;
            _title = new Ninepatch("title-container", ninepatchDataWhite, 0, 0, 0, titleWidth, titleHeight);
            _title.X = 0;
            // Sits one gap past the last button row, at the container's left edge.
            _title.Y = y + ButtonSeparate;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImg);
            int titleStart = titleImg.Width + titlePadding * 2;
            // Centers the text in the space right of the icon: with the numbers above, titleStart
            // is 20 and X = 20 + (84 - 20 - 50) / 2 = 27.
            titleText.X = titleStart + (_title.Width - titleStart - titleText.Width) / 2;
            // CJK fonts get a larger upward nudge than other fonts.
            titleText.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
            titleImg.X = titlePadding;
            titleImg.Y = 0;

            string backLabel = $"<   {TextManager.Instance.GetText("button.back")}";
            // Used only to measure the back caption; the button is made 8 pixels wider than that
            // text.
            Label tmpLabelClose = new Label("dummy", buttonBitmapFontData, backLabel, 0, 0);
            _closeButton = new TextButton("back",
                ninepatchDataPink, ninepatchDataBlue,
                backLabel,
                buttonBitmapFontData, Color.White, Blue, 0, 0, 0, tmpLabelClose.Width + titlePadding * 4, buttonBitmapFontData.UiHeight + ninepatchDataPink.InsetBottom + ninepatchDataPink.InsetTop);
            _closeButton.Callback = () => { UiComponent.Instance.ShowStartMenu(); };
            // Added to _buttons so navigation can reach it. It is placed straight into the
            // container rather than through the layout loop.
            _buttons.Add(_closeButton);
            _menu.AddChildComponent(_closeButton);

            // Legend with gamepad button
            BitmapFontData legendBitmapFontData = BitmapFontsManager.Instance.GetFont();

            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendBitmapFontData, " : " + TextManager.Instance.GetText("button.select"), 0, 0);
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendBitmapFontData, $"{TextManager.Instance.GetText("button.back")} : ", 0, 0);
            _gamepadTextCancel.ColorSet(LegendTextColor);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);
            // Hint visibility is decided once, from whether a gamepad is present at construction
            // time.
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

            // Sound
            SoundFx switchSound = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx acceptSound = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            // Gives every listed button, the back button included, the same hover and use sounds.
            foreach (TextButton button in _buttons)
            {
                button.SoundHover = switchSound;
                button.SoundUse = acceptSound;
            }
            _closeButton.SoundHover = switchSound;
            _closeButton.SoundUse = acceptSound;

            // Listeners
            KeyListener = new KeyAdapter()
            {
                KeyPressedAction = (KeyEvent e) =>
                {
                    // Auto-repeated key events are ignored, so holding a key moves the highlight
                    // only once.
                    if (!e.AutoRepeat)
                    {
                        // Escape activates the back button directly, whatever is highlighted.
                        if (e.Key == Keys.Escape)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }
                        // Accepts both the configurable action binding and the arrow keys; the
                        // early return stops the same event from also triggering a later check.
                        if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            PreviousButton();
                            e.Consumed = true;
                            return;
                        }
                        if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            NextButton();
                            e.Consumed = true;
                            return;
                        }
                        // When nothing is highlighted, the press is consumed but nothing is
                        // activated.
                        if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                _buttons[_indexSelectedButton].OnUse();
                            }
                            e.Consumed = true;
                        }
                    }
                }
            };
            GamepadListener = new GamepadAdapter()
            {
                ButtonPressedAction = (GamepadEvent gamepadEvent) =>
                {
                    // Only the first matching branch runs for each non-repeated button press.
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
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
                                _buttons[_indexSelectedButton].OnUse();
                            }
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            };
            // On mouse movement the handler clears the highlight from all buttons and sets the
            // index to -1. Hide resets this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        /// <summary>
        /// Display this panel
        /// </summary>
        public override void Display()
        {
            // Lays out first so that children have positions before the base class shows them.
            Update(0);
            base.Display();

            _indexSelectedButton = 0;
            // The first button's Silent flag is raised only around this opening highlight and
            // lowered right after.
            _buttons[_indexSelectedButton].Silent = true;
            SelectButton(_indexSelectedButton);
            _buttons[_indexSelectedButton].Silent = false;

            // Input is accepted only while the panel is displayed; Hide turns it off again.
            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Update this panel
        /// </summary>
        /// <param name="elapsedMilliseconds"></param>
        public override void Update(int elapsedMilliseconds)
        {
            // Position du menu
            Width = ParentItem.Width;
            // The panel always matches its parent's size and sits at the parent's origin.
            Height = ParentItem.Height;

            X = 0;
            Y = 0;
            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;
            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            // Allows two extra rows beyond the listed buttons, for the start band and the title.
            // With 8 listed buttons and a height of 18, this gives 10 × 22 − 2 = 218.
            _menu.Height = (_buttons.Count + 2) * (_buttonHeight + ButtonSeparate) - 2;
            _menu.X = (Width - _menu.Width) / 2;
            // Centered vertically, then shifted by the container's top inset.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

            // Legend
            int legendY = _menu.Y - _gamepadButtonOk.Height - ButtonSeparate;
            // The hints sit one gap above the container: OK at its left edge with its text to the
            // right, and back at its right edge with its text to the left.
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = legendY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            // Vertically centers the label against the button image.
            _gamepadTextOk.Y = legendY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = legendY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Select a button
        /// </summary>
        public void SelectButton(int num)
        {
            // Any out-of-range index, including -1, becomes a null selection, which removes the
            // highlight from every button.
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
        /// Select a button
        /// </summary>
        /// <param name="selectedButton">Selected button</param>
        public void SelectButton(Button selectedButton)
        {
            // Calls OnEnter on the matching button and OnExit on all others, then resolves the
            // index by reference.
            if (_buttons.Count > 0)
            {
                foreach (Button button in _buttons)
                {
                    if (button == selectedButton)
                    {
                        button.OnEnter();
                    }
                    else
                    {
                        button.OnExit();
                    }
                }
                // A null argument, a button that is not in the list, or one that is not a
                // TextButton all give -1.
                _indexSelectedButton = _buttons.IndexOf(selectedButton as TextButton);
            }
        }

        /// <summary>
        /// Select the previous button
        /// </summary>
        public void PreviousButton()
        {
            if (_buttons.Count > 0)
            {
                // Wraps around: from 0 or from -1 (no highlight) it jumps to the last button.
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
        /// Select the next button
        /// </summary>
        public void NextButton()
        {
            if (_buttons.Count > 0)
            {
                // From the last index it wraps to 0; from -1 it steps to 0.
                if (_indexSelectedButton != _buttons.Count - 1)
                {
                    _indexSelectedButton++;
                } else
                {
                    _indexSelectedButton = 0;
                }
                SelectButton(_indexSelectedButton);
            }
        }

        public override void Hide()
        {
            // Turns off input and the CRT effect, and resets the mouse adapter so the next mouse
            // movement clears the highlight again. The cast holds because the constructor always
            // installs an InitialMoveMouseAdapter.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        /// <summary>
        /// The panel's images and ninepatches are drawn from the shared UI atlas.
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
