using game.fsm.core;
using game.item;
using game.logger;
using game.persistence;
using game.sound;
using game.texture;
using game.ui;

namespace game.actor.revil
{
    /// <summary>
    /// The hero gave Revil a candy: one candy leaves the inventory and Revil eats it, leaving the hero alone meanwhile.
    /// </summary>
    public class RevilStateEating : RevilState
    {
        public RevilStateEating(RevilStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
            texturePack = TexturePackManager.Instance.GetTexturePackForActor("revil_eat", Parent);
            sound = SoundMusicComponent.Instance.GetSound("revil eat");
            duration = 10000;
        }

        public override bool OnEntry(IState previousState)
        {
            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(ItemManager.CANDY, -1);
            UiComponent.Instance.HideCurrentComponent();

            return base.OnEntry(previousState);
        }
    }
}
