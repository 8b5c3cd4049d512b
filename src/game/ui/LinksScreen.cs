/*
 * Shows a full-screen panel with title text, five image buttons that each open a web page through
 * OSUtil.OpenWebpage, and a back button that runs a callback supplied by the owner. The
 * constructor creates and registers every child and adds the six buttons to _buttons, whose order
 * is the keyboard and gamepad navigation order. Update lays everything out from the parent's size,
 * and Display runs it once before showing so the first frame is already positioned. Up and down
 * move _indexSelectedButton with wrap-around through SelectButton, which highlights one button and
 * clears the rest.
 */
using game.font;
using game.input;
using game.ninepatch;
using game.text;
using game.texture;
using game.util;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace game.ui
{
    public class LinksScreen : UiItem
    {
        private static readonly int DefaultZ = 1;
        private static readonly int ButtonWidth = 160;
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private BitmapText _text1;
        private BitmapText _text2;
        private ImageButton _discordBD;
        private ImageButton _discordAI;
        private ImageButton _merch;
        private ImageButton _twitter ;
        private ImageButton _facebook;

        private TextButton _closeButton;
        
        private int _buttonHeight = 18;
        private int _buttonWidth = ButtonWidth;
        private static readonly int ButtonSeparate = 2;

        /// <summary>
        /// Navigation order: the five link buttons in the order added below, then the close button
        /// at index 5. Keys and gamepad reach only the buttons in this list.
        /// </summary>
        private readonly List<Button> _buttons = new List<Button>(6);
        /// <summary>
        /// Index into _buttons of the highlighted button. -1 means none; in that state the select
        /// key does nothing until up or down picks a button.
        /// </summary>
        private int _indexSelectedButton = -1;

        /// <summary>
        /// Set through CloseCallback; while it is null the back button does nothing.
        /// </summary>
        private Action _closeCallback;
        
        public LinksScreen() : base("demo-end-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            NinepatchData buttonNormalNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData buttonHoverNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            BitmapFontData standardBitmapFontData = BitmapFontsManager.Instance.GetFont();
            BitmapFontData boldBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();
            // A white box texture tinted black and stretched over the whole screen in Update, so
            // nothing drawn beneath shows through.
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black);
            AddChildComponent(_blackBackgroundImage);
            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background"), 0, 0, DefaultZ, 0.55f);
            AddChildComponent(_backgroundImage);
            
            _text1 = new BitmapText("text1", boldBitmapFontData, TextManager.Instance.GetText("text.demo.end.title"), 0, 0, DefaultZ, 200, 15, true);
            _text1.ColorSet(Blue);
            _text1.Shadowed = true;
            _text1.SetShadow(Microsoft.Xna.Framework.Color.White, 1, -1);
            AddChildComponent(_text1);
            _text2 = new BitmapText("text2", boldBitmapFontData, TextManager.Instance.GetText("text.demo.end.text"), 0, 0, DefaultZ, 250, 25, true);
            _text2.ColorSet(Pink);
            _text2.SetAlignCenter();
            _text2.Shadowed = true;
            _text2.SetShadow(Microsoft.Xna.Framework.Color.White, 1, -1);
            AddChildComponent(_text2);

            _discordBD = new ImageButton("discordbd", TextureManager.Instance.GetTexture("demo_end_discord_baroque"), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, 0, 0, DefaultZ);
            _discordBD.Callback = () => OSUtil.OpenWebpage("https://community.example/studio-invite");
            AddChildComponent(_discordBD);
            _discordAI = new ImageButton("discordai", TextureManager.Instance.GetTexture("demo_end_discord_ai"), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, 0, 0, DefaultZ);
            _discordAI.Callback = () => OSUtil.OpenWebpage("https://community.example/publisher-invite");
            AddChildComponent(_discordAI);
            _merch = new ImageButton("merch", TextureManager.Instance.GetTexture("demo_end_merch"), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, 0, 0, DefaultZ);
            _merch.Callback = () => OSUtil.OpenWebpage("https://shop.example/merch");
            AddChildComponent(_merch);
            _twitter = new ImageButton("twitter", TextureManager.Instance.GetTexture("demo_end_twitter"), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, 0, 0, DefaultZ);
            _twitter.Callback = () => OSUtil.OpenWebpage("https://social.example/studio");
            AddChildComponent(_twitter);
            _facebook = new ImageButton("facebook", TextureManager.Instance.GetTexture("demo_end_facebook"), Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Gray, Microsoft.Xna.Framework.Color.Gray, 0, 0, DefaultZ);
            _facebook.Callback = () => OSUtil.OpenWebpage("https://social.example/game-page");
            AddChildComponent(_facebook);
            int buttonContentPadding = 2;
            string backButtonText = "<   " + TextManager.Instance.GetText("button.back");
            // Used only to measure the back text and never added as a child. The button is that
            // width plus 2 × 4 = 8 pixels, and one font line plus the ninepatch's top and bottom
            // insets tall.
            Label dummyButtonLabel = new Label("dummy", standardBitmapFontData, backButtonText, 0, 0, 0);
            _closeButton = new TextButton("back", buttonNormalNinepatchData, buttonHoverNinepatchData, backButtonText, standardBitmapFontData, Microsoft.Xna.Framework.Color.White, Blue, 0, 0, 0, dummyButtonLabel.Width + buttonContentPadding * 4, standardBitmapFontData.UiHeight + buttonNormalNinepatchData.InsetBottom + buttonNormalNinepatchData.InsetTop);
            _closeButton.Callback = () =>
            {
                if (_closeCallback != null) _closeCallback();
            };
            AddChildComponent(_closeButton);

            // PreviousButton and NextButton walk the buttons in this order, and wrap-around
            // happens between index 5 (the close button) and index 0.
            _buttons.Add(_discordBD);
            _buttons.Add(_discordAI);
            _buttons.Add(_merch);
            _buttons.Add(_twitter);
            _buttons.Add(_facebook);
            _buttons.Add(_closeButton);

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // Auto-repeated presses are ignored, so holding a key moves the selection only
                    // one step.
                    if (!e.AutoRepeat)
                    {
                        // Each branch accepts both the configurable binding and a fixed key, and
                        // marks the event consumed so it goes no further.
                        if (InputComponent.KEY_UP.IsTriggeredFor(e) || Keys.Up == e.Key)
                        {
                            PreviousButton();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || Keys.Down == e.Key)
                        {
                            NextButton();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || Keys.Enter == e.Key)
                        {
                            // Covers the -1 state: nothing is used until a button has been
                            // selected.
                            if (_indexSelectedButton >= 0) _buttons[_indexSelectedButton].OnUse();
                            e.Consumed = true;
                        } else if (InputComponent.KEY_PREVIOUS.IsTriggeredFor(e) || Keys.Escape == e.Key)
                        {
                            // Goes through the close button's OnUse, so Escape acts exactly like
                            // pressing the back button, including its null check on the callback.
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }
                    }
                }
            };

            // Mirrors the keyboard handler, but gamepad events are not marked consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            PreviousButton();
                        } else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextButton();
                        } else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0) _buttons[_indexSelectedButton].OnUse();
                        } else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            };
            
        }


        /// <summary>
        /// Update(0) runs first so every child is placed for the current parent size before
        /// base.Display shows it. Input is enabled only after that, and the CRT effect stays on
        /// until Hide turns it off.
        /// </summary>
        public override void Display()
        {
            // before display
            Update(0);
            // display
            base.Display();
            // after display
            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Recomputes the whole layout from ParentItem's size on every call, so ParentItem must be
        /// set before the first Display. Later items are placed relative to earlier ones
        /// (_discordAI, then _merch, then _facebook), so the order of these assignments matters.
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
            
            // The two buttons are centred on one third and two thirds of the width, 32 pixels past
            // the vertical centre. With width 480 and 64-pixel buttons, X is 160 - 32 = 128 and
            // 320 - 32 = 288.
            _discordBD.X = Width / 3 - _discordBD.Width / 2;
            _discordBD.Y = (Height - _discordBD.Height) / 2 + 32;
            _discordAI.X = 2 * Width / 3 - _discordAI.Width / 2;
            _discordAI.Y = (Height - _discordAI.Height) / 2 + 32;
            
            _text2.X = (Width - _text2.Width)/2;
            // _text2 sits 18 pixels past the bottom edge of _discordAI. _text1's Y is _text2's Y
            // plus _text1's own height.
            _text2.Y = _discordAI.Y + _discordAI.Height + 18;
            _text1.X = (Width - _text1.Width)/2;
            _text1.Y = _text2.Y + _text1.Height;
            
            // Three buttons form a row whose Y is 78 less than _discordAI's. They are centred and
            // spaced 108 pixels apart, and the last two have a Y 2 less than _merch's.
            _merch.X = (Width - _merch.Width)/2 - 108;
            _merch.Y = _discordAI.Y - 78;
            _twitter.X = (Width - _twitter.Width)/2;
            _twitter.Y = _merch.Y - 2;
            _facebook.X = (Width - _facebook.Width)/2 + 108;
            _facebook.Y = _merch.Y - 2;

            _closeButton.X = (Width - _closeButton.Width)/2;
            // Centred horizontally, with a Y that is 12 pixels and the button's own height less
            // than _facebook's Y.
            _closeButton.Y = _facebook.Y - _closeButton.Height - 12;
            
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index out of range, including -1, falls through to SelectButton(null), which clears
        /// every highlight and sets the index to -1.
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
        /// Calls OnEnter on the matching button and OnExit on every other one, then stores its
        /// index. A null button, or one not in _buttons, leaves all of them unhighlighted and the
        /// index at -1.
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
        /// Steps back with wrap-around. From index 0, or from -1 when nothing is selected, it goes
        /// to the last button, the close button. With six buttons, 0 becomes 5 and 3 becomes 2.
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
        /// Steps forward with wrap-around. From the last index it goes to 0, and from -1 the
        /// increment also lands on 0, so the first press selects the first link button.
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
        /// Turns off input and the screen effect that Display switched on before the base hides the
        /// item.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }

        /// <summary>
        /// The back button's callback reads this each time it runs, so it can be set or replaced
        /// after construction.
        /// </summary>
        public Action CloseCallback
        {
            set => _closeCallback = value;
            get => _closeCallback;
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
        
    }
}
