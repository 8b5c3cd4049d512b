/*
 * Blocked state: each update discards any queued walk action and does not advance movement.
 */
using game.fsm.core;

namespace game.fsm.move.actor;

public class ActorStateBlocked : ActorState
{
    public ActorStateBlocked(ActorStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        return true;
    }
}
