/*
 * Frozen state: queued walk actions are discarded, but unlike the blocked state the move vectors
 * are still applied each update.
 */
using game.fsm.core;

namespace game.fsm.move.actor;

public class ActorStateFrozen : ActorState
{
    public ActorStateFrozen(ActorStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        HandleMoveVectors(elapsedMilliseconds);

        return true;
    }
}
