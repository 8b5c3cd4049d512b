/*
 * Hero state used while changing items; it adds nothing to HeroState.
 */
using game.fsm.core;

namespace game.fsm.move.hero
{
    public class HeroStateChangingItem : HeroState
    {
        public HeroStateChangingItem(HeroStateMachine stateMachine) : base(stateMachine)
        {
        }
    }
}
