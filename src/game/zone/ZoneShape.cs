namespace game.zone
{
    public enum ZoneShape
    {
        CIRCLE,
        SQUARE,
        TILE,
        TRIANGLE
    }
}
