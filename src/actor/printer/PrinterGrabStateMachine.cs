/*
 * State machine for the printer's grab attack. It builds six states and links them in a cycle,
 * Stop to Idle to Grabbing to Needle to Attack to Release, with Release going back to Idle. STOP
 * is reachable from every state except Stop, and ESCAPE jumps from Needle to Release. It also
 * holds the data the states share: the grab zone and the two grab orientations that Grabbing
 * writes and later states read. Update calls the current state's OnUpdate after the base update.
 */
using System.Linq;
using game.fsm.core;
using game.logger;
using game.sprite;
using game.zone;

namespace game.actor.printer
{
    public class PrinterGrabStateMachine : StateMachine
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PrinterGrabStateMachine));

        private readonly Printer parent;

        /// <summary>
        /// The grab zone is the HIT zone of the left-facing still texture. If none exists it stays
        /// null, and Idle dereferences it each update.
        /// </summary>
        protected internal Zone grabZone;

        protected PrinterGrabStateStop stateStop;
        protected PrinterGrabStateIdle stateIdle;
        protected PrinterGrabStateGrabbing stateGrabbing;
        protected PrinterGrabStateNeedle stateNeedle;
        protected PrinterGrabStateAttack stateAttack;
        protected PrinterGrabStateRelease stateRelease;

        public PrinterGrabStateMachine(Printer parent) : this(parent, Logger)
        {
        }

        /// <summary>
        /// Written by Grabbing on entry and read by Grabbing's update, Needle and Release. Until
        /// the first grab they hold DOWN and LEFT.
        /// </summary>
        protected internal OrientationType grabVerticalOrientation = OrientationType.DOWN;
        protected internal OrientationType grabHorizontalOrientation = OrientationType.LEFT;

        public PrinterGrabStateMachine(Printer parent, Logger logger) : base(logger)
        {
            this.parent = parent;

            // init printer zone
            var grabZone = this.parent.StillTexturePack.OrientationZones[OrientationType.LEFT]
                .FirstOrDefault(zone => zone.ZoneType == ZoneType.HIT);
            if (grabZone != null)
            {
                this.grabZone = grabZone;
            }

            // CreateStates must run before InitStates, because the transition wiring refers to the
            // state fields it fills.
            CreateStates();
            InitStates();
        }

        public override bool CreateStates()
        {
            stateStop = new PrinterGrabStateStop(this, Logger);
            stateIdle = new PrinterGrabStateIdle(this, Logger);
            stateGrabbing = new PrinterGrabStateGrabbing(this, Logger);
            stateNeedle = new PrinterGrabStateNeedle(this, Logger);
            stateAttack = new PrinterGrabStateAttack(this, Logger);
            stateRelease = new PrinterGrabStateRelease(this, Logger);

            return true;
        }

        public override bool InitStates()
        {
            // Stop can only leave through IDLE. Release's OnExit schedules that transition 3
            // seconds later.
            AddState(stateStop, true)
                .SetTransition(PrinterGrabTransitions.IDLE, stateIdle);

            AddState(stateIdle)
                .SetTransition(PrinterGrabTransitions.GRAB, stateGrabbing)
                .SetTransition(PrinterGrabTransitions.STOP, stateStop);

            AddState(stateGrabbing)
                .SetTransition(PrinterGrabTransitions.NEEDLE, stateNeedle)
                .SetTransition(PrinterGrabTransitions.STOP, stateStop);

            // The needle state has the only branch in the cycle: ATTACK goes on to Attack, and
            // ESCAPE goes straight to Release.
            AddState(stateNeedle)
                .SetTransition(PrinterGrabTransitions.ATTACK, stateAttack)
                .SetTransition(PrinterGrabTransitions.ESCAPE, stateRelease)
                .SetTransition(PrinterGrabTransitions.STOP, stateStop);

            AddState(stateAttack)
                .SetTransition(PrinterGrabTransitions.RELEASE, stateRelease)
                .SetTransition(PrinterGrabTransitions.STOP, stateStop);

            // Release closes the cycle back to Idle, so a printer can grab again after letting go.
            AddState(stateRelease)
                .SetTransition(PrinterGrabTransitions.IDLE, stateIdle)
                .SetTransition(PrinterGrabTransitions.STOP, stateStop);
            
            return base.InitStates();
        }

        /// <summary>
        /// The explicit OnUpdate call is what runs the per-state logic, such as Idle's detection
        /// and Grabbing's drag.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            CurrentState.OnUpdate(elapsedMilliseconds);
        }

        public Printer Parent => parent;
    }
}
