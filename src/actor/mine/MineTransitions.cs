/*
 * MineTransitions holds the six shared triggers for MineStateMachine. Each state maps them
 * separately, so the same trigger can lead to different places: IDLE leads to idle from detect,
 * warn or exploding. DEACTIVATE enters the deactivating animation, while DEACTIVATED jumps
 * straight to the final state.
 */
using game.fsm.core;

namespace game.actor.mine
{
    public class MineTransitions : Transitions
    {
        public static readonly MineTransition IDLE = new MineTransition("idle");
        public static readonly MineTransition DETECT = new MineTransition("detect");
        public static readonly MineTransition WARN = new MineTransition("warn");
        public static readonly MineTransition EXPLODE = new MineTransition("explode");
        public static readonly MineTransition DEACTIVATE = new MineTransition("deactivate");
        public static readonly MineTransition DEACTIVATED = new MineTransition("deactivated");
    }
}
