/*
 * Shows the "press to start" title screen: the same backdrop, background and logo layout as the
 * start menu, with a "Press [select icon] to start" prompt under the logo. Any non-repeat key, or
 * the gamepad select button, calls PressStart, which plays the accept sound, hides the prompt and
 * sets a flag. Update then hands over across two calls: the first one that sees the flag only
 * moves it to _startPressedLastUpdate, and the next runs Game.AfterPushStartAction, when set, with
 * the stored event and opens the start menu.
 */
using game.font;
using game.input;
using game.logger;
using game.sound;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class StartScreen : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StartMenu));
        private static readonly int DefaultZ = 1;

        private static readonly int ButtonWidth = 160;

        private static readonly int ButtonSeparate = 2;

        private Image _blackBackgroundImage;

        private Image _backgroundImage;

        private Image _logoImage;

        private Label _gamepadTextPress;

        private Image _startButtonImage;

        private Label _gamepadTextStart;

        /// <summary>
        /// Set by PressStart and cleared by the next Update, which sets _startPressedLastUpdate so
        /// the switch to the start menu happens one Update later.
        /// </summary>
        private bool _startPressed = false;
        private bool _startPressedLastUpdate = false;
        /// <summary>
        /// Event from the gamepad press that started the game; a key press stores a new empty
        /// GamepadEvent instead.
        /// </summary>
        private GamepadEvent _startPressedEvent;

        /// <summary>
        /// The placeholder 10000 size is replaced by the parent's size in Update; the screen stays
        /// hidden until Display.
        /// </summary>
        public StartScreen() : base("start-screen-container", 0, 0, DefaultZ, 10000, 10000)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background",
                TextureManager.Instance.GetTexture("ui_box_white"),
                0,
                0,
                DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background",
                TextureManager.Instance.GetTexture("ui_start_background"),
                0,
                0,
                DefaultZ,
                0.55f);

            AddChildComponent(_backgroundImage);

            _logoImage = new Image("logo",
                TextureManager.Instance.GetTexture("ui_logo_start_en"),
                0,
                0,
                DefaultZ,
                0.55f);

            AddChildComponent(_logoImage);

            BitmapFontData labelFont = BitmapFontsManager.Instance.GetFont();

            _gamepadTextPress = new Label("label_press",
                labelFont,
                TextManager.Instance.GetText("button.start_press", "Press"),
                0,
                0,
                0);
            _gamepadTextPress.SetShadow(TransparentDark, 1, 0);
           
            _startButtonImage = new Image("image_start",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
                0,
                0,
                0);

            _gamepadTextStart = new Label("label_tostart",
                labelFont,
                TextManager.Instance.GetText("button.start_to_start", "to start"),
                0,
                0,
                0);
            _gamepadTextStart.SetShadow(TransparentDark, 1, 0);

            AddChildComponent(_gamepadTextPress);
            AddChildComponent(_startButtonImage);
            AddChildComponent(_gamepadTextStart);

            // Any key at all starts, as long as it is not an auto-repeat.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = delegate(KeyEvent e) {
                    if (!e.AutoRepeat) {
                        PressStart(new GamepadEvent());
                    }
                }
            };

            // On a gamepad only the UI select binding starts, and auto-repeat presses are ignored.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = delegate(GamepadEvent gamepadEvent)
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            PressStart(gamepadEvent);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Makes the prompt visible again, since PressStart hid it, then lays out before showing
        /// and turns on the CRT effect.
        /// </summary>
        public override void Display()
        {
            _gamepadTextPress.Visible = true;
            _startButtonImage.Visible = true;
            _gamepadTextStart.Visible = true;

            Update(0);
            base.Display();
            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
        }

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

            _backgroundImage.X = (Width- _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            _logoImage.X = _backgroundImage.X + 120;
            _logoImage.Y = _backgroundImage.Y + 126;

            // Centres the select icon horizontally on the logo and places it 16 from the logo's Y.
            _startButtonImage.X = _logoImage.X + (_logoImage.Width / 2) - (_startButtonImage.Width / 2);
            _startButtonImage.Y = _logoImage.Y - 16;

            // "Press" ends one space offset before the icon and is vertically centred on it.
            _gamepadTextPress.X = _startButtonImage.X - _gamepadTextPress.Width - _gamepadTextPress.GetSpaceOffset();
            _gamepadTextPress.Y = _startButtonImage.Y + _startButtonImage.Height / 2 - _gamepadTextPress.Height / 2;

            // "To start" begins one space offset after the icon, less 2, on the same Y as "Press";
            // both gaps use the "Press" label's space offset.
            _gamepadTextStart.X = _startButtonImage.X + _startButtonImage.Width + _gamepadTextPress.GetSpaceOffset() - 2;
            _gamepadTextStart.Y = _gamepadTextPress.Y;

            // Two-step handover: the first Update after a press only shifts the flag, and the
            // following Update runs the after-start action and opens the start menu.
            if (_startPressed)
            {
                    _startPressed = false;
                    _startPressedLastUpdate = true;
            } else if (_startPressedLastUpdate)
            {
                _startPressedLastUpdate = false;
                if (Game.AfterPushStartAction != null)
                        Game.AfterPushStartAction((Game)UiComponent.Instance.Game, _startPressedEvent);
                UiComponent.Instance.ShowStartMenu();
            }
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Can run more than once before Update; the latest event replaces the stored one and the
        /// flag is simply set again.
        /// </summary>
        private void PressStart(GamepadEvent gamepadEvent)
        {
            SoundFx sound = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            SoundMusicComponent.Instance.Play(sound);

            _gamepadTextPress.Visible = false;
            _startButtonImage.Visible = false;
            _gamepadTextStart.Visible = false;

            _startPressed = true;
            _startPressedEvent = gamepadEvent;
        }

        /// <summary>
        /// Disables input and switches the CRT effect off before hiding.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
