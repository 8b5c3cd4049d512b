/*
 * Leaf interaction holding an item type and a quantity read from the type and quantity attributes;
 * its Resolve does nothing, and ContentContainer reads and lowers Quantity as items move into the
 * inventory.
 */
using game.actor;
using game.item;
using game.level;
using game.xml;

namespace game.interaction.item {
    public class ContentItem : Interaction {
        private string _itemType;
        private int _quantity;

        public ContentItem() : base(LevelParser.ContentItem) {
        }

        public string ItemType {
            get => _itemType;
            set => _itemType = value;
        }

        public int Quantity {
            get => _quantity;
            set => _quantity = value;
        }

        public override void Resolve(Actor activator, Actor activated) {
        }

        public override void ImportFromXmlAttributes(Xmlnode node) {
            _itemType = node.GetAttribute("type");
            _quantity = node.GetIntAttribute("quantity");
        }
    }
}
