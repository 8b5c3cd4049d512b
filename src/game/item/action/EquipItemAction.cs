/*
 * Inventory action that equips or unequips one EquipItem on the hero. Its label follows the item's
 * IsEquiped state. It acts only when at least one item is owned, handing the item to the hero's
 * ChangeEquipItem and closing the current UI.
 */
using game.component;
using game.item.equip;
using game.text;
using game.ui;

namespace game.item.action {

    public class EquipItemAction : ItemAction {
    
        private readonly EquipItem _equipItem;

        public EquipItemAction(EquipItem equipItem) {
            this._equipItem = equipItem;
        }

        public override string Text {
            get {
                if (!_equipItem.IsEquiped) {
                    return TextManager.Instance.GetText("item.equip");
                }
                return TextManager.Instance.GetText("item.unequip");
            }
        }

        public override bool ExecuteAction() {
            // With a count of zero, nothing changes and the menu stays open.
            if (_equipItem.Count > 0) {
                InteractivesComponent.Instance.GetHero().ChangeEquipItem(_equipItem);
                UiComponent.Instance.HideCurrentComponent();
                return true;
            }
            return false;
        }
    }
}
