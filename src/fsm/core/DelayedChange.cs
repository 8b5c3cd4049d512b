/*
 * Ends a change by itself after a fixed delay. Each update while running subtracts the elapsed
 * time, and once the remainder reaches zero or below it triggers the end transition.
 */
using game.logger;

namespace game.fsm.core;

public class DelayedChange : Change
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(DelayedChange));

    private readonly int initialDelayTime;

    private int remainingDelayTime;

    public DelayedChange(StateMachine parentStateMachine, ITransition initialTransition,
        ChangeCallback initialTransitionCallback, ITransition endTransition, ChangeCallback endTransitionCallback,
        int delayTime) : base(parentStateMachine, initialTransition, initialTransitionCallback, endTransition,
        endTransitionCallback)
    {
        initialDelayTime = delayTime;
        remainingDelayTime = initialDelayTime;
    }

    public override void Update(int elapsedMilliseconds)
    {
        base.Update(elapsedMilliseconds);
        if (IsRunning())
        {
            remainingDelayTime -= elapsedMilliseconds;
            // Example: a delay of 500 with updates of 200 leaves 300, 100, then -100, so the third
            // update triggers. A delay of zero or less triggers on the first running update.
            if (remainingDelayTime <= 0)
            {
                TriggerEndTransition();
            }
        }
    }
}
