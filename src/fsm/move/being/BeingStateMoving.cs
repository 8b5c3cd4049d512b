/*
 * Being version of moving that shows the walking pack and pairs entry with exit: entry turns
 * PixelPerfect off and starts the walking sound, and exit turns PixelPerfect on and stops the
 * sound. Each update consumes the queued walk action, or with none queued clears the current one
 * and triggers STOP.
 */
using game.action;
using game.actor;
using game.fsm.core;
using game.fsm.move.actor;
using game.texture;

namespace game.fsm.move.being;

public class BeingStateMoving : BeingState
{
    public BeingStateMoving(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnEntry(IState previousState)
    {
        Parent.PixelPerfect = false;
        ((BeingStateMachine)StateMachine).PlayWalkingSound();
        return base.OnEntry(previousState);
    }


    public override TexturePack TexturePack => Parent.WalkingTexturePack;

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        // Unlike BeingStateIdle, a queued DummyAction is accepted here as the current walk action.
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

    public override bool OnExit(IState nextState)
    {
        // Unlike ActorStateMoving, exit does not call ResetStopAnimation.
        Parent.PixelPerfect = true;
        ((BeingStateMachine)StateMachine).StopWalkingSound();
        return base.OnExit(nextState);
    }
}
