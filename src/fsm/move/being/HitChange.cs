/*
 * Change that enters the hit state and, through DelayedChange, triggers STOP once delayTime has
 * elapsed while running.
 */
using game.action;
using game.actor;
using game.fsm.core;
using game.fsm.move.actor;

namespace game.fsm.move.being;

public class HitChange : DelayedChange
{
    public HitChange(Being being, int delayTime) : base(being.ActorStateMachine, BeingTransitions.HIT, null,
        ActorTransitions.STOP, null, delayTime)
    {
    }
}
