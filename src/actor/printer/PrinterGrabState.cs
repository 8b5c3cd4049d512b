using game.fsm.core;
using game.logger;

namespace game.actor.printer
{
    /// <summary>
    /// Base of the printer grab states: gives the printer and its grab state machine, and calls
    /// <see cref="OnNewFrame"/> each time the printer animation shows another frame.
    /// </summary>
    public abstract class PrinterGrabState : State
    {
        /// <summary>
        /// Distance (in pixels, one tile) from the printer center where the grabbed hero is held and released.
        /// </summary>
        public const int GrabDragDistance = 32;

        private int _lastFrame = -1;

        protected PrinterGrabState(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        protected Printer Parent => PrinterGrabStateMachine.Parent;

        public PrinterGrabStateMachine PrinterGrabStateMachine => (PrinterGrabStateMachine) StateMachine;

        public override bool OnEntry(IState previousState)
        {
            _lastFrame = Parent.CurrentFrame;
            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.CurrentFrame != _lastFrame)
            {
                _lastFrame = Parent.CurrentFrame;
                OnNewFrame();
            }

            return base.OnUpdate(elapsedMilliseconds);
        }

        protected virtual void OnNewFrame()
        {
        }
    }
}
