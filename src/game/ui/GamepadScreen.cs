/*
 * Shows a full-screen controls reference: a gamepad picture centered on the panel and surrounded
 * by localized labels, one per control, over a black fill and a background, with a back hint above
 * the container. The constructor builds every piece once. Update repositions them from the
 * parent's size. Display lays out, enables input and the CRT effect, and asks the gamepad manager
 * to list pads, while Hide turns input and the effect off. Any key or gamepad button press that is
 * not an auto-repeat closes the screen, through CloseCallback when it is set and otherwise by
 * showing the in-game menu.
 */
using System;
using game.input;
using game.ninepatch;
using game.texture;
using game.font;
using game.text;
using Microsoft.Xna.Framework;
using game.logger;
using game.manager;

namespace game.ui
{
    public class GamepadScreen : UiItem
    {
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;

        /// <summary>
        /// Close the panel
        /// </summary>
        private Action _closeCallback;

        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;

        /// <summary>
        /// Texture supplied by the gamepad manager at construction; every label position in Update
        /// is measured from this image's left and bottom edges.
        /// </summary>
        private readonly Image _gamepadImage;

        /// <summary>
        /// Text previous item
        /// </summary>
        private readonly BitmapText _buttonLbText;

        /// <summary>
        /// Text next item
        /// </summary>
        private readonly BitmapText _buttonRbText;

        /// <summary>
        /// Text move
        /// </summary>
        private readonly BitmapText _analogText;

        /// <summary>
        /// Text interact
        /// </summary>
        private readonly BitmapText _buttonAText;

        /// <summary>
        /// Text back
        /// </summary>
        private readonly BitmapText _buttonBText;

        /// <summary>
        /// Text menu
        /// </summary>
        private readonly BitmapText _buttonStartText;

        /// <summary>
        /// Text inventory
        /// </summary>
        private readonly BitmapText _buttonSelectText;

        /// <summary>
        /// Text inventory
        /// </summary>
        private readonly BitmapText _buttonYText;

        /// <summary>
        /// Text run
        /// </summary>
        private readonly BitmapText _buttonXText;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        private readonly int _timeInput = 100;

        /// <summary>
        /// The z-index
        /// </summary>
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// Dialog item size
        /// </summary>
        private static readonly int MenuWidth = 340;
        /// <summary>
        /// The container keeps this fixed size, and Update only centers it.
        /// </summary>
        private static readonly int MenuHeight = 180;
        private static readonly int ButtonWidth = 160;
        private static readonly int ButtonSeparate = 2;

        /// <summary>
        /// Construct the panel
        /// </summary>
        public GamepadScreen() : base("gamepad-container", 0, 0, DefaultZ, 1000, 1000)
        {
            Visible = false;

            // Black background and image background
            _blackBackgroundImage = new Image("black-background",
                TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            // The white box texture is tinted black; Update stretches it over the whole panel.
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);
            _backgroundImage = new Image("background",
                TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            // Dialog box
            BitmapFontData bitmapFontData = BitmapFontsManager.Instance.GetFont();

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");

            // Main menu and title
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight);
            AddChildComponent(_menu);

            float scale = 1f;
            // Drawn at scale 1, so Update's fixed pixel offsets line up with the texture as drawn.
            _gamepadImage = new Image("gamepad", GamepadManager.Instance.GetGamepadTexture(), 0, 0, 0, scale);
            AddChildComponent(_gamepadImage);

            // Message n°1
            _buttonLbText = new BitmapText("previous-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.previousItem"), 0, 0, 0, 70, 200);
            // Right-aligned inside its 70-pixel box, because Update places the box to the left of
            // the picture, ending 5 pixels before it.
            _buttonLbText.SetAlignRight();
            AddChildComponent(_buttonLbText);

            // Message n°2
            _buttonRbText = new BitmapText("next-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.nextItem"), 0, 0, 0, 70, 200);
            AddChildComponent(_buttonRbText);

            _analogText = new BitmapText("move-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.move"), 0, 0, 0, 70, 200);
            // Also right-aligned, since it sits to the left of the picture like the previous-item
            // label.
            _analogText.SetAlignRight();
            AddChildComponent(_analogText);

            String interactText = "legend.gamepad.interact";
            String backText = "legend.gamepad.back";
            // On a Switch controller the interact and back captions trade places, so the A and B
            // labels read the other way round.
            if (GamepadManager.Instance.IsSwitch)
            {
                interactText = backText;
                backText = "legend.gamepad.interact";
            }

            _buttonAText = new BitmapText("interact-text", bitmapFontData,
                TextManager.Instance.GetText(interactText), 0, 0, 0, 70, 200);
            AddChildComponent(_buttonAText);

            _buttonBText = new BitmapText("reload-text", bitmapFontData,
                TextManager.Instance.GetText(backText), 0, 0, 0, 70, 200);
            AddChildComponent(_buttonBText);

            _buttonStartText = new BitmapText("menu-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.menu"), 0, 0, 0, 70, 200);
            // Center alignment matches Update, which centers this box on a point 85 pixels into
            // the picture.
            _buttonStartText.SetAlignCenter();
            AddChildComponent(_buttonStartText);

            // Uses the same inventory caption as the Y label, in a narrower 60-pixel box,
            // right-aligned so that it ends at its anchor point.
            _buttonSelectText = new BitmapText("inventory-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.inventory"), 0, 0, 0, 60, 200);
            _buttonSelectText.SetAlignRight();
            AddChildComponent(_buttonSelectText);

            _buttonYText = new BitmapText("inv2-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.inventory"), 0, 0, 0, 70, 200);
            AddChildComponent(_buttonYText);

            _buttonXText = new BitmapText("run-text", bitmapFontData,
                TextManager.Instance.GetText("legend.gamepad.run"), 0, 0, 0, 70, 200);
            AddChildComponent(_buttonXText);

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
            // The OK hint is never shown because any press closes this screen; only the back hint
            // appears, and only when a gamepad is present at construction time.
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

            // Listeners
            KeyListener = new KeyAdapter()
            {
                KeyPressedAction = (KeyEvent e) =>
                {
                    // Any non-repeated key closes the screen, regardless of which key it is.
                    if (!e.AutoRepeat)
                    {
                        if (_closeCallback != null)
                        {
                            _closeCallback();
                        }
                        else
                        {
                            // Return to InGame
                            UiComponent.Instance.ShowInGameMenu();
                        }
                    }
                }
            };
            GamepadListener = new GamepadAdapter()
            {
                ButtonPressedAction = (GamepadEvent gamepadEvent) =>
                {
                    // Likewise, any non-repeated gamepad button closes the screen.
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (_closeCallback != null)
                        {
                            _closeCallback();
                        }
                        else
                        {
                            // Return to InGame
                            UiComponent.Instance.ShowInGameMenu();
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Display this panel
        /// </summary>
        public override void Display()
        {
            // Lays out first so that children have positions before the base class shows them.
            Update(0);
            base.Display();

            Inputable = true;
            UiComponent.Instance.SetEffectCrt();
            // Refreshes the gamepad list each time the screen opens.
            GamepadManager.Instance.ListGamepads();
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

            _menu.X = (Width - _menu.Width) / 2;
            // Centered, then raised by the container's top inset.
            _menu.Y = (Height - _menu.Height) / 2 - _menuNinepatchData.InsetTop;

            // Centers the picture, then moves it 10 pixels left: a 300-wide image on a 640-wide
            // panel gets X = 170 - 10 = 160.
            int menuX = (Width - _gamepadImage.Width) / 2 - 10;
            int menuY = (Height - _gamepadImage.Height) / 2;
            _gamepadImage.X = menuX;
            _gamepadImage.Y = menuY;

            // From here menuY is the picture's bottom edge, and every label below is placed by a
            // fixed pixel offset from it or from the left edge.
            menuY += _gamepadImage.Height;
            // The shoulder labels sit 10 pixels below the picture: the left one ends 5 pixels
            // before it, and the right one starts 5 pixels after it.
            _buttonLbText.X = menuX - _buttonLbText.Width - 5;
            _buttonLbText.Y = menuY + 10;
            _buttonRbText.X = menuX + _gamepadImage.Width + 5;
            _buttonRbText.Y = menuY + 10;
            _analogText.X = menuX - _analogText.Width - 5;
            _analogText.Y = menuY - 45;
            // The select label's right edge lands 55 pixels into the picture, and the start label
            // is centered on 85 pixels.
            _buttonSelectText.X = menuX + 55 - _buttonSelectText.Width;
            _buttonSelectText.Y = menuY - 104;
            _buttonStartText.X = menuX + 85 - _buttonStartText.Width / 2;
            _buttonStartText.Y = menuY - 104;
            // The face-button labels are fixed offsets from the left edge; the X label is centered
            // on 155 pixels, near the top.
            _buttonBText.X = menuX + 160;
            _buttonBText.Y = menuY - 65;
            _buttonAText.X = menuX + 155;
            _buttonAText.Y = menuY - 95;
            // The Y label starts just right of the picture, 30 pixels above its bottom.
            _buttonYText.X = menuX + _gamepadImage.Width + 5;
            _buttonYText.Y = menuY - 30;
            _buttonXText.X = menuX + 155 - _buttonXText.Width / 2;
            _buttonXText.Y = menuY - 115;

            // Legend
            int legendY = _menu.Y - _gamepadButtonOk.Height - 2;
            // The hints sit 2 pixels above the container: OK at its left edge with its text to the
            // right, and back at its right edge with its text to the left.
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = legendY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = legendY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = legendY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Hide this panel
        /// </summary>
        public override void Hide()
        {
            // Stops input and removes the CRT effect before the base class hides the panel.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }

        /// <summary>
        /// Specify the sprite atlas
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// Set this before the screen is used to choose where closing leads; leaving it null
        /// returns to the in-game menu.
        /// </summary>
        public Action CloseCallback { get => _closeCallback; set => _closeCallback = value; }
    }
}
