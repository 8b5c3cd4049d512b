/*
 * Inventory item that can be worn. OnEquip and OnUnequip flip a flag and report the hero's actor
 * to the current map. The item offers a single EquipItemAction.
 */
using System.Collections.Generic;
using game.component;
using game.item.action;
using game.level;

namespace game.item.equip
{
    public class EquipItem : Item
    {
        private bool equiped = false;

        public EquipItem(int sortOrder, int maxCount) : base(ItemType.EQUIP, null, sortOrder, maxCount)
        {
        }

        public EquipItem(string className, int sortOrder, int maxCount) : base(ItemType.EQUIP, className, sortOrder, maxCount)
        {
        }

        /// <summary>
        /// The flag turns repeated calls into no-ops, so the map hears about an equip only once
        /// until OnUnequip runs, and the same holds the other way.
        /// </summary>
        public void OnEquip()
        {
            if (!equiped)
            {
                equiped = true;
                LevelComponent.Instance.CurrentMap.OnItemEquip(InteractivesComponent.Instance.GetHeroInteractive().Actor);
            }
        }

        public void OnUnequip()
        {
            if (equiped)
            {
                equiped = false;
                LevelComponent.Instance.CurrentMap.OnItemUnequip(InteractivesComponent.Instance.GetHeroInteractive().Actor);
            }
        }
        
        public override List<ItemAction> ItemActions
        {
            // Builds a new list and a new action on every read.
            get  { return new List<ItemAction> { new EquipItemAction(this) }; }
        }

        public bool IsEquiped { get { return equiped; } }
    }
}
