namespace game.action
{
    public enum GameActionType
    {
        DUMMY,
        ACTIVATE_OBJECT,
        ACTIVATE_LONG_OBJECT,
        NEXT_OBJECT_1,
        PREVIOUS_OBJECT_1,
        WALK_UP,
        WALK_DOWN,
        WALK_LEFT,
        WALK_RIGHT,
        WALK_UP_LEFT,
        WALK_UP_RIGHT,
        WALK_DOWN_LEFT,
        WALK_DOWN_RIGHT
    }
}
