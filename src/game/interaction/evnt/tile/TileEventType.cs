namespace game.interaction.evnt.tile
{
    public enum TileEventType
    {
        ON_ACTIVATE,
        ON_DISABLE,
        ON_ENABLE,
        ON_ENTER,
        ON_INIT,
        ON_JAVA_EVENT,
        ON_LEAVE,
        ON_MOVE_END,
        ON_MOVE_START,
        ON_PUSH_END,
        ON_PUSH_START,
        ON_REMOVE,
        ON_STATE_CHANGE
    }
}
