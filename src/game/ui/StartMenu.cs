/*
 * Builds the title menu: a black full-screen backdrop, a centred background picture, a logo and a
 * vertical column of text buttons (continue, new, options, extras, exit), plus a gamepad "select"
 * legend and right-aligned user and version labels. The constructor creates every child once and
 * sets each button's Callback to a UiComponent action. Display rebuilds the button list depending
 * on whether any save exists, lays everything out through Update and selects the first button.
 * Keyboard, gamepad and mouse listeners all move one shared selection index, which SelectButton
 * keeps in step with each button's enter/exit state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    public class StartMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StartMenu));
        private static readonly int DefaultZ = 1;

        private static readonly int ButtonWidth = 160;

        /// <summary>
        /// Vertical gap between stacked buttons, and the margin kept between the button column and
        /// the right edge of the menu.
        /// </summary>
        private static readonly int ButtonSeparate = 2;

        private Image _blackBackgroundImage;

        private Image _backgroundImage;

        private Image _logoImage;

        private TextButton _newButton;

        private TextButton _continueButton;

        private TextButton _optionsButton;

        private TextButton _extrasButton;

        private TextButton _exitButton;

        private Image _gamepadButtonOk;

        private Label _gamepadTextOk;

        private Label _userLabel;

        private Label _versionLabel;

        /// <summary>
        /// Replaced in the constructor by the font height plus the pink ninepatch's top and bottom
        /// insets; Update also uses it as the vertical step between buttons.
        /// </summary>
        private int _buttonHeight = 18;

        /// <summary>
        /// Every button is built with this same width, so Update can position the whole column from
        /// any one button's Width.
        /// </summary>
        private int _buttonWidth = ButtonWidth;

        /// <summary>
        /// Order here is both the navigation order and the layout order; Display removes or
        /// re-inserts the continue button at index 0, so indexes shift with the save state.
        /// </summary>
        private readonly List<TextButton> _buttons = new(6);

        /// <summary>
        /// -1 means no button is selected; any other value indexes into _buttons, and the Enter or
        /// select handlers only act when it is 0 or more.
        /// </summary>
        private int _indexSelectedButton = -1;


        /// <summary>
        /// The 10000 by 10000 size only lasts until the first Update, which resizes the menu to its
        /// parent; the menu stays hidden until Display.
        /// </summary>
        public StartMenu() : base("start-menu-container", 0, 0, DefaultZ, 10000, 10000)
        {
            Visible = false;

            // The white box texture is tinted black to make a solid backdrop, and Update stretches
            // it over the whole menu.
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background"), 0, 0, DefaultZ, 0.55f);

            AddChildComponent(_backgroundImage);

            _logoImage = new Image("logo", TextureManager.Instance.GetTexture("ui_logo_start_en"), 0, 0, DefaultZ, 0.55f);

            AddChildComponent(_logoImage);

            BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();

            NinepatchData rightButtonNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData leftButtonNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            // Button height fits one line of the font inside the frame's insets; for example
            // UiHeight 10 with insets 4 and 4 gives 18.
            _buttonHeight = buttonBitmapFontData.UiHeight + rightButtonNinepatchData.InsetBottom + rightButtonNinepatchData.InsetTop;

            _buttonWidth = ButtonWidth;
            // Measures each translated label by building a throwaway Label with the button font
            // and taking the widest, so every button fits its longest caption.
            int maxLabelLength = (new[]{"button.continue", "button.new", "button.options", "button.extras", "button.exit"}).Select(text => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(text), 0, 0, 0)).Select(label => label.Width).Max();
           
            // Width has a floor of 80, otherwise widest label plus 12: a widest label of 70 gives
            // 80, one of 95 gives 107.
            _buttonWidth = (maxLabelLength < 80) ? 80 : maxLabelLength + 12;

            _continueButton = new TextButton("continue",
                rightButtonNinepatchData,
                leftButtonNinepatchData,
                leftButtonNinepatchData,
                Color.White,
                Color.White,
                Color.White,
                TextManager.Instance.GetText("button.continue"),
                buttonBitmapFontData,
                Color.White,
                Color.White,
                Pink,
                0,
                0,
                0,
                _buttonWidth,
                _buttonHeight);
            // Buttons are added in this order, which sets the navigation and stacking order:
            // continue, new, options, extras, exit.
            _buttons.Add(_continueButton);
            // Opens the load menu; the delegate passed to it brings this start menu back when that
            // menu closes.
            _continueButton.Callback = delegate
            {
                // Show loads screen
                UiComponent.Instance.ShowLoadMenu(delegate
                {
                    UiComponent.Instance.ShowStartMenu();
                });
            };

            _newButton = new TextButton("new",
                rightButtonNinepatchData,
                leftButtonNinepatchData,
                leftButtonNinepatchData,
                Color.White,
                Color.White,
                Color.White,
                TextManager.Instance.GetText("button.new"),
                buttonBitmapFontData,
                Color.White,
                Color.White,
                Pink,
                0,
                0,
                0,
                _buttonWidth,
                _buttonHeight);
            _buttons.Add(_newButton);
            // Starts a new game from the first story; the path taken depends on whether music
            // playback is enabled.
            _newButton.Callback = delegate
            {
                // The story list is read when the button is used, and stories[0] is taken as the
                // opening story in both branches.
                List<game.story.Story> stories = game.story.StoryManager.Instance.Stories;
                if (SoundMusicComponent.Instance.PlayMusic)
                {
                    // Sets a long fade before hiding (500 in debug, 9000 otherwise) and hides the
                    // buttons and legend first so they are gone while the menu fades and the
                    // jingle plays.
                    UiComponent.FadeTimer = Game.Debug ? 500 : 9000;
                    foreach (TextButton button in _buttons)
                    {
                        button.Hide();
                    }
                    _gamepadButtonOk.Hide();
                    _gamepadTextOk.Hide();
                    UiComponent.Instance.HideCurrentComponent();

                    MusicPlay musicPlay = new MusicPlay();
                    musicPlay.Music = SoundMusicComponent.Instance.GetMusic("New Game Start");
                    musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
                    musicPlay.Loop = false;
                    musicPlay.Volume = 1.0f;
                    musicPlay.Paused = false;
                    // The jingle plays once, unlooped, at full volume on the first music channel.
                    SoundMusicComponent.Instance.Play(musicPlay, 0);
                    // After 100 ms the fade goes back to its default and the save warning screen
                    // opens; closing it starts the first story and freezes the game in cutscene
                    // mode.
                    TimerComponent.Instance.AddTimedCallback(100,
                        delegate
                        {
                            UiComponent.FadeTimer = UiComponent.FadeTimerDefault;
                            UiComponent.Instance.ShowWarningSaveScreen().CloseCallback = delegate
                            {
                                game.story.StoryManager.Instance.StartStory(stories[0]);
                                UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                            };
                        });
                }
                else
                {
                    // Without music the menu is hidden and the first story starts after 250 ms;
                    // this branch opens no warning screen and sets no freeze.
                    UiComponent.Instance.HideCurrentComponent();
                    TimerComponent.Instance.AddTimedCallback(250,
                        delegate
                        {
                            game.story.StoryManager.Instance.StartStory(stories[0]);
                        });
                }
            };

            _optionsButton = new TextButton("options",
                rightButtonNinepatchData,
                leftButtonNinepatchData,
                leftButtonNinepatchData,
                Color.White,
                Color.White,
                Color.White,
                TextManager.Instance.GetText("button.options"),
                buttonBitmapFontData,
                Color.White,
                Color.White,
                Pink,
                0,
                0,
                0,
                _buttonWidth,
                _buttonHeight);
            _buttons.Add(_optionsButton);
            // Opens the options screen; its close delegate returns to this start menu.
            _optionsButton.Callback = delegate
            {
                // Show options screen
                UiComponent.Instance.ShowOptions(delegate
                {
                    UiComponent.Instance.ShowStartMenu();
                });
            };


            _extrasButton = new TextButton("extras",
                rightButtonNinepatchData,
                leftButtonNinepatchData,
                leftButtonNinepatchData,
                Color.White,
                Color.White,
                Color.White,
                TextManager.Instance.GetText("button.extras"),
                buttonBitmapFontData,
                Color.White,
                Color.White,
                Pink,
                0,
                0,
                0,
                _buttonWidth,
                _buttonHeight);
            _buttons.Add(_extrasButton);
            _extrasButton.Callback = delegate {

                UiComponent.Instance.ShowExtrasMenu();
            };

            _exitButton = new TextButton("exit",
                rightButtonNinepatchData,
                leftButtonNinepatchData,
                leftButtonNinepatchData,
                Color.White,
                Color.White,
                Color.White,
                TextManager.Instance.GetText("button.exit"),
                buttonBitmapFontData,
                Color.White,
                Color.White,
                Pink,
                0,
                0,
                0,
                _buttonWidth,
                _buttonHeight);
            _buttons.Add(_exitButton);
            _exitButton.Callback = delegate {
                // Exit game
                UiComponent.Instance.ExitGame();
            };

            // All buttons share one hover sound and one use sound.
            SoundFx switchSound = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx acceptSound = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

            // Buttons become children only here, so the continue button stays a child even after
            // Display drops it from _buttons; that is why Display also sets its Visible.
            foreach (TextButton button in _buttons)
            {
                AddChildComponent(button);
                button.SoundHover = switchSound;
                button.SoundUse = acceptSound;
            }


            BitmapFontData labelFont = BitmapFontsManager.Instance.GetFont();
            // The legend image uses the legend texture of the UI select binding, and the label
            // next to it reads " : " plus the translated select text.
            _gamepadButtonOk = new Image("legend_ok_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
                0,
                0,
                0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text",
                labelFont,
                " : " + TextManager.Instance.GetText("button.select"),
                0,
                0,
                0);
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            // The legend starts visible only when a gamepad is present; Display can turn it on
            // later but never turns it off.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
            }
            else
            {
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;
            }

            _userLabel = new Label("user_tag_text",
                buttonBitmapFontData,
                "",
                0,
                0,
                0);
            // Right alignment matters because Update positions this label and the version label by
            // their Width against the same right edge.
            _userLabel.SetAlignRight();
            _userLabel.ColorSet(Color.White);
            _userLabel.SetShadow(TransparentDark, 1, 0);
            _userLabel.Update(0);
            AddChildComponent(_userLabel);

            // Builds "v:" plus the version and a platform tag: Linux is tested first, then Mac,
            // and anything else is tagged Win.
            _versionLabel = new Label("version_text",
                buttonBitmapFontData,
                $"v:{VersionUtil.Version}-{(PcNativeManager.IsLinux() ? "Linux" : PcNativeManager.IsMacOs() ? "Mac" : "Win")}",
                0,
                0,
                0);
            _versionLabel.SetAlignRight();
            _versionLabel.ColorSet(Color.White);
            _versionLabel.SetShadow(TransparentDark, 1, 0);
            _versionLabel.Update(0);
            AddChildComponent(_versionLabel);


            // Auto-repeat presses are ignored, so holding a key moves the selection one step; each
            // action accepts its bound input or the plain arrow or Enter key.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = delegate(KeyEvent e)
                {
                    if (!e.AutoRepeat)
                    {
                        if (InputComponent.KEY_UP.IsTriggeredFor(e)
                            || e.Key == Keys.Up)
                        {
                            PreviousButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e)
                                 || e.Key == Keys.Down)
                        {
                            NextButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e)
                                 || e.Key == Keys.Enter)
                        {
                            // The press is consumed even when nothing is selected, so it does not
                            // reach other listeners.
                            if (_indexSelectedButton >= 0)
                            {
                                _buttons[_indexSelectedButton].OnUse();
                            }
                            e.Consumed = true;
                        }
                    }
                }
            };

            // Mirrors the keyboard handler for the gamepad but never marks the event consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = delegate(GamepadEvent gamepadEvent) {
                    if (!gamepadEvent.AutoRepeat) {
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent)) {
                            PreviousButton();
                        } 
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextButton();
                        } 
                        else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent)) {
                            if (_indexSelectedButton >= 0) {
                                _buttons[_indexSelectedButton].OnUse();
                            }
                        }
                    }
                }
            };

            // The delegate clears the keyboard or gamepad selection, so every button gets OnExit
            // and only the mouse hover highlights one.
            MouseListener = new InitialMoveMouseAdapter(delegate
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        /// <summary>
        /// Shows the menu, rebuilding the button list from the save state first so that layout and
        /// selection see the right buttons.
        /// </summary>
        public override void Display()
        {
            // Re-displays and re-enables the buttons the new game action hid; this runs before the
            // continue button is added or removed, so it covers only the buttons in _buttons at
            // that moment.
            foreach (TextButton button in _buttons)
            {
                button.Display();
                button.Inputable = true;
            }

            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
            }

            // With no saves the continue button leaves the list; otherwise it goes back to the
            // front only if missing, so repeated Displays never add it twice.
            if (PersistenceManager.Instance.ListPojoByDate().Count == 0)
            {
                _buttons.Remove(_continueButton);
                _continueButton.Visible = false;
            }
            else if (!_buttons.Contains(_continueButton))
            {
                _buttons.Insert(0, _continueButton);
                _continueButton.Visible = true;
            }

            // Layout runs before base.Display, so the column is already placed for the current
            // button list when the menu appears.
            Update(0);
            base.Display();
            Inputable = true;

            // Selects the first button, which is continue when saves exist and new otherwise;
            // Silent is held on only around the call so no hover sound plays when the menu opens.
            _indexSelectedButton = 0;
            _buttons[_indexSelectedButton].Silent = true;
            SelectButton(_indexSelectedButton);
            _buttons[_indexSelectedButton].Silent = false;
            // The CRT effect stays on while this menu is shown; Hide switches it off.
            UiComponent.Instance.SetEffectCrt();
        }
        
        /// <summary>
        /// Recomputes the whole layout from the parent's size on every call, so the menu follows
        /// screen resizes.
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

            // Centres the background: a width of 640 and a background 480 wide give X 80.
            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            // The logo keeps a fixed offset of 120 and 126 from the background's corner, and the
            // buttons and legend are placed from the logo.
            _logoImage.X = _backgroundImage.X + 120;
            _logoImage.Y = _backgroundImage.Y + 126;

            // If the background's right edge reaches within 16 of the menu's right edge, the
            // labels anchor to the menu edge; otherwise to the background edge. With width 640 and
            // the background from 80 to 560, 560 is under 624, so labels end at 560 - 16 = 544.
            int topRight = _backgroundImage.X + _backgroundImage.Width >= Width - 16 ? Width : (_backgroundImage.X + _backgroundImage.Width);

            _versionLabel.X = topRight - 16 - _versionLabel.Width;
            // Keeps the version label at least 16 from the top even when the background starts
            // above that.
            int topY = _backgroundImage.Y < 16 ? 16 : _backgroundImage.Y;

            _versionLabel.Y = topY;
            
            _userLabel.X = topRight - 16 - _userLabel.Width;
            // The user label sits one version-text height from the version label, on the same
            // right edge.
            _userLabel.Y = _versionLabel.Y + _versionLabel.GetRealTextHeight();

            // The last button in the list is used for width and later for the legend's position.
            TextButton botButton = _buttons[_buttons.Count - 1];

            // Centres the column on the logo, then shifts it 20 to the right.
            int buttonX = _logoImage.X + (_logoImage.Width / 2) - (botButton.Width/2) + 20;
            // Clamps the column inside the right edge: with width 320, buttonX 250 and buttons 100
            // wide, 350 is over 318, so buttonX becomes 218.
            if (buttonX + botButton.Width >= Width - ButtonSeparate)
            {
                buttonX = Width - ButtonSeparate - botButton.Width;
            }

            // The first button sits at the logo's Y and each next one is lower by button height
            // plus ButtonSeparate; with height 18 the Ys are L, L-20, L-40 and so on.
            int buttonY = _logoImage.Y;
            foreach (TextButton button in _buttons)
            {
                button.X = buttonX;
                button.Y = buttonY;
                buttonY = buttonY - (_buttonHeight + ButtonSeparate);
            }

            // The legend is placed 3 beyond the last button in the stack, minus its own height.
            int topButtonY = botButton.Y - 3;

            _gamepadButtonOk.X = buttonX;
            _gamepadButtonOk.Y = topButtonY - _gamepadButtonOk.Height;

            _gamepadTextOk.X = buttonX + _gamepadButtonOk.Width;
            // Centres the legend text vertically on the legend image.
            _gamepadTextOk.Y = _gamepadButtonOk.Y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index outside the list, including -1, selects nothing, which sends OnExit to every
        /// button.
        /// </summary>
        public void SelectButton(int num)
        {
            if (num >= 0 && num < _buttons.Count)
            {
                this.SelectButton(_buttons[num]);
            }
            else
            {
                this.SelectButton((Button)null);
            }
        }

        /// <summary>
        /// Sends OnEnter to the matching button and OnExit to all others, then recomputes the
        /// index, which is -1 for null or a button that is not in the list. An empty list leaves
        /// the index unchanged.
        /// </summary>
        public void SelectButton(Button selectedButton)
        {
            if (_buttons.Count > 0)
            {
                foreach (Button button in this._buttons)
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
                _indexSelectedButton = _buttons.IndexOf((TextButton)selectedButton);
            }
        }

        /// <summary>
        /// Moves up with wrap-around: from index 0, or from -1 with nothing selected, it goes to
        /// the last button, so with 5 buttons 0 becomes 4.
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
                this.SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Moves down with wrap-around: the last button goes to 0, and -1 with nothing selected
        /// becomes 0.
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
                this.SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Disables input and the CRT effect and resets the mouse adapter's state before hiding.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
