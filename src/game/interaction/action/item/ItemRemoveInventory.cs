/*
 * Lowers the inventory count of one item by Quantity. It refreshes the HUD for an equipped item
 * and unequips the hero's primary item once its count reaches zero.
 */
using game.actor;
using game.camera;
using game.component;
using game.item.equip;
using game.level;
using game.persistence;
using game.ui;

using game.xml;

namespace game.interaction.action.item;

public class ItemRemoveInventory : InteractionAction
{
    public string Id;
    public int Quantity;

    public ItemRemoveInventory() : base(InteractionActionType.ITEM_REMOVE_INVENTORY)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Passing -Quantity makes ChangeItem subtract, so a Quantity of 2 changes the count by -2.
        game.item.Item item = PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(Id, -Quantity);
        if (item is EquipItem && ((EquipItem)item).IsEquiped)
            UiComponent.Instance.GetHud().UpdateItemHud();
        // When the last unit of the hero's primary item is gone, the slot is cleared first and
        // then the current map is told about the unequip.
        if (item != null && item.Count == 0 &&
            item == InteractivesComponent.Instance.GetHero(true).PrimaryEquipedItem)
        {
            InteractivesComponent.Instance.GetHero(true).PrimaryEquipedItem = null;
            LevelComponent.Instance.CurrentMap.OnItemUnequip(InteractivesComponent.Instance.GetHero(true), null);
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Quantity = node.GetIntAttribute("quantity");
    }
}
