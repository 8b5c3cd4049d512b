/*
 * Declares the gamepad settings as static SettingGamepad instances and gathers them in Values.
 * Each instance pairs a settings key with its default and, for mapped actions, with the
 * InputComponent button it drives. Defaults are the names produced by GamepadButton.ToString, and
 * an action bound to two buttons stores both names joined by a comma. The first three entries pass
 * null for the button because they hold a pad name and two true/false flags rather than a binding.
 */
using game.input;
using game.util;

namespace game.setting;

public static class SettingsGamepad
{
    /// <summary>
    /// The two-argument constructor leaves both default and value as the empty string.
    /// </summary>
    public static SettingGamepad BUTTON_PAD = new(null, "input.gamepad.name");
    public static SettingGamepad BUTTON_OVERRIDE = new(null, "input.gamepad.override", "false");
    public static SettingGamepad BUTTON_RUMBLE = new(null, "input.gamepad.rumble", "true");
    public static SettingGamepad BUTTON_UP = new(InputComponent.BUTTON_UP, "input.gamepad.up", GamepadButton.Up.ToString());
    public static SettingGamepad BUTTON_DOWN = new(InputComponent.BUTTON_DOWN, "input.gamepad.down", GamepadButton.Down.ToString());
    public static SettingGamepad BUTTON_LEFT = new(InputComponent.BUTTON_LEFT, "input.gamepad.left", GamepadButton.Left.ToString());
    public static SettingGamepad BUTTON_RIGHT = new(InputComponent.BUTTON_RIGHT, "input.gamepad.right", GamepadButton.Right.ToString());
    public static SettingGamepad BUTTON_RUN = new(InputComponent.BUTTON_RUN, "input.gamepad.run", GamepadButton.X.ToString());
    public static SettingGamepad BUTTON_ACTIVATE = new(InputComponent.BUTTON_ACTIVATE, "input.gamepad.activate", GamepadButton.A.ToString());
    /// <summary>
    /// The default holds two button names separated by a comma, as NEXT and PREVIOUS do below.
    /// </summary>
    public static SettingGamepad BUTTON_INVENTORY = new(InputComponent.BUTTON_INVENTORY, "input.gamepad.inventory", $"{GamepadButton.Y},{GamepadButton.Select}");
    public static SettingGamepad BUTTON_MENU = new(InputComponent.BUTTON_MENU, "input.gamepad.menu", GamepadButton.Start.ToString());
    public static SettingGamepad BUTTON_NEXT = new(InputComponent.BUTTON_NEXT, "input.gamepad.next", $"{GamepadButton.RB},{GamepadButton.RT}");
    public static SettingGamepad BUTTON_PREVIOUS = new(InputComponent.BUTTON_PREVIOUS, "input.gamepad.previous", $"{GamepadButton.LB},{GamepadButton.LT}");

    public static SettingGamepad UI_SELECT = new(InputComponent.BUTTON_UI_SELECT, "input.gamepad.ui.select", GamepadButton.A.ToString());
    public static SettingGamepad UI_BACK = new(InputComponent.BUTTON_UI_BACK, "input.gamepad.ui.back", GamepadButton.B.ToString());

    /// <summary>
    /// Values lists all fifteen fields declared above, and a field left out of it is absent from
    /// anything that walks Values.
    /// </summary>
    public static SettingGamepad[] Values = {
        BUTTON_PAD, BUTTON_OVERRIDE, BUTTON_RUMBLE,

        BUTTON_UP, BUTTON_DOWN, BUTTON_LEFT, BUTTON_RIGHT, BUTTON_RUN, BUTTON_ACTIVATE,
        BUTTON_INVENTORY, BUTTON_MENU, BUTTON_NEXT, BUTTON_PREVIOUS,

        UI_SELECT, UI_BACK,
    };
}
