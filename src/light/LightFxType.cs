namespace game.light
{
    public enum LightFxType
    {
        BLINK,
        COLOR_CHANGE,
        MOVE,
        PULSE
    }
}
