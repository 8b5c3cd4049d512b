/*
 * Base for callbacks run by TimerComponent: Done makes the timer remove it, and Local makes Reset
 * remove it.
 */
namespace game.timer;

public abstract class UpdatableCallback
{
    private bool _done;
    private readonly bool _local;

    public UpdatableCallback(bool local)
    {
        _done = false;
        _local = local;
    }

    public abstract void Execute();

    public bool Done
    {
        get => _done;
        set => _done = value;
    }

    public bool Local => _local;

    public abstract void Update(int elapsedMilliseconds);
}
