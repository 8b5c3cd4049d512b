/*
 * Attacking state: it drops queued walk input, updates the weapon captured on entry and keeps
 * applying movement.
 */
using game.fight.weapon;
using game.fsm.core;

namespace game.fsm.move.being;

public class BeingStateAttacking : BeingState
{
    protected Weapon weapon = null;

    public BeingStateAttacking(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        weapon.Update(elapsedMilliseconds);

        HandleMoveVectors(elapsedMilliseconds);

        return false;
    }

    public override bool OnEntry(IState previousState)
    {
        // The weapon is read on entry, so it must be set before ATTACK; OnUpdate uses it without a
        // null check.
        weapon = Parent.Weapon;
        return base.OnEntry(previousState);
    }

    public override bool OnExit(IState nextState)
    {
        Parent.ResetStopAnimation();
        return base.OnExit(nextState);
    }
}
