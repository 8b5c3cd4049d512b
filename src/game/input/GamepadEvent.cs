namespace game.input
{
    public class GamepadEvent
    {
        public GamepadButton Button;
        public int GamepadIndex;
        public bool Pressed;
        public bool LongPressed;
        public bool Released;
        public bool AutoRepeat;
    }
}
