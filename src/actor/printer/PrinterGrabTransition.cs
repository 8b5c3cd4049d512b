/*
 * Transition type for the printer grab state machine; its constructor only passes the name to the
 * base Transition.
 */
using System;
using game.fsm.core;
using game.fsm.move.actor;

namespace game.actor.printer
{
    public class PrinterGrabTransition : Transition
    {
        protected internal PrinterGrabTransition(String name) : base(name)
        {
        }
    }
}
