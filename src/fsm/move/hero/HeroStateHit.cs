/*
 * Hit state drawn with the hit textures: it tints the hero red after a successful entry, discards
 * queued walk actions while active, and restores white on exit.
 */
using System;
using Microsoft.Xna.Framework;
using game.fsm.core;
using game.sprite;
using game.texture;

namespace game.fsm.move.hero
{
    public class HeroStateHit : HeroState
    {
        public HeroStateHit(HeroStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            if (base.OnEntry(previousState))
            {
                // Any exception from tinting is swallowed, so entry still reports success.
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

        public override TexturePack TexturePack => Parent.HitTexturePack;

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.NextWalkAction != null)
            {
                // Walks queued during the hit are dropped, so they are not carried out afterward.
                Parent.NextWalkAction = null;
            }
            HandleMoveVectors(elapsedMilliseconds);
            // The base update is not run, and the result is always false.
            return false;
        }

        public override bool OnExit(IState nextState)
        {
            Parent.Color = Color.White;
            Parent.ForceQuadColorUpdate();
            return base.OnExit(nextState);
        }
    }
}
