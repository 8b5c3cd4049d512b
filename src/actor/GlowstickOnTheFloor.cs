/*
 * A glowstick lying on the floor, placed at pixel coordinates on a tile grid as a permanent,
 * enabled interactive actor. The private constructor builds a unique id, registers the sprite with
 * the tile layer and the interactive with the interactives component, and then sets position and
 * zones. The public constructors then either create a new glowstick light or take over an existing
 * light from its previous actor.
 */
using Microsoft.Xna.Framework;
using game.component;
using game.interactive;
using game.item;
using game.light;
using game.texture;
using game.tile;
using game.timer;

namespace game.actor
{
    public class GlowstickOnTheFloor : Actor
    {
        public static readonly string TEXTURE = "floor_glowstick_01";
        private GlowstickLight _glowstickLight;

        private static int _count;

        /// <summary>
        /// The id combines item name, game time and a static counter, so two glowsticks dropped in
        /// the same millisecond still differ. Tile coordinates are x/32 and y/32, so x = 70 gives
        /// tile 2.
        /// </summary>
        private GlowstickOnTheFloor(TileGrid grid, int x, int y) : base(ItemManager.GLOWSTICK + "_" + GameTimer.TotalMilliseconds + "_" + _count++, x / 32, y / 32)
        {
            Texture = TextureManager.Instance.GetTexture(TEXTURE);
            InteractiveObject = new InteractiveObject(this) { Permanent = true, Enabled = true };

            TileLayerComponent.Instance.AddSprite(grid, this);
            TileLayerComponent.Instance.InitTile(grid, this);
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
            InteractivesComponent.Instance.AddInteractive(InteractiveObject);
            InteractivesComponent.Instance.InitInteractive(InteractiveObject);

            SetPosition(x, y, true);
            InitTilePosition(TileX, TileY);
            SetPosition(x, y);
            InitZones();
        }

        public GlowstickOnTheFloor(TileGrid grid, int x, int y, Color lightColor) : this(grid, x, y)
        {
            _glowstickLight = LightComponent.Instance.CreateGlowstickLight(this, this.Id, lightColor);
        }

        public GlowstickOnTheFloor(TileGrid grid, int x, int y, GlowstickLight reuseLight) : this(grid, x, y)
        {
            if (reuseLight == null)
            {
                _glowstickLight = LightComponent.Instance.CreateGlowstickLight(this, this.Id);
            }
            else
            {
                // The reused light leaves its old parent's list before being re-parented, so no
                // two actors list it.
                reuseLight.ParentActor.Lights.Remove(reuseLight);

                //change id and parent
                reuseLight.Id = this.Id;
                this.Lights.Add(reuseLight);
                reuseLight.ParentActor = this;

                _glowstickLight = reuseLight;
            }

        }

        public GlowstickLight GlowstickLight
        {
            get { return _glowstickLight; }
            set { _glowstickLight = value; }
        }
    }
}
