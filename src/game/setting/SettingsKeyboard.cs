/*
 * Declares the keyboard bindings as static SettingKeyboard instances and collects all ten in
 * Values. Each instance pairs an InputComponent key with a settings key and a default made from
 * InputKey names. A binding with several keys stores their names joined by a comma.
 */
using game.input;
using game.util;

namespace game.setting;

public static class SettingsKeyboard
{
    public static SettingKeyboard KEY_UP = new(InputComponent.KEY_UP, "input.keyboard.up", InputKey.W.ToString());
    public static SettingKeyboard KEY_DOWN = new(InputComponent.KEY_DOWN, "input.keyboard.down", InputKey.S.ToString());
    public static SettingKeyboard KEY_LEFT = new(InputComponent.KEY_LEFT, "input.keyboard.left", InputKey.A.ToString());
    public static SettingKeyboard KEY_RIGHT = new(InputComponent.KEY_RIGHT, "input.keyboard.right", InputKey.D.ToString());
    public static SettingKeyboard KEY_RUN = new(InputComponent.KEY_RUN, "input.keyboard.run", $"{InputKey.LeftShift},{InputKey.RightShift}");
    /// <summary>
    /// The activate setting drives InputComponent.KEY_INTERACT, so the field name differs from the
    /// key it binds.
    /// </summary>
    public static SettingKeyboard KEY_ACTIVATE = new(InputComponent.KEY_INTERACT, "input.keyboard.activate", InputKey.E.ToString());
    public static SettingKeyboard KEY_INVENTORY = new(InputComponent.KEY_INVENTORY, "input.keyboard.inventory", InputKey.I.ToString());
    /// <summary>
    /// No default is given, so both the default and the current value are the empty string.
    /// </summary>
    public static SettingKeyboard KEY_MENU = new(InputComponent.KEY_MENU, "input.keyboard.menu");

    public static SettingKeyboard KEY_PREVIOUS = new(InputComponent.KEY_PREVIOUS, "input.keyboard.previous", InputKey.T.ToString());
    public static SettingKeyboard KEY_NEXT = new(InputComponent.KEY_NEXT, "input.keyboard.next", InputKey.Y.ToString());


    public static SettingKeyboard[] Values = { KEY_UP, KEY_DOWN, KEY_LEFT, KEY_RIGHT, KEY_RUN, KEY_ACTIVATE, KEY_INVENTORY, KEY_MENU, KEY_PREVIOUS, KEY_NEXT };
}
