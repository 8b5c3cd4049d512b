/*
 * A single 64×64 inventory cell. Its parent InventoryItemContent builds it for one slot and
 * replaces it on every redraw. A filled cell stacks a normal cell image, a selected cell image,
 * the centred item texture and a count label. An empty cell has only a plain cell image aligned to
 * the bottom. A mouse press selects this slot through the parent and then validates the item on
 * the Inventory. The parent sets index, lastColumn and lastRow after construction.
 */
using game.font;
using game.input;
using game.item;
using game.logger;
using game.sound;
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class InventoryItemItem : UiItem
    {
        private static readonly int DEFAULT_Z = 1;

        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryItemItem));

        protected internal static readonly int ITEM_WIDTH = 64;
        protected internal static readonly int ITEM_HEIGHT = 64;

        private static readonly int COUNT_HEIGHT = 17;

        private readonly InventoryItemContent itemInventoryContent;
        private readonly Image itemContainerImage;
        private readonly Image itemOnContainerImage;
        private readonly BitmapFontData textBitmapFontData;
        private readonly Label textCount;
        private readonly item.Item item;
        private readonly Image itemImage;
        private Color textCountColor;
        private bool selected;
        /// <summary>
        /// Slot position 0..7 on the current page. The mouse handler uses it to select this cell.
        /// </summary>
        public int index;
        public bool lastColumn;
        public bool lastRow;
        private TextureAtlas _textureAtlas;

        public InventoryItemItem(InventoryItemContent itemInventoryContent, item.Item item, int x, int y, int z)
            : base("inventory-item", x, y, z, ITEM_WIDTH, ITEM_HEIGHT)
        {
            this.itemInventoryContent = itemInventoryContent;

            textBitmapFontData = BitmapFontsManager.Instance.GetFont();
            textCountColor = new Color();

            this.item = item;


            if (item != null)
            {
                // The unselected cell is drawn 2 pixels up, and the item texture is centred on it.
                itemContainerImage = new Image("cell-" + Id,
                    TextureManager.Instance.GetTexture("ui_inventory2_cell"), 0, 2, DEFAULT_Z);
                AddChildComponent(itemContainerImage);

                itemOnContainerImage = new Image("cell-selected-" + Id,
                    TextureManager.Instance.GetTexture("ui_inventory2_cell_selected"),
                    0, 0, DEFAULT_Z);
                AddChildComponent(itemOnContainerImage);

                itemImage = new Image("item-" + Id, item.Texture, 0, 0, DEFAULT_Z);
                itemImage.X = (ITEM_WIDTH - itemImage.Width) / 2;
                // Vertical centring is measured from the cell image's Y (2), so the item matches
                // the unselected cell and not the whole 64-pixel box.
                itemImage.Y = (itemContainerImage.Y) + (itemContainerImage.Height - itemImage.Height) / 2;
                AddChildComponent(itemImage);


                textCount = new Label("text-count-" + Id, textBitmapFontData, "", 0, 0, DEFAULT_Z);
                textCount.ColorSet(Gray, false);
                textCount.Shadowed = false;
                AddChildComponent(textCount);
            }
            else
            {
                itemContainerImage = new Image("cell-empty-" + Id,
                    TextureManager.Instance.GetTexture("ui_inventory2_cell"), 0, 0, DEFAULT_Z);
                itemContainerImage.Y = Height - itemContainerImage.Height;
                AddChildComponent(itemContainerImage);

                itemImage = null;
                textCount = null;
                // Empty cells leave these null. SetItemState and UpdateText check item first, so
                // they never touch them.
                itemOnContainerImage = null;
            }

            MouseListener = new MouseAdapter()
            {
                MousePressedAction = (evnt) =>
                {
                    // Clicks are ignored while the pointer is over a menu, so a press on a menu
                    // doesn't select the cell underneath.
                    if (!itemInventoryContent.Inventory.IsMouseOverMenu())
                    {
                        itemInventoryContent.SelectItemIndex(index);
                        itemInventoryContent.Inventory.ValidateItem(this, false);
                    }
                }
            };
            UpdateGeometry(0);
            // The cell starts hidden, and DisplayItems makes it visible after it is created.
            Visible = false;
        }

        public override void Display()
        {
            base.Display();
            Inputable = true;
        }

        public override void Hide()
        {
            Inputable = false;
            base.Hide();
        }

        /// <summary>
        /// Empty cells ignore this call. The switch sound plays only on a change from unselected to
        /// selected, and the selected and normal cell images are swapped so that only one shows.
        /// </summary>
        public void SetItemState(bool selected)
        {
            if (this.item != null)
            {
                if (selected != this.selected)
                {
                    if (selected)
                    {
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
                    }
                }

                this.selected = selected;

                if (this.itemOnContainerImage != null)
                {
                    this.itemOnContainerImage.Visible = selected;
                }

                if (this.itemContainerImage != null)
                {
                    this.itemContainerImage.Visible = !selected;
                }
            }
        }

        /// <summary>
        /// Must run after construction, which DisplayItems does. The count is hidden for items
        /// whose MaxCount is 1. The label is right-aligned 6 pixels from the edge, so a 20-pixel
        /// label gets X = 64 − 20 − 6 = 38.
        /// </summary>
        public void UpdateText()
        {
            if (this.item != null)
            {
                Updatable = false;

                textCount.Visible = this.item.MaxCount != 1;
                textCount.Text = item.GetStringCount();
                textCount.UpdateGeometry(0);
                textCount.X = Width - textCount.Width - 6;
                textCount.Y = 2;
                textCount.UpdatePosition(0);

                Updatable = true;
            }
        }

        public item.Item Item
        {
            get { return item; }
        }

        public override TextureAtlas TextureAtlas
        {
            get { return UiComponent.UiAtlas; }
        }
    }
}
