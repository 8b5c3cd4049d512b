/*
 * Moving state: each update consumes the queued walk action as the current one and applies its
 * speed and orientation. With none queued it clears the current action and triggers STOP. Movement
 * is applied in both cases, including the update that stops.
 */
using game.fsm.core;

namespace game.fsm.move.actor;

public class ActorStateMoving : ActorState
{
    public ActorStateMoving(ActorStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        // The queue is emptied here, so NextWalkAction must be set again every update to keep
        // moving.
        if (Parent.NextWalkAction != null)
        {
            Parent.CurrentWalkAction = Parent.NextWalkAction;
            Parent.NextWalkAction = null;
            HandleMoveActionForMove(elapsedMilliseconds);
            HandleMoveActionForOrientation(elapsedMilliseconds);
        }
        else
        {
            Parent.CurrentWalkAction = null;
            StateMachine.TriggerTransition(ActorTransitions.STOP);
        }

        HandleMoveVectors(elapsedMilliseconds);

        return false;
    }

    public override bool OnEntry(IState previousState)
    {
        // PixelPerfect is off while moving and set back to true on exit, next to idle's coordinate
        // alignment on entry.
        Parent.PixelPerfect = false;
        Parent.Animate = true;
        return base.OnEntry(previousState);
    }

    public override bool OnExit(IState nextState)
    {
        Parent.PixelPerfect = true;
        Parent.ResetStopAnimation();
        return base.OnExit(nextState);
    }
}
