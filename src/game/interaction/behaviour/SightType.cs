namespace game.interaction.behaviour
{
    public enum SightType
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}
