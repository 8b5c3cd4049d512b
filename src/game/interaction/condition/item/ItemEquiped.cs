/*
 * Checks what the hero has equipped. Two reserved ids, no_item and lighting_item, test the hero
 * directly; any other id is looked up in the persisted inventory.
 */
using game.actor;
using game.component;
using game.item;
using game.item.equip;
using game.persistence;
using game.xml;
namespace game.interaction.condition.item
{
	public class ItemEquiped : Condition
	{
		public static readonly string LIGHTING_ITEM = "lighting_item";
		public static readonly string NO_ITEM = "no_item";
		public string id;

		public ItemEquiped() : base(ConditionType.ITEM_EQUIPED)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			if (NO_ITEM == id)
			{
				var hero = InteractivesComponent.Instance.GetHero(true);
				// Passes when the hero exists and has no primary equipped item.
				return hero != null && hero.PrimaryEquipedItem == null;
			}
			else if (LIGHTING_ITEM == id)
			{
				var hero = InteractivesComponent.Instance.GetHero(true);
				// Passes if either a flashlight or a glowstick is equipped.
				return hero != null && (hero.FlashlightEquipped || hero.GlowstickEquipped);
			}

			var item = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(id);
			
			// A missing item, or one that is not an EquipItem, fails.
			return item is EquipItem equipItem && equipItem.IsEquiped;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			id = node.GetAttribute(Interaction.ID);
		}
	}
}
