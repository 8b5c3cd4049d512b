using game.fsm.core;

namespace game.actor.revil
{
    public class RevilTransitions : Transitions
    {
        public static readonly RevilTransition IDLE = new RevilTransition("idle");
        public static readonly RevilTransition LAUGH = new RevilTransition("laugh");
        public static readonly RevilTransition EAT = new RevilTransition("eat");
    }
}
