/*
 * Final swimming death state. Each update throws away any queued walk action so input cannot move
 * the hero, while existing move vectors keep being applied. OnUpdate does not call the base, so
 * the expression offset is not refreshed here.
 */
using game.action;
using game.fsm.core;
using game.fsm.move.being;
using game.texture;

namespace game.fsm.move.hero
{
    public class HeroStateSwimmingDead : HeroStateSwimming
    {
        public HeroStateSwimmingDead(BeingStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.SwimmingDeathTexturePack;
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
    }

}
