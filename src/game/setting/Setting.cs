/*
 * Describes one named, string-valued setting as a key, a current value and a default. The keyboard
 * and gamepad variants also carry the input binding that the value applies to. The shorter
 * constructors copy the default into the current value, so a new setting starts at its default.
 */
using game.input;

namespace game.setting;

public class Setting
{
    public string Key;
    public string Value;
    public string DefaultValue;

    protected internal Setting(string key, string value, string defaultValue)
    {
        Key = key;
        Value = value;
        DefaultValue = defaultValue;
    }

    protected internal Setting(string name, string defaultValue) : this (name, defaultValue, defaultValue)
    {
    }
}

public class SettingKeyboard : Setting
{
    public InputComponent.Key InputKey;

    protected internal SettingKeyboard(InputComponent.Key inputKey, string key, string value, string defaultValue) : base(key, value, defaultValue)
    {
        InputKey = inputKey;
    }

    protected internal SettingKeyboard(InputComponent.Key inputKey, string name, string defaultValue) : this(inputKey, name, defaultValue, defaultValue){}

    /// <summary>
    /// Passes an empty string as the default, which also becomes the current value.
    /// </summary>
    protected internal SettingKeyboard(InputComponent.Key inputKey, string name) : this(inputKey, name, "") {}
}

public class SettingGamepad : Setting
{
    public InputComponent.Button InputButton;

    protected internal SettingGamepad(InputComponent.Button inputButton, string key, string value, string defaultValue) : base(key, value, defaultValue)
    {
        InputButton = inputButton;
    }

    protected internal SettingGamepad(InputComponent.Button inputButton, string name, string defaultValue) : this(inputButton, name, defaultValue, defaultValue){}

    /// <summary>
    /// Same as the keyboard form: both default and current value are the empty string.
    /// </summary>
    protected internal SettingGamepad(InputComponent.Button inputButton, string name) : this(inputButton, name, "") {}
}
