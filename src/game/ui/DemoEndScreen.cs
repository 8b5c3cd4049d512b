/*
 * Shows a full-screen end-of-demo page over a black backdrop and a background picture. The page
 * has two centred text blocks, three image buttons that each open a fixed web page, and a back
 * button that runs whatever CloseCallback the owner assigned. _buttons holds the focus order, and
 * SelectButton, PreviousButton and NextButton move a shared index over it. The two nested adapter
 * classes turn key and gamepad presses into those calls through their ParentMenu reference.
 * Display lays out the page, enables input and turns on the CRT effect; Hide turns input and the
 * effect off.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.font;
using game.input;
using game.ninepatch;
using game.text;
using game.texture;
using game.util;

namespace game.ui
{
    public class DemoEndScreen : UiItem
    {
        private static readonly int DefaultZ = 1;

        private static readonly int ButtonWidth = 160;
        private static readonly int ButtonSeparate = 2;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private BitmapText _text1;
        private BitmapText _text2;
        private ImageButton _discord;
        private ImageButton _twitter;
        private ImageButton _facebook;
        private TextButton _closeButton;
        /// <summary>
        /// Set from outside through CloseCallback; the back button does nothing while it is null.
        /// </summary>
        private Action _closeCallback;

        private int _buttonHeight = 18;
        private int _buttonWidth = ButtonWidth;

        /// <summary>
        /// Focus order: the three image buttons first, then the back button.
        /// </summary>
        private readonly List<Button> _buttons = new List<Button>(6);
        /// <summary>
        /// -1 means nothing is focused. The screen opens with no focus, so the first Down selects
        /// index 0 and the first Up selects the back button.
        /// </summary>
        private int _indexSelectedButton = -1;

        public DemoEndScreen() : base("demo-end-container", 0, 0, DefaultZ, 1000, 1000, 1)
        {
            NinepatchData buttonData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData buttonFocusData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
            BitmapFontData titleBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background"), 0, 0, DefaultZ, 0.55f);
            AddChildComponent(_backgroundImage);

            // Both texts use the bold font and fixed boxes, 200 by 15 and 250 by 25, and the
            // second text is centre-aligned.
            _text1 = new BitmapText("text1", titleBitmapFontData, TextManager.Instance.GetText("text.demo.end.title"), 0, 0, DefaultZ, 200, 15, true);
            _text1.ColorSet(Blue);
            AddChildComponent(_text1);
            _text2 = new BitmapText("text2", titleBitmapFontData, TextManager.Instance.GetText("text.demo.end.text"), 0, 0, DefaultZ, 250, 25, true);
            _text2.ColorSet(Blue2);
            _text2.SetAlignCenter();
            AddChildComponent(_text2);

            // Each image button is white normally and gray in its other two states, and opens one
            // fixed page through OSUtil.
            _discord = new ImageButton("discord", TextureManager.Instance.GetTexture("demo_end_discord"), Color.White, Color.Gray, Color.Gray, 0, 0, DefaultZ);
            _discord.Callback = () =>
            {
                OSUtil.OpenWebpage("https://chat.example/invite");
            };
            AddChildComponent(_discord);

            _twitter = new ImageButton("twitter", TextureManager.Instance.GetTexture("demo_end_twitter"), Color.White, Color.Gray, Color.Gray, 0, 0, DefaultZ);
            _twitter.Callback = () =>
            {
                OSUtil.OpenWebpage("https://social.example/studio");
            };
            AddChildComponent(_twitter);

            _facebook = new ImageButton("facebook", TextureManager.Instance.GetTexture("demo_end_facebook"), Color.White, Color.Gray, Color.Gray, 0, 0, DefaultZ);
            _facebook.Callback = () =>
            {
                OSUtil.OpenWebpage("https://social.example/gamepage");
            };
            AddChildComponent(_facebook);

            // The back caption is measured with a throwaway label so the button fits it. A label
            // 60 wide gives a button 60 + 2 * 4 = 68 wide, and the height is the font's UI height
            // plus the ninepatch's top and bottom insets.
            int buttonSeparate = 2;
            string txtBack = "<   " + TextManager.Instance.GetText("button.back");
            Label dummy = new Label("dummy", buttonBitmapFontData, txtBack, 0, 0, 0);
            _closeButton = new TextButton("back", buttonData, buttonFocusData, txtBack, buttonBitmapFontData, Color.White, Blue, 0, 0, 0, dummy.Width + buttonSeparate * 4, buttonBitmapFontData.UiHeight + buttonData.InsetBottom + buttonData.InsetTop);
            _closeButton.Callback = () =>
            {
                if (_closeCallback != null)
                {
                    _closeCallback();
                }
            };
            AddChildComponent(_closeButton);

            _buttons.Add(_discord);
            _buttons.Add(_twitter);
            _buttons.Add(_facebook);
            _buttons.Add(_closeButton);
            // The adapters are nested classes holding a reference back to this screen, which lets
            // them reach the private selection index and button list.
            KeyListener = new KeyAdapterImpl {ParentMenu = this};
            GamepadListener = new GamepadAdapterImpl {ParentMenu = this};
        }
        
        /// <summary>
        /// Input is enabled at once, without waiting for any fade.
        /// </summary>
        public override void Display()
        {
            Update(0);
            base.Display();
            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Fills the parent and anchors the layout on the first image button, centred and pushed 16
        /// up in Y. The texts go above it in Y, the other two image buttons go 45 to either side of
        /// centre below it, and the back button goes below those. For Height 360 and heights of 32,
        /// 24 and 18, the first button gets Y 180, the lower text 237, the side buttons 140 and the
        /// back button 110.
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

            _discord.X = (Width - _discord.Width) / 2;
            _discord.Y = (Height - _discord.Height) / 2 + 16;

            _text2.X = (Width - _text2.Width) / 2;
            _text2.Y = _discord.Y + _discord.Height + 25;
            _text1.X = (Width - _text1.Width) / 2;
            _text1.Y = _text2.Y + _text2.Height;

            _twitter.X = (Width - _twitter.Width) / 2 - 45;
            _twitter.Y = _discord.Y - _twitter.Height - 16;

            _facebook.X = (Width - _facebook.Width) / 2 + 45;
            _facebook.Y = _discord.Y - _facebook.Height - 16;

            _closeButton.X = (Width - _closeButton.Width) / 2;
            _closeButton.Y = _facebook.Y - _closeButton.Height - 12;
           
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
        /// Calls OnEnter on the match and OnExit on the rest, then stores the index; List.IndexOf
        /// gives -1 for null or an unknown button.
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
        /// Wraps upward: from 0 or -1 it goes to the back button at index 3.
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
        /// Wraps downward: from index 3 it returns to 0, and from -1 it moves to 0.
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
        /// Blocks input and clears the CRT effect set in Display before the base hide.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }

        /// <summary>
        /// Runs when the back button is used; the owner assigns it to decide where the back button
        /// leads.
        /// </summary>
        public Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        private class KeyAdapterImpl : KeyAdapter
        {
            internal DemoEndScreen ParentMenu;
            /// <summary>
            /// Auto-repeated presses are ignored entirely, including the base handler, which runs
            /// only for fresh presses and only after this screen's own handling.
            /// </summary>
            public override void KeyPressed(KeyEvent e)
            {
                if (!e.AutoRepeat)
                {
                    if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                    {
                        ParentMenu.PreviousButton();
                        e.Consumed = true;
                    }
                    else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                    {
                        ParentMenu.NextButton();
                        e.Consumed = true;
                    }
                    else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                    {
                        // Confirm does nothing while no button is focused.
                        if (ParentMenu._indexSelectedButton >= 0)
                        {
                            ParentMenu._buttons[ParentMenu._indexSelectedButton].OnUse();
                        }
                        e.Consumed = true;
                    }
                    base.KeyPressed(e);
                }
            }
        }

        private class GamepadAdapterImpl : GamepadAdapter
        {
            internal DemoEndScreen ParentMenu;

            /// <summary>
            /// The base handler runs for every press, auto-repeated or not, and no gamepad event is
            /// marked consumed.
            /// </summary>
            public override void ButtonPressed(GamepadEvent gamepadEvent)
            {
                if (!gamepadEvent.AutoRepeat)
                {
                    if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                    {
                        ParentMenu.PreviousButton();
                    }
                    else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                    {
                        ParentMenu.NextButton();
                    }
                    else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                    {
                        if (ParentMenu._indexSelectedButton >= 0)
                        {
                            ParentMenu._buttons[ParentMenu._indexSelectedButton].OnUse();
                        }
                    }
                }
                base.ButtonPressed(gamepadEvent);
            }
        }
    }
}
