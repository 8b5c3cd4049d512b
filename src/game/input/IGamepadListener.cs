namespace game.input
{
    public interface IGamepadListener
    {
        void ButtonPressed(GamepadEvent gamepadEvent);

        void ButtonLongPressed(GamepadEvent gamepadEvent);

        void ButtonReleased(GamepadEvent gamepadEvent);
    }
}
