/*
 * Empty inner area that a ninepatch box sizes and fills with children; it returns no texture
 * atlas.
 */
using game.texture;


namespace game.ui
{
    public class NinepatchContentItem : UiItem
    {
        public NinepatchContentItem(string id, int x, int y, int z, int width, int height) : base(id, x, y, z, width, height, 1, false)
        {
        }

        public override TextureAtlas TextureAtlas => null;
    }
}
