/*
 * Static transition instances that PrinterGrabStateMachine links between its states and that the
 * states fire to advance.
 */
using game.fsm.core;
using game.fsm.move.actor;

namespace game.actor.printer
{
    public class PrinterGrabTransitions : Transitions
    {
        public static readonly PrinterGrabTransition STOP = new PrinterGrabTransition("stop");
        public static readonly PrinterGrabTransition IDLE = new PrinterGrabTransition("idle");
        public static readonly PrinterGrabTransition GRAB = new PrinterGrabTransition("grab");
        public static readonly PrinterGrabTransition NEEDLE = new PrinterGrabTransition("needle");
        /// <summary>
        /// ESCAPE skips Attack, leading from Needle directly to Release.
        /// </summary>
        public static readonly PrinterGrabTransition ESCAPE = new PrinterGrabTransition("escape");
        public static readonly PrinterGrabTransition ATTACK = new PrinterGrabTransition("attack");
        public static readonly PrinterGrabTransition RELEASE = new PrinterGrabTransition("release");
    }
}
