/*
 * A tab button with three images: on, off and hover. Exactly one of them is shown, based on the
 * selected and hovered flags. Its size comes from the "on" texture.
 */
using game.input;
using game.item;
using game.logger;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class InventoryTab : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryTab));
        private static readonly int DEFAULT_Z = 1;

        protected readonly Inventory inventory;
        private Image tabOnImage;
        private Image tabOffImage;
        private Image tabHoverImage;

        private bool selected;
        private bool hovered;

        public InventoryTab(string id, Inventory inventory, Texture tabOnTexture, Texture tabOffTexture,
            Texture tabHoverTexture, int x, int y, int z)
            : base(id, x, y, z, tabOnTexture.Width, tabOnTexture.Height)
        {
            this.inventory = inventory;

            tabOnImage = new Image("tab-on-" + Id, tabOnTexture, 0, 0, DEFAULT_Z);
            AddChildComponent(tabOnImage);
            // The "on" image shows at first, even though selected is false, until SetTabState or
            // SetHover calls UpdateTabState.
            tabOnImage.Visible = true;

            tabOffImage = new Image("tab-off-" + Id, tabOffTexture, 0, 0, DEFAULT_Z);
            AddChildComponent(tabOffImage);
            tabOffImage.Visible = false;

            tabHoverImage = new Image("tab-hover-" + Id, tabHoverTexture, 0, 0, DEFAULT_Z);
            AddChildComponent(tabHoverImage);
            tabHoverImage.Visible = false;

            Visible = true;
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


        public virtual void SetTabState(bool on)
        {
            selected = on;

            UpdateTabState();
        }

        public void SetHover(bool on)
        {
            hovered = on;

            UpdateTabState();
        }

        /// <summary>
        /// A selected tab shows the hover image while hovered and the "on" image otherwise. An
        /// unselected tab always shows the "off" image, even when hovered.
        /// </summary>
        public void UpdateTabState()
        {
            if (selected)
            {
                if (hovered)
                {
                    tabOnImage.Visible = false;
                    tabHoverImage.Visible = true;
                }
                else
                {
                    tabOnImage.Visible = true;
                    tabHoverImage.Visible = false;
                }

                tabOffImage.Visible = false;
            }
            else
            {
                tabOnImage.Visible = false;
                tabOffImage.Visible = true;
                tabHoverImage.Visible = false;
            }
        }

        public bool Selected
        {
            get { return selected; }
        }

        public override TextureAtlas TextureAtlas
        {
            get { return UiComponent.UiAtlas; }
        }
    }
}
