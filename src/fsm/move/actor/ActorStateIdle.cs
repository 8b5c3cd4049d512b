/*
 * Idle state that aligns the actor's coordinates on entry. On update it hands over to the moving
 * state as soon as a walk action is queued; otherwise it keeps applying movement.
 */
using game.fsm.core;
using game.util;

namespace game.fsm.move.actor;

public class ActorStateIdle : ActorState
{
    public ActorStateIdle(ActorStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnEntry(IState previousState)
    {
        // The helper is chosen by facing: CeilPositive when the orientation is negative,
        // FloorPositive otherwise. Y follows the same rule.
        Parent.X = Parent.XOrientation < 0 ? MathUtils.CeilPositive(Parent.X) : MathUtils.FloorPositive(Parent.X);
        Parent.Y = Parent.YOrientation < 0 ? MathUtils.CeilPositive(Parent.Y) : MathUtils.FloorPositive(Parent.Y);
        return base.OnEntry(previousState);
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            if (StateMachine.TriggerTransition(ActorTransitions.MOVE))
            {
                // The new state is updated in the same tick, so movement starts without waiting a
                // frame.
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
