/*
 * Resting state of the grab machine: clears the hero's IsAttacked flag set by Grabbing and puts
 * the printer back on its still texture pack.
 */
using game.component;
using game.fsm.core;
using game.logger;
using game.texture;

namespace game.actor.printer
{
    public class PrinterGrabStateStop : PrinterGrabState
    {
        public PrinterGrabStateStop(PrinterGrabStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            InteractivesComponent.Instance.GetHero().IsAttacked = false;
            Parent.SetTexturePack(Parent.StillTexturePack);

            return base.OnEntry(previousState);
        }
    }
}
