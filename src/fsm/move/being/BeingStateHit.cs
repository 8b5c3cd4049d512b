/*
 * Hit state: on entry it shows the hit pack tinted red, it drops walk input while it lasts, and on
 * exit it resets the tint to white. HitChange holds it for a fixed delay before STOP.
 */
using System;
using game.actor;
using game.fsm.core;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.fsm.move.being;

public class BeingStateHit : BeingState
{
    public BeingStateHit(BeingStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool OnEntry(IState previousState)
    {
        // Base entry runs first so the texture pack is set before tinting; if it returns false the
        // tint is skipped and false is returned.
        if (base.OnEntry(previousState))
        {
            // Exceptions from tinting are swallowed so entry still reports success.
            try
            {
                Parent.Color = Color.Red;
                Parent.ForceQuadColorUpdate();
            }
            catch (Exception)
            {
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// Beings that are not FightingBeing fall back to the still pack.
    /// </summary>
    public override TexturePack TexturePack => Parent is FightingBeing fightingBeing ? fightingBeing.HitTexturePack : base.TexturePack;

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (Parent.NextWalkAction != null)
        {
            Parent.NextWalkAction = null;
        }

        HandleMoveVectors(elapsedMilliseconds);

        return base.OnUpdate(elapsedMilliseconds);
    }

    public override bool OnExit(IState nextState)
    {
        // The reset is not wrapped in try, so exceptions here propagate out of OnExit.
        Parent.Color = Color.White;
        Parent.ForceQuadColorUpdate();
        return base.OnExit(nextState);
    }
}
