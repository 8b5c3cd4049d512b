using Microsoft.Xna.Framework.Input;

namespace game.input
{
    public class KeyEvent
    {
        public Keys Key;
        public bool Pressed;
        public bool LongPressed;
        public bool Released;
        public bool AutoRepeat;
        public bool ShiftDown;
        public bool CtrlDown;
        public bool AltDown;
        public bool Consumed;
    }
}
