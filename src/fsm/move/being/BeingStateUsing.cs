/*
 * Using state: it discards queued walk input and, unlike the other being states shown, does not
 * apply movement while it lasts.
 */
using game.actor;

namespace game.fsm.move.being;

public class BeingStateUsing : BeingState
{
    public BeingStateUsing(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        return false;
    }
}
