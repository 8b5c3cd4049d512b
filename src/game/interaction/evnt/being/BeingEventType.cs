namespace game.interaction.evnt.being
{
    public enum BeingEventType
    {
        ON_DAMAGE,
        ON_HEAL,
        ON_BEFORE_DEATH,
        ON_DEATH
    }
}
