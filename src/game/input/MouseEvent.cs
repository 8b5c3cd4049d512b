using Microsoft.Xna.Framework.Input;

namespace game.input
{
    public class MouseEvent
    {
        public MouseState MouseState;
        public int InputX;
        public int InputY;
        public int MoveXDiff;
        public int MoveYDiff;
        public int ScrollVDiff;
        public bool LeftButtonEvent;
        public bool RightButtonEvent;
        public bool MiddleButtonEvent;
        public bool LongPress;
        public bool MoveEvent;
        public bool ScrollEvent;
    }
}
