/*
 * An abstract fighting being that handles any pending action on each Update. An activate-object
 * action becomes a weapon use, which triggers an attack change on the actor state machine. Any
 * other action is dropped.
 */
using game.action;
using game.fsm.move.being;

namespace game.actor
{
    public abstract class Foe : FightingBeing
    {
        public Foe(string id, int tileX, int tileY, float z) : base(id, tileX, tileY, z)
        {
        }

        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);
            UpdateAction(elapsedMilliseconds);
        }

        public override void UpdateAction(int elapsedMilliseconds)
        {
            if (pendingAction != null)
            {
                if ((object)pendingAction == (object)GameAction.ActivateObjectAction)
                {
                    UseWeapon();
                }

                pendingAction = null;
            }
        }

        public virtual bool UseWeapon()
        {
            ActorStateMachine.TriggerChange(new AttackChange(this));
            return true;
        }
    }
}
