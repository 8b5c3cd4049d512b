/*
 * On entry one PEN item is taken from the persisted inventory, the mine is turned off, and the
 * deactivating animation plays once; when the animation finishes it triggers DEACTIVATED. The
 * death sound plays on the mine's Id channel.
 */
using game.fsm.core;
using game.item;
using game.logger;
using game.persistence;
using game.sound;
using game.timer;

namespace game.actor.mine
{
    public class MineStateDeactivating : MineState
    {
        public MineStateDeactivating(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            // The item is decremented on every entry into this state.
            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.PEN, -1);
            
            Parent.On = false;
            Parent.SetTexturePack(Parent.PackDeactivating);
            Parent.PlayAnimation(Parent.PackDeactivating, false, () => StateMachine.TriggerTransition(MineTransitions.DEACTIVATED));
            
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("mine death"), Parent, Parent.Id, 0, null);
            
            return base.OnEntry(previousState);
        }
    }
}
