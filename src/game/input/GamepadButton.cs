namespace game.input
{
    public enum GamepadButton
    {
        A,
        B,
        X,
        Y,
        LB,
        RB,
        LT,
        RT,
        Up,
        Down,
        Left,
        Right,
        Start,
        Select,
        LeftStick,
        RightStick,
        Nothing
    }
}
