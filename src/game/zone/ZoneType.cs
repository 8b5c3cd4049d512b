namespace game.zone
{
    public enum ZoneType
    {
        NONE,
        SOLID,
        COLLIDE,
        HIT,
        DEFENSE
    }
}
