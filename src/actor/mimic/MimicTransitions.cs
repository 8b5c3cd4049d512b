using game.fsm.core;

namespace game.actor.mimic
{
    public class MimicTransitions : Transitions
    {
        public static readonly MimicTransition ATTACK = new MimicTransition("attack");
        public static readonly MimicTransition SEARCH = new MimicTransition("search");
        public static readonly MimicTransition DIE = new MimicTransition("die");
    }
}
