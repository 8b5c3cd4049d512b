/*
 * Being version of idle showing the still pack. It treats DummyAction like no action, so only a
 * real queued walk action triggers MOVE. Unlike ActorStateIdle, it does not align X and Y on
 * entry.
 */
using game.action;
using game.actor;
using game.fsm.move.actor;
using game.texture;

namespace game.fsm.move.being;

public class BeingStateIdle : BeingState
{
    public BeingStateIdle(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override TexturePack TexturePack => Parent.StillTexturePack;

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        // A queued DummyAction takes the else branch: movement is applied but the dummy stays
        // queued.
        if (Parent.NextWalkAction != null && Parent.NextWalkAction != GameAction.DummyAction)
        {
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
