/*
 * Builds and runs the full-screen menu shown when the player dies. It has a black backdrop, a
 * centred death image that fades up from black, a title strip with an icon on each side, four
 * stacked buttons and an optional gamepad legend. The constructor creates every child once and
 * wires each button's callback and sounds. It also installs keyboard, gamepad and mouse listeners,
 * which share one selection index with SelectButton, PreviousButton and NextButton. Display hides
 * the menu items and starts a background task that fades the image, reveals the title and buttons,
 * then enables input and focuses the first button. Update recomputes every position from the
 * parent's size, and Hide undoes the colour effects and input state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.component;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using game.timer;

namespace game.ui
{
    public class DeathMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(DeathMenu));

        private static readonly int DefaultZ = 1;

        private static readonly int ButtonWidth = 180;
        /// <summary>
        /// Vertical gap used by Update: twice this value separates the title from the first button,
        /// once separates neighbouring buttons, and once more comes before the legend row.
        /// </summary>
        private static readonly int ButtonSeparate = 4;

        private readonly TextButton _resumeButton;
        private readonly TextButton _loadButton;
        private readonly TextButton _startMenuButton;
        private readonly TextButton _exitButton;
        /// <summary>
        /// Holds the four buttons in navigation order. Indices into this list are what
        /// _indexSelectedButton refers to, and Update stacks the buttons in the same order.
        /// </summary>
        private readonly List<Button> _buttons = new List<Button>(4);
        private readonly Image _blackBackgroundImage;
        private readonly Image _youDiedImage;
        private readonly Ninepatch _title;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;
        /// <summary>
        /// Index into _buttons of the focused button, or -1 when none is focused. It becomes 0 once
        /// the Display fade finishes, and -1 again through the mouse listener or any out-of-range
        /// SelectButton call.
        /// </summary>
        private int _indexSelectedButton = -1;

        /// <summary>
        /// Replaced in the constructor by the font's UI height plus the button ninepatch's top and
        /// bottom insets; Update uses it to space the stacked buttons.
        /// </summary>
        private int _buttonHeight = 18;
        private int _buttonWidth = ButtonWidth;

        /// <summary>
        /// Starts hidden. The 1000 by 1000 size passed to the base is replaced by the parent's size
        /// on every Update.
        /// </summary>
        public DeathMenu() : base("death-container", 0, 0, DefaultZ, 1000, 1000, 1)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            NinepatchData titleData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData buttonData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData buttonFocusData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
            BitmapFontData titleBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();

            // For example, a font UI height of 10 with insets of 4 at the top and 4 at the bottom
            // gives a button height of 18.
            _buttonHeight = buttonBitmapFontData.UiHeight + buttonData.InsetBottom + buttonData.InsetTop;
            _buttonWidth = ButtonWidth;
            // Measures the widest of four localized captions by building throwaway labels and
            // taking the largest Width.
            int buttonLabelSize = new List<string>(new[] { "button.credits", "button.cutscenes", "button.videoclub", "button.exit" })
                .Select(txt => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(txt), 0, 0, 0)).Select(label => label.Width).Max();
            // A widest label of 70 yields 80 because of the minimum, while 120 yields 160 after
            // adding the 40-pixel margin.
            _buttonWidth = buttonLabelSize < 80 ? 80 : buttonLabelSize + 40;

            // All four buttons share the same ninepatches, font, colours, fixed width and height,
            // differing only in name, caption and callback. The order of the Add calls fixes both
            // the navigation order and the layout order.
            _resumeButton = new TextButton("resume", buttonData, buttonFocusData, TextManager.Instance.GetText("button.resume"), buttonBitmapFontData, Color.White, Pink, 0, 0, 0, ButtonWidth, _buttonHeight);
            _buttons.Add(_resumeButton);
            // Resume fades the screen, blocks further input on this menu and schedules a timed
            // callback. That callback quits the running game and then restores the last persisted
            // state. The game is frozen and this menu hidden right away, while the quit and
            // restore wait for the timer.
            _resumeButton.Callback = () =>
            {
                ScreenFaderComponent.Instance.StartFadeIn(1);
                Inputable = false;
                TimerComponent.Instance.AddTimedCallback(UiComponent.FadeTimer, 1, true, true, () =>
                {
                    UiComponent.Instance.QuitGame(postQuitAction: () =>
                    {
                        PersistenceManager.Instance.RestoreLastState();
                    });
                });
                UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);
                UiComponent.Instance.HideCurrentComponent();
            };

            _loadButton = new TextButton("load", buttonData, buttonFocusData, TextManager.Instance.GetText("button.load"), buttonBitmapFontData, Color.White, Pink, 0, 0, 0, ButtonWidth, _buttonHeight);
            _buttons.Add(_loadButton);
            _loadButton.Callback = () =>
            {
                // Closing the load menu calls ShowDeathMenu, so backing out of loading returns the
                // player to this menu.
                UiComponent.Instance.ShowLoadMenu(closeCallback: () =>
                {
                    UiComponent.Instance.ShowDeathMenu();
                });
            };

            _startMenuButton = new TextButton("start", buttonData, buttonFocusData, TextManager.Instance.GetText("button.startMenu"), buttonBitmapFontData, Color.White, Pink, 0, 0, 0, ButtonWidth, _buttonHeight);
            _buttons.Add(_startMenuButton);
            _startMenuButton.Callback = () =>
            {
                UiComponent.Instance.ShowStartMenu();
            };

            _exitButton = new TextButton("exit", buttonData, buttonFocusData, TextManager.Instance.GetText("button.exit"), buttonBitmapFontData, Color.White, Pink, 0, 0, 0, ButtonWidth, _buttonHeight);
            _buttons.Add(_exitButton);
            _exitButton.Callback = () =>
            {
                UiComponent.Instance.ExitGame();
            };

            // The texture name is read from the text table, so each language can supply its own
            // death image.
            _youDiedImage = new Image("youdiedimage", TextureManager.Instance.GetTexture(TextManager.Instance.GetText("died.image")), 0, 0, 0);
            AddChildComponent(_youDiedImage);

            foreach (Button button in _buttons)
            {
                AddChildComponent(button);
            }

            // ToUpperInvariant keeps the uppercasing independent of the current culture.
            Label titleText = new Label("title-text", titleBitmapFontData, TextManager.Instance.GetText("text.died").ToUpperInvariant(), 0, 0, 0);
            titleText.ColorSet(Blue);
            Image titleImageLeft = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_dead"), 0, 0, 0);
            Image titleImageRight = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_dead"), 0, 0, 0);

            int imageTitleSeparate = 2;
            _title = new Ninepatch("title-container", titleData, 0, 0, 0, 100, 100, false);
            AddChildComponent(_title);
            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImageLeft);
            _title.AddChildComponent(titleImageRight);
            // Lays the title out left to right with a 2-pixel gap at each edge and between items.
            // With icons 12 wide and text 50 wide, the left icon sits at X 2, the text at 16 and
            // the right icon at 68, and the strip is 82 wide.
            int titleWidth = imageTitleSeparate;
            int titleHeight = 0;
            titleImageLeft.X = imageTitleSeparate;
            titleImageLeft.Y = titleHeight;
            titleWidth += titleImageLeft.Width + imageTitleSeparate;
            titleText.X = titleWidth;
            titleText.Y = titleHeight;
            titleWidth += titleText.Width + imageTitleSeparate;
            titleImageRight.X = titleWidth;
            titleImageRight.Y = titleHeight;
            titleWidth += titleImageRight.Width + imageTitleSeparate;
            _title.Width = titleWidth;
            // The strip's height comes from the left icon plus the ninepatch's vertical insets,
            // not from the text height.
            _title.Height = titleImageLeft.Height + titleData.InsetTop + titleData.InsetBottom;

            BitmapFontData legendBitmapFontData = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendBitmapFontData, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
            _gamepadTextOk.ColorSet(LegendTextColor, false);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendBitmapFontData, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
            _gamepadTextCancel.ColorSet(LegendTextColor, false);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);
            // Legend visibility is decided by whether a gamepad is present when the menu is built;
            // Display hides these four items again at the start of each showing.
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

            // Both sounds are looked up once and shared by all four buttons.
            SoundFx soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            foreach (TextButton button in _buttons)
            {
                button.SoundHover = soundHover;
                button.SoundUse = soundUse;
            }

            // Auto-repeated presses are ignored, so holding a direction moves the focus only once.
            // Each direction accepts either its configured binding or the arrow key, and confirm
            // accepts the interact binding or Enter. Every handled key is marked consumed.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = (e) =>
                {
                    if (!e.AutoRepeat)
                    {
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
                            // Confirm does nothing while no button is focused, for example after
                            // the mouse listener has cleared the selection.
                            if (_indexSelectedButton >= 0)
                            {
                                _buttons[_indexSelectedButton].OnUse();
                            }
                            e.Consumed = true;
                        }
                    }
                }
            };
            // Mirrors the keyboard handling for gamepad buttons, including ignoring auto-repeat,
            // but never marks an event as consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = (gamepadEvent) =>
                {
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
                    }
                }
            };
            // The action given to the mouse adapter drops the keyboard focus: index -1 makes
            // SelectButton call OnExit on every button. Hide resets this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        /// <summary>
        /// Starts each showing from a blank state: the death image is black and hidden, and the
        /// title, buttons and legend are hidden.
        /// </summary>
        public override void Display()
        {
            _youDiedImage.ColorSet(Color.Black);
            _youDiedImage.UpdateColor(0);

            _youDiedImage.Visible = false;
            _title.Visible = false;
            foreach (Button button in _buttons)
            {
                button.Visible = false;
            }
            _gamepadButtonOk.Visible = false;
            _gamepadTextOk.Visible = false;
            _gamepadButtonCancel.Visible = false;
            _gamepadTextCancel.Visible = false;

            // The reveal runs on a separate task, so Display returns immediately while the fade
            // plays out.
            new Task(() =>
            {
                // Starts a black-and-white shift with a duration of 2000 and no completion
                // callback; Hide resets it.
                BlendComponent.Instance.ShiftToBlackAndWhite(2000, inverted: false, callback: null);
                // Runs 255 steps with a 10 ms sleep each, about 2.55 seconds in total. The value i
                // goes from 1 to 255, brightening the image from near black to white, and the
                // image is visible from step 11 on.
                for (byte i = 0; i < 255;)
                {
                    Thread.Sleep(10);
                    i++;
                    _youDiedImage.Visible = i > 10;
                    _youDiedImage.ColorSet(new Color(i, i, i));
                    _youDiedImage.UpdateColor(0);
                }

                _title.Visible = true;
                foreach (Button button in _buttons)
                {
                    button.Visible = true;
                }

                // Input is accepted only once the fade has finished; until then, the Inputable =
                // false set later in Display stays in force.
                Inputable = true;
                _indexSelectedButton = 0;
                // The first button is focused with Silent set only around the SelectButton call
                // and cleared right afterwards.
                _buttons[_indexSelectedButton].Silent = true;
                SelectButton(_indexSelectedButton);
                _buttons[_indexSelectedButton].Silent = false;
            }).Start();
            // Lays everything out before the base display, so the first shown frame already has
            // correct positions.
            Update(0);

            base.Display();

            // Set after base.Display so input stays off while the fade task runs; the task
            // switches it back on.
            Inputable = false;

            // If the named track exists, all playing audio is stopped and the track plays once at
            // full volume on the first music channel. If it is missing, current audio keeps
            // playing.
            Music music = SoundMusicComponent.Instance.GetMusic("Fired");
            if (music != null)
            {
                SoundMusicComponent.Instance.StopAll(false);
                MusicPlay musicPlay = new MusicPlay
                {
                    Music = music,
                    Channel = SoundMusicComponent.CHANNEL_MUSIC_1,
                    Loop = false,
                    Volume = 1f,
                    Paused = false
                };
                SoundMusicComponent.Instance.Play(musicPlay);
            }
        }

        /// <summary>
        /// Fills the parent and re-centres everything on each call, so a resized parent is followed
        /// without extra calls. The title and buttons stack from the middle with Y decreasing per
        /// item. For Height 360, a title height of 20 and a button height of 18, the title gets Y
        /// 152, the buttons 126, 104, 82 and 60, and the legend row 34.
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

            _youDiedImage.X = (Width - _youDiedImage.Width) / 2;
            _youDiedImage.Y = (Height - _youDiedImage.Height) / 2;

            // The first button's width and X serve as the column for all buttons and as the left
            // and right edges of the legend row.
            Button btn = _buttons[0];
            int x = (Width - btn.Width) / 2;
            int y = Height / 2 - (_title.Height + ButtonSeparate * 2);

            _title.X = (Width - _title.Width) / 2;
            _title.Y = y;
            y -= _buttonHeight + ButtonSeparate * 2;

            foreach (Button button in _buttons)
            {
                button.X = x;
                button.Y = y;
                y -= _buttonHeight + ButtonSeparate;
            }
            y -= ButtonSeparate;

            // The confirm legend aligns its icon with the buttons' left edge and centres its text
            // vertically on the icon. The back legend mirrors this against the right edge, with
            // its text placed to the left of its icon.
            _gamepadButtonOk.X = btn.X;
            _gamepadButtonOk.Y = y;
            _gamepadTextOk.X = _gamepadButtonOk.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = _gamepadButtonOk.Y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = btn.X + btn.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = _gamepadButtonOk.Y;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index outside 0 to Count-1, including -1, clears the focus.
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
        /// Enters the chosen button, exits all the others and then stores its index. A null or
        /// unknown button leaves every button exited and the index at -1, since List.IndexOf
        /// returns -1 when nothing matches.
        /// </summary>
        public void SelectButton(Button selectedButton)
        {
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
                _indexSelectedButton = _buttons.IndexOf(selectedButton);
            }
        }

        /// <summary>
        /// Moves the focus up with wrap-around: from index 0, or from no focus at -1, it jumps to
        /// the last button, index 3.
        /// </summary>
        public void PreviousButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton <= 0)
                {
                    _indexSelectedButton = _buttons.Count - 1;
                }
                else
                {
                    _indexSelectedButton--;
                }
                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Moves the focus down with wrap-around: from the last button it returns to 0, and from no
        /// focus at -1 it lands on 0.
        /// </summary>
        public void NextButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton == _buttons.Count - 1)
                {
                    _indexSelectedButton = 0;
                }
                else
                {
                    _indexSelectedButton++;
                }
                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Removes the colour shift started in Display, blocks input, clears the UI effect and
        /// resets the mouse adapter, all before the base hide.
        /// </summary>
        public override void Hide()
        {
            BlendComponent.Instance.ResetShiftColorEffect();
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter) MouseListener).Reset();

            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
