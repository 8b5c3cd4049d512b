namespace game.fx
{
    public enum ActorFxType
    {
        BLINK,
        COLOR_CHANGE,
        MOVE,
        PULSE
    }
}
