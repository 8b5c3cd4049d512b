namespace game.fsm.core;

public enum ChangeState
{
    INIT,
    RUNNING,
    DONE,
    ERROR,
    INTERRUPTED
}
