namespace game.interaction.behaviour
{
    public enum MoodType
    {
        FOE,
        FRIEND,
        OBJECT
    }
}
