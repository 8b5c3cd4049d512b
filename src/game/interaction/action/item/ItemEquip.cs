/*
 * Makes an inventory item the hero's primary equipped item when it is owned and not yet equipped,
 * then resolves the base action.
 */
using game.actor;
using game.camera;
using game.component;
using game.item;
using game.item.equip;
using game.persistence;

using game.xml;

namespace game.interaction.action.item;

public class ItemEquip : InteractionAction
{
    public string Id;

    public ItemEquip() : base(InteractionActionType.ITEM_EQUIP)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Item item = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(Id);
        // The item must exist, have a count above zero, be an EquipItem and not already be
        // equipped; otherwise the hero is left unchanged.
        if (item != null && item.Count > 0 && (item is EquipItem && !((EquipItem)item).IsEquiped))
            InteractivesComponent.Instance.GetHero(true).PrimaryEquipedItem = (EquipItem)item;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
