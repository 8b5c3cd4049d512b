/*
 * Reacts to hits and kills like the custom callback: a damaged being gets a hit change and a
 * killed one gets the die transition. The difference is that the hit stall time comes from the
 * weapon on each hit.
 */
using game.actor;
using game.fight.weapon;
using game.fsm.move.being;

namespace game.fight.callback
{
    public class DefaultFightCallback : FightCallback
    {
        protected readonly Weapon weapon;

        public DefaultFightCallback(Weapon weapon)
        {
            this.weapon = weapon;
        }

        public override bool OnDamage(Actor source, Being target, int amount)
        {
            // HitStallTime is read at hit time, so a later change on the weapon still applies.
            target.ActorStateMachine.TriggerChange(new HitChange(target, weapon.HitStallTime));
            return base.OnDamage(source, target, amount);
        }

        public override bool OnKill(Actor source, Being target, int amount)
        {
            target.ActorStateMachine.TriggerTransition(BeingTransitions.DIE);
            return base.OnKill(source, target, amount);
        }
    }
}
