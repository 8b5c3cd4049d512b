using System.Collections.Generic;
using game.item;
using game.item.equip;

namespace game.persistence
{
    public interface IInventoryPersistenceManager
    {
        Item ChangeItem(Item item, int quantity);

        Item ChangeItem(string itemName, int quantity);

        int GetItemCount(string itemType);

        List<EquipItem> GetEquipItems(bool filterEmpty);

        Item GetItem(string itemType);

        bool FilterItem(List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes, bool sort);

        bool HasAllFamiliarItems();
    }
}
