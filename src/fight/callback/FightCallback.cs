/*
 * Base hooks for damage, kill and heal events; each returns true unless a subclass overrides it.
 */
using game.actor;

namespace game.fight.callback
{
    public abstract class FightCallback
    {
        public virtual  bool OnDamage(Actor source, Being target, int amount)
        {
            return true;
        }

        public virtual bool OnKill(Actor source, Being target, int amount)
        {
            return true;
        }

        public virtual bool OnHeal(Actor source, Being target, int amount)
        {
            return true;
        }
    }
}
