/*
 * Shows a full-screen gamma overlay with a preview image, the current gamma value, two arrow
 * buttons that step the value, and a close button, driven by mouse, keyboard or gamepad. The
 * constructor builds every child at the origin, and Update then places them each frame relative to
 * the parent's size and rebuilds the value label from SettingsManager. Both arrows and the
 * left/right input route through ChangeGamma, which clamps the value and writes it to
 * SettingsGeneral.GAMMA. Display must run before the screen takes input: it lays the screen out
 * and enables input, and Hide turns input off again and clears the UI effect.
 */
using game.font;
using game.input;
using game.ninepatch;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui;

public class GammaScreen : UiItem
{
    private static readonly int DefaultZ = 1;
    private static readonly int MenuWidth = 340;
    private static readonly int MenuHeight = 180;

    /// <summary>
    /// Inclusive bounds that ChangeGamma clamps the setting to.
    /// </summary>
    private static readonly int GammaMin = 50;
    private static readonly int GammaMax = 200;

    private readonly Ninepatch _menu;
    private readonly Ninepatch _menu2;
    private readonly Image _gammaImage;
    private readonly BitmapText _text1, _text2, _text3;
    private readonly ImageButton _gammaLeftArrow, _gammaRightArrow;
    private readonly BitmapText _textGamma;
    private readonly Button _closeButton;
    private System.Action _closeCallback;

    public GammaScreen() : base("gamma-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
    {
        Visible = false;

        NinepatchData ninepatchDataBlack = NinepatchManager.Instance.GetNinepatchData("ui_box_black");
        NinepatchData ninepatchDataPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
        NinepatchData ninepatchDataBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

        BitmapFontData bitmapFont = BitmapFontsManager.Instance.GetFont();
        int uiFontHeight = bitmapFont.UiHeight;

        // The pink box's top and bottom insets are added to the font height so the text button
        // fits exactly one UI text line.
        int borderTop = ninepatchDataPink.InsetTop;
        int borderBottom = ninepatchDataPink.InsetBottom;

        // Both black ninepatches are 10000 square and Update centres them, so their origin lands
        // far off-screen and they spread past every edge; on a 1000-wide parent, X = (1000 -
        // 10000) / 2 = -4500.
        _menu = new Ninepatch("menu-ninepatch", ninepatchDataBlack,
            0, 0, DefaultZ, 10000, 10000);
        AddChildComponent(_menu);

        _menu2 = new Ninepatch("menu2-ninepatch", ninepatchDataBlack,
            0, 0, DefaultZ, 10000, 10000);
        AddChildComponent(_menu2);

        _gammaImage = new Image("gamma", TextureManager.Instance.GetTexture("gamma"), 0, 0);
        AddChildComponent(_gammaImage);

        string textGamma1 = TextManager.Instance.GetText("text.gamma.01");
        _text1 = new BitmapText("gamma-text-1", bitmapFont, textGamma1, 0, 0, 0, MenuWidth, MenuHeight);
        _text1.ColorSet(Pink);
        _text1.SetAlignCenter();
        // _text1 and _text2 start hidden, while _text3 and the value label are visible from the
        // start.
        _text1.Visible = false;
        AddChildComponent(_text1);

        string textGamma2 = TextManager.Instance.GetText("text.gamma.02");
        _text2 = new BitmapText("gamma-text-2", bitmapFont, textGamma2, 0, 0, 0, MenuWidth, MenuHeight);
        _text2.SetAlignCenter();
        _text2.Visible = false;
        _text2.ColorSet(Color.Gray);
        AddChildComponent(_text2);

        string textGamma3 = TextManager.Instance.GetText("text.gamma.03");
        _text3 = new BitmapText("gamma-text-3", bitmapFont, textGamma3, 0, 0, 0, MenuWidth, MenuHeight);
        _text3.SetAlignCenter();
        _text3.ColorSet(Color.Gray);
        AddChildComponent(_text3);

        _gammaLeftArrow = new ImageButton("less-gamma",
            TextureManager.Instance.GetTexture("ui_button_left_small"),
            TextureManager.Instance.GetTexture("ui_button_left_small_on"),
            0, 0, DefaultZ);
        _gammaLeftArrow.Repeat = true;
        // Each arrow steps gamma by one in its direction; ChangeGamma does the clamping, so
        // holding an arrow at a bound leaves the value unchanged.
        _gammaLeftArrow.Callback = () => ChangeGamma(-1);
        AddChildComponent(_gammaLeftArrow);

        _gammaRightArrow = new ImageButton("more-gamma",
            TextureManager.Instance.GetTexture("ui_button_right_small"),
            TextureManager.Instance.GetTexture("ui_button_right_small_on"),
            0, 0, DefaultZ);
        _gammaRightArrow.Repeat = true;
        _gammaRightArrow.Callback = () => ChangeGamma(1);
        AddChildComponent(_gammaRightArrow);

        _textGamma = new BitmapText("gamma-text-2", bitmapFont, "gamma",
            0, 0, 0, MenuWidth, MenuHeight);
        _textGamma.SetAlignCenter();
        AddChildComponent(_textGamma);

        string textDone = TextManager.Instance.GetText("button.done");
        // The label is never added as a child; it only measures the done text, so the text button
        // ends up 8 pixels wider than that text.
        Label label = new Label("dummy", bitmapFont, textDone, 0, 0, 0);
        // The close button type is chosen once, here: with a gamepad present it shows the
        // select-button legend image, otherwise a pink/blue text button.
        if (GamepadManager.Instance.HasGamepad)
        {
            _closeButton = new ImageButton("close",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
                0, 0, DefaultZ);
        }
        else
        {
            _closeButton = new TextButton("back", ninepatchDataPink, ninepatchDataBlue, textDone,
                bitmapFont, Color.White, Blue, 0, 0, 0,
                label.Width + 8, uiFontHeight + borderBottom + borderTop);
        }

        // A CloseCallback, when set, replaces the default return to the in-game menu; it is read
        // on each press, so it can be assigned after construction.
        _closeButton.Callback = () =>
        {
            if (_closeCallback != null)
                _closeCallback();
            else
                UiComponent.Instance.ShowInGameMenu();
        };
        AddChildComponent(_closeButton);

        // Sound
        SoundFx fxSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
        SoundFx fxAccept = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
        _gammaLeftArrow.SoundHover = fxSwitch;
        _gammaLeftArrow.SoundUse = fxAccept;
        _gammaRightArrow.SoundHover = fxSwitch;
        _gammaRightArrow.SoundUse = fxAccept;
        _closeButton.SoundHover = fxSwitch;
        _closeButton.SoundUse = fxAccept;

        KeyListener = new KeyAdapter
        {
            KeyPressedAction = e =>
            {
                // Left/right fake a press on one arrow and reset the other, so only one is drawn
                // pressed; these branches return before the AutoRepeat check, so repeated key
                // events from a held key still reach the arrow.
                if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
                {
                    _gammaLeftArrow.OnMousePressed();
                    _gammaRightArrow.OnExit();
                    return;
                }

                if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
                {
                    _gammaLeftArrow.OnExit();
                    _gammaRightArrow.OnMousePressed();
                    return;
                }

                if (!e.AutoRepeat)
                {
                    // Interact, Enter and Escape all close the screen, only on the first press of
                    // a key, and mark the event consumed.
                    if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Escape)
                    {
                        _closeButton.OnUse();
                        e.Consumed = true;
                    }
                }
            },
            KeyReleasedAction = e =>
            {
                if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
                {
                    _gammaLeftArrow.OnExit();
                    return;
                }

                if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
                    _gammaRightArrow.OnExit();
            }
        };

        GamepadListener = new GamepadAdapter
        {
            ButtonPressedAction = gamepadEvent =>
            {
                // Unlike the keyboard path, gamepad arrow presses count only when they are not
                // auto-repeats.
                if (!gamepadEvent.AutoRepeat)
                {
                    if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                    {
                        _gammaLeftArrow.OnMousePressed();
                        _gammaRightArrow.OnExit();
                        return;
                    }

                    if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                    {
                        _gammaLeftArrow.OnExit();
                        _gammaRightArrow.OnMousePressed();
                        return;
                    }

                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) ||
                            InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            },
            ButtonReleasedAction = gamepadEvent =>
            {
                // Releasing a pad direction puts that arrow back in its up state; auto-repeat
                // releases are ignored.
                if (!gamepadEvent.AutoRepeat)
                {
                    if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                    {
                        _gammaLeftArrow.OnExit();
                        return;
                    }

                    if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                        _gammaRightArrow.OnExit();
                }
            }
        };
    }

    public override void Display()
    {
        // Update(0) runs first so the layout and value label are ready before the screen becomes
        // visible.
        Update(0);
        base.Display();
        Inputable = true;
    }

    /// <summary>
    /// The order of these steps matters: the image is placed first, then text below or above it,
    /// the arrows from the value label, _text3 from the value label and the close button from
    /// _text3; moving a step earlier would make it read the previous frame's positions.
    /// </summary>
    public override void Update(int elapsedMilliseconds)
    {
        Width = ParentItem.Width;
        Height = ParentItem.Height;

        X = 0;
        Y = 0;

        _menu.X = (Width - _menu.Width) / 2;
        _menu.Y = (Height - _menu.Height) / 2;

        _menu2.X = (Width - _menu2.Width) / 2;
        _menu2.Y = (Height - _menu2.Height) / 2;

        _gammaImage.X = (Width - _gammaImage.Width) / 2;
        _gammaImage.Y = (Height - _gammaImage.Height) / 2 + 24;

        _text2.X = (Width - _text2.Width) / 2;
        _text2.Y = _gammaImage.Y + _gammaImage.Height + _text2.GetRealTextHeight();

        _text1.X = (Width - _text1.Width) / 2;
        _text1.Y = _text2.Y + _text2.Font.UiHeight;

        // The label is rebuilt every frame, so any change made by ChangeGamma shows up on the next
        // update.
        _textGamma.Text = TextManager.Instance.GetText("text.options.gamma") + " : " +
                          SettingsManager.Instance.Gamma;
        _textGamma.X = (Width - _textGamma.Width) / 2;
        _textGamma.Y = _gammaImage.Y - 16;

        // The arrows are centred 64 pixels either side of the middle; with Width 1000 and a
        // 32-wide arrow, left X = 500 - 64 - 16 = 420 and right X = 500 + 64 - 16 = 548.
        _gammaLeftArrow.X = Width / 2 - 64 - _gammaLeftArrow.Width / 2;
        _gammaLeftArrow.Y = _textGamma.Y;

        _gammaRightArrow.X = Width / 2 + 64 - _gammaRightArrow.Width / 2;
        _gammaRightArrow.Y = _textGamma.Y;

        _text3.X = (Width - _text3.Width) / 2;
        _text3.Y = _textGamma.Y - 10 - _text3.Font.UiHeight;

        _closeButton.X = (Width - _closeButton.Width) / 2;
        // The close button gets a smaller Y than _text3, offset by that text's rendered height
        // plus the button's own height.
        _closeButton.Y = _text3.Y - _text3.GetRealTextHeight() - _closeButton.Height;

        base.Update(elapsedMilliseconds);
    }

    /// <summary>
    /// The new value starts from SettingsManager.Instance.Gamma, the same value Update displays;
    /// with Gamma at 200 and offset +1, 201 is clamped back to 200, and with 50 and -1, 49 becomes
    /// 50. It is stored as a string.
    /// </summary>
    private void ChangeGamma(int offset)
    {
        int gamma = SettingsManager.Instance.Gamma + offset;
        if (gamma < GammaMin)
            gamma = GammaMin;
        else if (gamma > GammaMax)
            gamma = GammaMax;
        SettingsGeneral.GAMMA.Value = gamma.ToString();
    }

    public override void Hide()
    {
        // Input is switched off before the base hide, so no key or pad event reaches the screen
        // while it closes.
        Inputable = false;
        UiComponent.Instance.SetEffectNone();
        base.Hide();
    }

    public System.Action CloseCallback
    {
        get => _closeCallback;
        set => _closeCallback = value;
    }

    public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
}
