/*
 * Queues the hero state machine's CHANGE_ITEM transition and attaches a callback that, on success,
 * toggles the hero's primary equipped item. The item is equipped only when it is not already
 * equipped and the hero's equipping is not blocked; otherwise the primary slot is cleared. Both
 * outcomes notify the current map and play the same switch sound, while failure only logs.
 */
using game.actor;
using game.callback;
using game.fsm.core;
using game.item.equip;
using game.level;
using game.logger;
using Logger = game.logger.Logger;

namespace game.fsm.move.hero
{
    public class ChangeEquipItemAction : StateAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ChangeEquipItemAction));

        public ChangeEquipItemAction(Hero hero, EquipItem equipItem) : base(hero.ActorStateMachine, HeroTransitions.CHANGE_ITEM, null)
        {
            // The base is given a null callback, and the inherited callback field is then set to
            // one holding this hero and item.
            callback = new InnerSuccessCallback(hero, equipItem);
        }

        private class InnerSuccessCallback : SimpleSuccessCallback
        {
            private Hero _hero;
            private EquipItem _equipItem;

            public InnerSuccessCallback(Hero hero, EquipItem equipItem)
            {
                _hero = hero;
                _equipItem = equipItem;
            }

            public override void OnSuccess()
            {
                // Choosing an item that is already equipped takes the else branch, so the same
                // action toggles it off.
                if (!_equipItem.IsEquiped && !_hero.ItemEquipBlocked)
                {
                    // Unequip previous and equip new
                    Logger.Debug("Equiping item success to {0} ", _equipItem);

                    _hero.PrimaryEquipedItem = _equipItem;
                    LevelComponent.Instance.CurrentMap.OnItemEquip(_hero);
                    sound.SoundMusicComponent.Instance.Play(sound.SoundMusicComponent.Instance.GetSound("fx_ui_switch"), null);
                }
                else
                {
                    // Unequip previous
                    Logger.Debug("Unequiping item success ( {0} )", _equipItem);

                    _hero.PrimaryEquipedItem = null;
                    LevelComponent.Instance.CurrentMap.OnItemUnequip(_hero);
                    sound.SoundMusicComponent.Instance.Play(sound.SoundMusicComponent.Instance.GetSound("fx_ui_switch"), null);
                }
            }

            public override void OnFailure()
            {
                Logger.Debug("Cannot change to item {0}", _equipItem);
            }
        }
    }
}
