namespace game.actor
{
    public enum ActorType
    {
        CHARACTER,
        CONTAINER,
        OBJECT
    }
}
