/*
 * Builds and runs the pause menu shown over gameplay: a centred framed panel of stacked text
 * buttons, a title bar with an icon, and optional gamepad legends above the panel. The constructor
 * creates every child once, lays the buttons out, wires their callbacks and sounds, and installs
 * keyboard, gamepad and mouse listeners. Those listeners all move one shared selection index
 * through PreviousButton, NextButton and SelectButton, or fire the selected button's OnUse.
 * Display re-runs the layout against the parent's size and selects the first button; Hide disables
 * input and resets the mouse listener so the next showing starts fresh.
 */
namespace game.ui;

using System.Collections.Generic;
using System.Linq;

using game.font;
using game.input;
using game.logger;
using game.manager;
using game.ninepatch;
using game.sound;
using game.texture;
using game.text;
using game.timer;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public class InGameMenu : UiItem
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(InGameMenu));

    private static readonly int DEFAULT_Z = 1;
    private static readonly int BUTTON_WIDTH = 180;
    private static readonly int BUTTON_SEPARATE = 4;

    private readonly Ninepatch _menu;
    private readonly NinepatchData _menuNinepatchData;
    private readonly TextButton _resumeButton;
    private readonly TextButton _loadButton;
    private readonly TextButton _inventoryButton;
    private readonly TextButton _optionsButton;
    private readonly TextButton _achievementsButton;
    private readonly TextButton _switchUserButton;
    private readonly TextButton _startMenuButton;
    private readonly TextButton _exitButton;
    private readonly Ninepatch _title;
    private readonly TextButton _closeButton;
    private readonly Image _gamepadButtonOk;
    private readonly Label _gamepadTextOk;
    private readonly Image _gamepadButtonCancel;
    private readonly Label _gamepadTextCancel;

    /// <summary>
    /// Ordered list that drives both the vertical layout and keyboard/gamepad navigation; the
    /// achievements button is only in it when the achievement screen is enabled, and the back
    /// button is always added last.
    /// </summary>
    private readonly List<TextButton> _buttons = new List<TextButton>(7);
    /// <summary>
    /// Index into _buttons of the highlighted entry, or -1 when nothing is highlighted (after a
    /// mouse move or an unmatched SelectButton call).
    /// </summary>
    private int _indexSelectedButton = -1;
    private int _buttonHeight = 18;
    private int _buttonWidth = BUTTON_WIDTH;

    private ulong _timeDisplayed;

    private readonly ulong _timeInput = 100;

    public InGameMenu() : base("ingame-menu-container", 0, 0, DEFAULT_Z, 1000, 1000, 1)
    {
        Visible = false;

        NinepatchData ninepatchTitleData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
        NinepatchData ninepatchData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
        NinepatchData ninepatchDataBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

        BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
        BitmapFontData fontTitle = BitmapFontsManager.Instance.GetBoldFont();

        // Button height is one line of the UI font plus the ninepatch's top and bottom insets, so
        // the text sits inside the frame border.
        _buttonHeight = buttonBitmapFontData.UiHeight + ninepatchData.InsetBottom + ninepatchData.InsetTop;

        _buttonWidth = BUTTON_WIDTH;
        // Measures each of these six labels with the button font and keeps the widest; with 40
        // added, every button of this group shares one width. The achievements and back labels are
        // not part of this measurement.
        var width = new string[] { "button.resume", "button.load", "button.inventory", "button.options", "button.startMenu.quit", "button.exit" }
                            .Select(textKey => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(textKey), 0, 0, 0))
                            .Select(label => label.Width).Max();
        _buttonWidth = width + 40;

        int sizeShadow = 2;

        _resumeButton = new TextButton("resume", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.resume"),
                                        buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_resumeButton);
        // Resume simply closes the menu; the following sub-screens are each given a callback that
        // reopens this menu when they close.
        _resumeButton.Callback = () => UiComponent.Instance.HideCurrentComponent();

        _loadButton = new TextButton("load", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.load"),
                                        buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_loadButton);
        _loadButton.Callback = () => UiComponent.Instance.ShowLoadMenu(() => UiComponent.Instance.ShowInGameMenu());

        _inventoryButton = new TextButton("inventory", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.inventory"),
                                        buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_inventoryButton);
        _inventoryButton.Callback = () => UiComponent.Instance.ShowInventory(() => UiComponent.Instance.ShowInGameMenu());

        _optionsButton = new TextButton("options", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.options"),
                                        buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_optionsButton);
        _optionsButton.Callback = () => UiComponent.Instance.ShowOptions(() => UiComponent.Instance.ShowInGameMenu());

        _achievementsButton = new TextButton("ach", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("achievements.title"),
                                        buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        // The achievements button is always created and given its callback, but it only becomes
        // navigable and visible in the panel when it is in _buttons.
        if (AchievementManager.Instance.DisplayScreen())
        {
            _buttons.Add(_achievementsButton);
        }
        _achievementsButton.Callback = () => UiComponent.Instance.ShowAchievementScreen(() => UiComponent.Instance.ShowInGameMenu());

        _startMenuButton = new TextButton("start", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.startMenu.quit"),
                                            buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_startMenuButton);
        _startMenuButton.Callback = () => UiComponent.Instance.QuitGame();

        _exitButton = new TextButton("exit", ninepatchData, ninepatchDataBlue, TextManager.Instance.GetText("button.exit"),
                                    buttonBitmapFontData, Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
        _buttons.Add(_exitButton);
        _exitButton.Callback = () => UiComponent.Instance.ExitGame();

        var backTextButton = "<   " + TextManager.Instance.GetText("button.back");
        var backTextButtonLabel = new Label("dummy", buttonBitmapFontData, backTextButton, 0, 0, 0);
        // The back button is sized to its own label, padded by four shadow widths, rather than to
        // the shared button width.
        _closeButton = new TextButton("back", ninepatchData, ninepatchDataBlue, backTextButton,
                                    buttonBitmapFontData, Color.White, Blue, 0, 0, 0, backTextButtonLabel.Width + sizeShadow * 4, buttonBitmapFontData.UiHeight + ninepatchData.InsetBottom + ninepatchData.InsetTop);
        _closeButton.Callback = () => UiComponent.Instance.HideCurrentComponent();
        _buttons.Add(_closeButton);

        _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
        int menuWidth = _buttonWidth + 80;
        // Leaves room for two extra rows beyond the buttons, one of which the title bar uses; for
        // example 8 buttons of height 18 give (8 + 2) * (18 + 4) = 220.
        int menuHeight = (_buttons.Count + 2) * (_buttonHeight + BUTTON_SEPARATE);
        _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, menuWidth, menuHeight);
        AddChildComponent(_menu);

        int xPosition = (menuWidth - _buttonWidth) / 2;
        int yPosition = BUTTON_SEPARATE;
        // Iterates in reverse, so the last list entry (the back button) gets the first Y slot and
        // the first entry (resume) the last; each slot advances by button height plus
        // BUTTON_SEPARATE.
        for (int i = _buttons.Count - 1; i >= 0; i--)
        {
            TextButton button = _buttons[i];

            button.X = xPosition;
            button.Y = yPosition;
            _menu.AddChildComponent(button);

            yPosition += _buttonHeight + BUTTON_SEPARATE;
        }

        // Overrides the centred X from the loop, pinning the back button to the panel's left edge.
        _closeButton.X = 0;

        Label titleText = new Label("title-text", fontTitle, TextManager.Instance.GetText("text.menu").ToUpperInvariant(), 0, 0, 0);
        titleText.ColorSet(UiItem.Blue);

        var imageTitle = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0, 0);

        // Width covers the icon, the text, 12 pixels of padding and three shadow widths; the title
        // is then placed one gap past the last button slot.
        int titleWidth = imageTitle.Width + titleText.Width + 3 * 4 + sizeShadow * 3;
        int titleHeight = imageTitle.Height + ninepatchTitleData.InsetTop + ninepatchTitleData.InsetBottom;

        _title = new Ninepatch("title-container", ninepatchTitleData, 0, 0, 0, titleWidth, titleHeight);
        _title.X = 0;
        _title.Y = yPosition + BUTTON_SEPARATE;
        _menu.AddChildComponent(_title);

        _title.AddChildComponent(titleText);
        _title.AddChildComponent(imageTitle);

        int _shiftTitleText = imageTitle.Width + sizeShadow * 2;
        // Centres the text in the space to the right of the icon; e.g. a 16-wide icon gives a
        // shift of 20, and with a 100-wide title and 60-wide text X = 20 + (100 - 20 - 60) / 2 =
        // 30.
        titleText.X = _shiftTitleText + (_title.Width - _shiftTitleText - titleText.Width) / 2;
        titleText.Y = 0;
        imageTitle.X = sizeShadow;
        imageTitle.Y = 0;

        // gamepad legends
        BitmapFontData fontGamepadButtonOk = BitmapFontsManager.Instance.GetFont();
        // Legend icons come from the textures bound to the UI select and back inputs; the cancel
        // label has its colon after the text because it is drawn to the left of its icon.
        _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
        AddChildComponent(_gamepadButtonOk);
        _gamepadTextOk = new Label("legend_ok_text", fontGamepadButtonOk, " : " + TextManager.Instance.GetText("button.select"));
        _gamepadTextOk.ColorSet(LegendTextColor);
        _gamepadTextOk.SetShadow(LegendTextShadowColor);
        AddChildComponent(_gamepadTextOk);

        _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
        AddChildComponent(_gamepadButtonCancel);
        _gamepadTextCancel = new Label("legend_cancel_text", fontGamepadButtonOk, TextManager.Instance.GetText("button.back") + " : ");
        _gamepadTextCancel.ColorSet(LegendTextColor);
        _gamepadTextCancel.SetShadow(LegendTextShadowColor);
        AddChildComponent(_gamepadTextCancel);
        // Legend visibility is decided once here from whether a gamepad is present at construction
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

        SoundFx soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
        SoundFx soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

        // Sound affectation
        foreach (var button in _buttons)
        {
            button.SoundHover = soundHover;
            button.SoundUse = soundUse;
        }
        _closeButton.SoundHover = soundHover;
        _closeButton.SoundUse = soundUse;

        // Auto-repeated key events are ignored, so holding a key moves the selection by only one
        // step.
        KeyListener = new KeyAdapter { KeyPressedAction = e =>
        {
            if (!e.AutoRepeat)
            {
                // This branch does not return, so after closing, the same event is still tested
                // against the up, down and interact mappings below.
                if (e.Key == Microsoft.Xna.Framework.Input.Keys.Escape)
                {
                    _closeButton.OnUse();
                    e.Consumed = true;
                }

                // Each action accepts both the configurable binding and the fixed arrow or Enter
                // key.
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
                if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter)
                {
                    // Enter does nothing while no button is highlighted, but the event is still
                    // consumed.
                    if (_indexSelectedButton >= 0)
                    {
                        _buttons[_indexSelectedButton].OnUse();
                    }
                    e.Consumed = true;
                }
            }
        }};

        GamepadListener = new GamepadAdapter
        {
            ButtonPressedAction = gamepadEvent =>
            {
                if (!gamepadEvent.AutoRepeat)
                {
                    Logger.Debug("receiving button :" + gamepadEvent.ToString());
                    if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                    {
                        PreviousButton();
                        return;
                    }
                    if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                    {
                        NextButton();
                        return;
                    }
                    if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            _buttons[_indexSelectedButton].OnUse();
                        }
                        return;
                    }
                    // Both the UI back button and the menu button close the menu, so the button
                    // that opened it can also dismiss it.
                    if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
                    {
                        _closeButton.OnUse();
                        return;
                    }
                }
            } };


        // On the mouse's first movement the keyboard/gamepad highlight is cleared, so only the
        // button under the pointer reacts; Hide resets this adapter so it fires again next time.
        MouseListener = new InitialMoveMouseAdapter(() =>
        {
            _indexSelectedButton = -1;
            SelectButton(_indexSelectedButton);
        });
    }

    public override void Display()
    {
        // Runs the layout once before showing so positions match the parent's current size.
        Update(0);
        base.Display();
        _indexSelectedButton = 0;
        // Silences the first button while highlighting it, so opening the menu does not play the
        // hover sound.
        _buttons[_indexSelectedButton].Silent = true;
        SelectButton(_indexSelectedButton);
        _buttons[_indexSelectedButton].Silent = false;
        Inputable = true;
        _timeDisplayed = GameTimer.TotalMilliseconds;
    }

    public override void Update(int elapsedMilliseconds)
    {
        // Fills the parent and recomputes positions on every update, which keeps the panel centred
        // if the parent is resized.
        Width = ParentItem.Width;
        Height = ParentItem.Height;

        X = 0;
        Y = 0;

        _menu.X = (Width - _menu.Width) / 2;
        // The panel is centred and then shifted by the container's top inset.
        _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

        // The legend row sits 4 pixels beyond the panel edge at _menu.Y, with the OK legend
        // aligned to the panel's left edge and the cancel legend to its right edge.
        int yLegend = _menu.Y - _gamepadButtonOk.Height - 4;

        _gamepadButtonOk.X = _menu.X;
        _gamepadButtonOk.Y = yLegend;

        _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
        _gamepadTextOk.Y = yLegend + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

        _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
        _gamepadButtonCancel.Y = yLegend;
        _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
        _gamepadTextCancel.Y = _gamepadTextOk.Y;


        base.Update(elapsedMilliseconds);
    }

    /// <summary>
    /// Any index outside 0..Count-1, including -1, falls through to a null selection, which
    /// un-highlights every button and leaves the index at -1.
    /// </summary>
    public void SelectButton(int num)
    {
        Logger.Debug("SELECT BUTTON {0} ", num);
        if(0 <= num && num < _buttons.Count)
        {
            SelectButton(_buttons[num]);
            return;
        }
        SelectButton((TextButton) null);
    }

    /// <summary>
    /// Calls OnEnter on the matching button and OnExit on all others, then re-derives the index
    /// from the list; a button not in _buttons yields -1.
    /// </summary>
    public void SelectButton(TextButton? selectedButton)
    {
        if (_buttons.Count > 0)
        {
            foreach (Button b in _buttons)
            {
                if (b == selectedButton)
                {
                    b.OnEnter();
                }
                else
                {
                    b.OnExit();
                }
            }

            _indexSelectedButton = _buttons.IndexOf(selectedButton);
        }
    }

    /// <summary>
    /// Wraps around: from 0, or from -1 when nothing is highlighted, it moves to the last button.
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
    /// Wraps around: from the last button it returns to 0, and from -1 it moves to 0 as well
    /// because the increment yields 0.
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

    public override void Hide()
    {
        // Input is disabled before hiding so no further key or pad events reach the listeners.
        Inputable = false;
        ((InitialMoveMouseAdapter)MouseListener).Reset();
        base.Hide();
    }

    public override TextureAtlas? TextureAtlas => UiComponent.UiAtlas;
}
