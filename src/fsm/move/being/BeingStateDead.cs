/*
 * Dead state: it shows the fighting being's dead pack, drops walk input and still applies
 * movement.
 */
using game.actor;
using game.texture;

namespace game.fsm.move.being;

public class BeingStateDead : BeingState
{
    public BeingStateDead(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    /// <summary>
    /// The cast is unchecked, so only FightingBeing parents may enter this state; BeingStateHit
    /// tests with is instead.
    /// </summary>
    public override TexturePack TexturePack => ((FightingBeing)Parent).DeadTexturePack;

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        HandleMoveVectors(elapsedMilliseconds);

        return base.OnUpdate(elapsedMilliseconds);
    }
}
