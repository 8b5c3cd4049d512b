/*
 * Clears the hero's primary equipped item when the named inventory item exists, is owned and is
 * equipped, then resolves the base action.
 */
using game.actor;
using game.component;
using game.item.equip;
using game.persistence;

using game.xml;

namespace game.interaction.action.item;

public class ItemUnequip : InteractionAction
{
    public string Id;

    public ItemUnequip() : base(InteractionActionType.ITEM_UNEQUIP)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        game.item.Item item = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(Id);
        // Only IsEquiped is tested, not identity with PrimaryEquipedItem. A count of zero or an
        // item that is not an EquipItem leaves the hero unchanged.
        if (item != null && item.Count > 0 && (item is EquipItem && ((EquipItem)item).IsEquiped))
            InteractivesComponent.Instance.GetHero(true).PrimaryEquipedItem = null;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
