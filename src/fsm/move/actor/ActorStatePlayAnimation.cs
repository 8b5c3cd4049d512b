/*
 * Animation state built on the blocked state, but it overrides its update. A queued walk action
 * tries MOVE and, on success, runs the new state at once; otherwise movement is still applied.
 */
using game.fsm.core;

namespace game.fsm.move.actor;

public class ActorStatePlayAnimation : ActorStateBlocked
{
    public ActorStatePlayAnimation(ActorStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            // In the wiring shown, neither machine adds MOVE from this state, so this call fails
            // there.
            if (StateMachine.TriggerTransition(ActorTransitions.MOVE))
            {
                StateMachine.CurrentState.OnUpdate(elapsedMilliseconds);
            }
        }
        else
        {
            HandleMoveVectors(elapsedMilliseconds);
        }

        return false;
    }
}
