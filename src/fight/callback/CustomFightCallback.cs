/*
 * Reacts to hits and kills through the target's state machine, using a hit stall time fixed when
 * the callback is created, then returns the base result.
 */
using game.actor;
using game.fsm.move.being;

namespace game.fight.callback
{
    public class CustomFightCallback : FightCallback
    {
        private int hitStallTime;

        public CustomFightCallback(int hitStallTime)
        {
            this.hitStallTime = hitStallTime;
        }

        public override bool OnDamage(Actor source, Being target, int amount)
        {
            // The hit change is triggered before the base call, so it happens whatever the base
            // returns.
            target.ActorStateMachine.TriggerChange(new HitChange(target, hitStallTime));
            return base.OnDamage(source, target, amount);
        }

        public override bool OnKill(Actor source, Being target, int amount)
        {
            target.ActorStateMachine.TriggerTransition(BeingTransitions.DIE);
            return base.OnKill(source, target, amount);
        }
    }
}
