/*
 * Changes the stored inventory count of one item by Quantity through the inventory persistence
 * manager, then resolves the base action.
 */
using game.actor;
using game.camera;
using game.item.equip;
using game.persistence;
using game.ui;

using game.xml;

namespace game.interaction.action.item;

public class ItemAddInventory : InteractionAction
{
    public string Id;
    public int Quantity;

    public ItemAddInventory() : base(InteractionActionType.ITEM_ADD_INVENTORY)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        game.item.Item item = PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(Id, Quantity);
        // The HUD item display is refreshed only when the changed item is an equipped EquipItem; a
        // null result fails the type test and is skipped.
        if (item is EquipItem && ((EquipItem)item).IsEquiped)
            UiComponent.Instance.GetHud().UpdateItemHud();
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Quantity = node.GetIntAttribute("quantity");
    }
}
