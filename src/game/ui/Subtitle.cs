/*
 * Subtitle holds one timed caption: start and end as integers from the parser, the text, and a
 * Duration worked out once from the two times. SubtitleDialog is a full-width bar that shows one
 * text centred over a black shadow copy. Setup stores the text and whether input may close it;
 * Display sizes the bar and starts a 200 ms input lockout, and Update counts the lockout down,
 * re-lays out the text and runs any queued action. Input handlers only set a flag through
 * OnAction, so HandleAction always runs inside Update: a press during a reveal stops it, and a
 * later press calls CloseCallback.
 */
using System;
using game.font;
using game.input;
using game.logger;
using game.text;
using game.texture;
using game.util;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    public class Subtitle
    {
        public int TimeStart;
        public int TimeEnd;
        public int Duration;
        public string Text;

        public Subtitle(int timeStart, int timeEnd, string text)
        {
            TimeStart = timeStart;
            TimeEnd = timeEnd;
            // Duration is fixed here: a start of 1500 and an end of 4000 give 2500, and later
            // changes to TimeStart or TimeEnd do not update it.
            Duration = timeEnd - timeStart;
            Text = text;
        }
    }

    public class SubtitleDialog : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitleDialog));

        /// <summary>
        /// Display doubles this, so input stays blocked for 200 elapsed milliseconds after the
        /// dialog appears.
        /// </summary>
        private static readonly int INPUT_BLOCK_TIME = 100;
        private static readonly int DEFAULT_Z = 1;
        /// <summary>
        /// Bar height is this many font lines plus 8: a UiHeight of 10 gives 38.
        /// </summary>
        private static readonly int DEFAULT_LINE_COUNT = 3;
        private static readonly int DIALOG_HEIGHT_OFFSET = 0;
        private static readonly int DEFAULT_BORDER_OFFSET = 16;

        private readonly Image _container;
        private readonly BitmapText _textBitmapText;
        private readonly BitmapText _textShadowBitmapText;
        private string _text;
        /// <summary>
        /// Set by OnAction from the input handlers and cleared by the next Update, which then calls
        /// HandleAction.
        /// </summary>
        private bool _inputActionFlag;

        private Action _closeCallback;
        private Action _displayCallback;

        private int _timeBeforeInputable;

        /// <summary>
        /// When false, neither key nor gamepad input can close or advance the dialog.
        /// </summary>
        private Boolean _respondToUserAction;

        /// <summary>
        /// The base Y of 100 does not last, because Display sets Y to 0.
        /// </summary>
        public SubtitleDialog() : base("subtitle-container",
            0,
            100,
            DEFAULT_Z,
            UiComponent.Instance.ScreenUiWidth,
            UiComponent.Instance.ScreenUiHeight)
        {

            Visible = false;
            Inputable = false;

            Texture newTexture = TextureManager.Instance.GetTexture("ui_subtitle_background");
            _container = new Image("container", 
                newTexture,
                0,
                0,
                0,
                newTexture.Width,
                newTexture.Height);
            
            AddChildComponent(_container);
           
            // The black copy is the shadow; Update offsets it by +1 X and -1 Y from the main text.
            _textShadowBitmapText = new BitmapText("text-dialog",
                BitmapFontsManager.Instance.GetFont(),
                "",
                0,
                0,
                DEFAULT_Z);
            _textShadowBitmapText.SetAlignCenter();
            _textShadowBitmapText.ColorSet(Color.Black);
            AddChildComponent(_textShadowBitmapText);
            _textBitmapText = new BitmapText("text-dialog",
                BitmapFontsManager.Instance.GetFont(),
                "",
                0,
                0,
                DEFAULT_Z);
            _textBitmapText.SetAlignCenter();
            AddChildComponent(_textBitmapText);

            UpdateGeometry(0);

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = delegate (KeyEvent e) {
                    // Acts only when input closing is allowed, the dialog is inputable, the key is
                    // not consumed and not an auto-repeat; Space, Enter, Escape and the interact
                    // binding all queue the action.
                    if (_respondToUserAction && (Inputable && !e.Consumed) && !e.AutoRepeat) {
                        if (e.Key == Keys.Space || e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Escape)
                        {
                            this.OnAction();
                            e.Consumed = true;
                        }
                        // Turning Inputable off blocks further presses; because the countdown is
                        // already at 0, the next Update turns input back on at once.
                        if (e.Consumed) {
                            Inputable = false;
                        }
                    }
                }
            };

            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = delegate (GamepadEvent gamepadEvent)
                {
                    // Unlike the key handler this does not check Inputable or whether the event
                    // was consumed; it accepts select or menu.
                    if (_respondToUserAction && !gamepadEvent.AutoRepeat) {
                        bool consume = false;
                        if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
                        {
                            this.OnAction();
                            consume = true;
                        }
                        if (consume) {
                            Inputable = false;
                        }

                    }

                }
            };
        }

        /// <summary>
        /// Must run before Display, which copies the stored text into both bitmap texts.
        /// </summary>
        public void Setup(string text, bool respondToUserAction = true)
        {
            _text = text;
            _respondToUserAction = respondToUserAction;
        }

        /// <summary>
        /// Sizes the bar to the parent, loads the text into both copies and shows the dialog;
        /// Updatable stays off while the children are set up.
        /// </summary>
        public override void Display()
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            Y = 0;

            // The bar is 2 wider than the parent, and text is laid out in 90% of its width.
            _container.Width = Width + 2;
            _container.Height = DEFAULT_LINE_COUNT * _textBitmapText.Font.UiHeight + 8;
            _container.X = 0;
            _container.Y = 0;

            Updatable = false;

            _textBitmapText.Text = _text;
            _textBitmapText.Height = _container.Height;
            _textBitmapText.Width = (int)(_container.Width * 0.9f);
            _textBitmapText.Update(0);
            // Any reveal on either copy is stopped as the dialog appears.
            _textBitmapText.StopReveal();

            _textShadowBitmapText.Text = _text;
            _textShadowBitmapText.Height = _container.Height;
            _textShadowBitmapText.Width = (int) (_container.Width * 0.9f);
            _textShadowBitmapText.Update(0);
            _textShadowBitmapText.StopReveal();

            base.Display();

            // The display callback runs after the dialog is shown and before the input lockout
            // starts.
            if (_displayCallback != null)
            {
                _displayCallback();
            }
            Updatable = true;
            Inputable = false;
            _timeBeforeInputable = INPUT_BLOCK_TIME * 2;
        }
        
        /// <summary>
        /// Counts down the input lockout, re-lays out the text for the current parent size, then
        /// runs any queued action.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            if (!Inputable)
            {
                // With 16 ms frames the 200 ms lockout ends on the 13th Update, since 200 - 13 *
                // 16 = -8, and the counter is clamped to 0.
                _timeBeforeInputable = _timeBeforeInputable - elapsedMilliseconds;
                if (_timeBeforeInputable<=0)
                {
                    _timeBeforeInputable = 0;
                    Inputable = true;
                }

            }
            Width = ParentItem.Width;
            Height = ParentItem.Height;

            _container.Width = Width + 2;
           
            _textBitmapText.Width = (int)(_container.Width * 0.9f);
            // Centres the text box in the bar: a bar 642 wide gives a text width of 577 and an X
            // of 32.
            _textBitmapText.X = (_container.Width - _textBitmapText.Width) / 2;
            _textBitmapText.Height = _container.Height;
            // Text Y is its rendered height less half a line.
            _textBitmapText.Y = (_textBitmapText.GetRealTextHeight() - _textBitmapText.Font.UiHeight / 2);

            _textShadowBitmapText.Width = _textBitmapText.Width;
            _textShadowBitmapText.X = _textBitmapText.X + 1;
            _textShadowBitmapText.Height = _textBitmapText.Height;
            _textShadowBitmapText.Y = _textBitmapText.Y - 1;
           
            // Queued actions run here, inside Update, and not inside the input callbacks.
            if (_inputActionFlag)
            {
                _inputActionFlag = false;
                HandleAction();
            }

            base.Update(elapsedMilliseconds);
        }

        public void OnAction()
        {     
            _inputActionFlag = true;           
        }

        /// <summary>
        /// While the text is still revealing, an action only stops the reveal; once it is fully
        /// shown, the action calls the close callback when one is set.
        /// </summary>
        public void HandleAction()
        {
            if (_textBitmapText != null)
            {
                if (_textBitmapText.IsRevealing())
                {
                    _textBitmapText.StopReveal();
                }
                else
                {
                    if (_closeCallback != null)
                    {
                        Logger.Debug("executing callback of message ");
                        _closeCallback();
                    }
                }
            }
        }

        public override void Hide()
        {
            Inputable = false;
            base.Hide();
        }

        public Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        public Action DisplayCallback
        {
            get => _displayCallback;
            set => _displayCallback = value;
        }


        public BitmapText TextBitmapText
        {
            get => _textBitmapText;
        }

        public BitmapText TextShadowBitmapText
        {
            get => _textShadowBitmapText;
        }

        public override TextureAtlas TextureAtlas => _container.TextureAtlas;
    }
}
