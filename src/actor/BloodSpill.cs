/*
 * Spawns a one-shot blood animation for a hit being. One of four packs is chosen at random, and
 * the sprite is placed at the centre of the being's first zone, moved one tile depending on the
 * hit direction and clamped to the grid. When the animation finishes, the sprite is moved from the
 * being's grid to the ground details grid of its layer.
 */
using game.component;
using game.sprite;
using game.tile;
using game.texture;
using game.timer;
using game.util;

namespace game.actor
{
    public class BloodSpill : AnimatedOrientedSprite
    {
        /// <summary>
        /// The four packs are looked up once, when the class is first used, and are shared by every
        /// spill.
        /// </summary>
        private static readonly TexturePack BloodSpill1TexturePack = TexturePackManager.Instance.GetTexturePack("hero_blood_01");
        private static readonly TexturePack BloodSpill2TexturePack = TexturePackManager.Instance.GetTexturePack("hero_blood_02");
        private static readonly TexturePack BloodSpill3TexturePack = TexturePackManager.Instance.GetTexturePack("hero_blood_03");
        private static readonly TexturePack BloodSpill4TexturePack = TexturePackManager.Instance.GetTexturePack("hero_blood_04");

        public BloodSpill(Being hitBeing, OrientationType hitOrientation) : base(0, 0, hitBeing.Z, 200)
        {
            Id = "bloodspill_" + GameTimer.TotalMilliseconds;
            // A result of 0 to 3 picks the pack. Any other result leaves no pack set.
            switch(RandomUtil.Random(4)) {
                case 0:
                    SetTexturePack(BloodSpill1TexturePack);
                    break;
                case 1:
                    SetTexturePack(BloodSpill2TexturePack);
                    break;
                case 2:
                    SetTexturePack(BloodSpill3TexturePack);
                    break;
                case 3:
                    SetTexturePack(BloodSpill4TexturePack);
                    break;
            }

            X = (float)hitBeing.Zones[0].CenterX;
            Y = (float)hitBeing.Zones[0].CenterY;

            TileX = Sprite.CalculateTileXFromDrawX(X);
            TileY = Sprite.CalculateTileYFromDrawY(Y);

            // A LEFT hit moves the tile index one lower in X, and a DOWN hit moves it one lower in
            // Y. Other orientations keep the tile under the zone centre.
            if (hitOrientation == OrientationType.LEFT)
            {
                TileX--;
            }
            else if (hitOrientation == OrientationType.DOWN)
            {
                TileY--;
            }

            // Keeps the tile inside the parent grid. On a grid 20 wide, -1 becomes 0 and 20
            // becomes 19.
            if (TileX < 0)
            {
                TileX = 0;
            }
            else if (TileX >= hitBeing.ParentGrid.Width)
            {
                TileX = hitBeing.ParentGrid.Width - 1;
            }

            if (TileY < 0)
            {
                TileY = 0;
            }
            else if (TileY >= hitBeing.ParentGrid.Height)
            {
                TileY = hitBeing.ParentGrid.Height - 1;
            }

            SetCurrentOrientation(hitOrientation);

            // Loop is off, so the animation plays once and UpdateOnFinishedAnimation can run.
            Loop = false;

            // Registration order: texture, grid membership, quad position, a zero-time update,
            // tile init and clipping. Animate is turned on last, so the animation starts only
            // after the sprite is fully registered.
            UseTexture();
            TileLayerComponent.Instance.AddSprite(hitBeing.ParentGrid, this);
            UpdateQuadPosition();
            Update(0);
            TileLayerComponent.Instance.InitTile(ParentGrid, this);
            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
            Animate = true;
        }

        public override void UpdateOnFinishedAnimation()
        {
            // Removes the sprite from its current grid before adding it to the layer's ground
            // details grid, so it sits in only one grid.
            TileGrid newParentGrid = ParentLayer.GroundDetailsGrid;
            TileLayerComponent.Instance.RemoveSprite(this);
            TileLayerComponent.Instance.AddSprite(newParentGrid, this);
        }

    }
}
