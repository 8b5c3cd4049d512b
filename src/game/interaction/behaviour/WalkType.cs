namespace game.interaction.behaviour
{
    public enum WalkType
    {
        STILL,
        INPUT,
        LOOK,
        WALK_AROUND,
        WALK_PATH,
        WALK_RANDOM
    }
}
