/*
 * Swimming hit state. On entry, if the base entry succeeds, it tints the hero red, and on exit it
 * resets the tint to white. While hit, queued walk actions are thrown away and only existing move
 * vectors are applied.
 */
using game.fsm.core;
using game.fsm.move.being;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.fsm.move.hero
{
    public class HeroStateSwimmingHit : HeroStateSwimming
    {
        public HeroStateSwimmingHit(BeingStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            if (base.OnEntry(previousState))
            {
                // Any exception from the tint is swallowed, so entry still returns true.
                try
                {
                    Parent.Color = Color.Red;
                    Parent.ForceQuadColorUpdate();
                }
                catch (System.Exception)
                {
                }

                return true;
            }

            return false;
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.SwimmingHitTexturePack;
            }
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.NextWalkAction != null)
            {
                Parent.NextWalkAction = null;
            }

            HandleMoveVectors(elapsedMilliseconds);

            return false;
        }


        public override bool OnExit(IState nextState)
        {
            // The colour is reset on every exit, even when the red tint was never applied.
            Parent.Color = Color.White;
            Parent.ForceQuadColorUpdate();

            return base.OnExit(nextState);
        }
    }

}
