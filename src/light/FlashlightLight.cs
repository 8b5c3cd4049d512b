using game.actor;
using game.item.equip;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.light;

/// <summary>
/// The light cone of the hero's flashlight or lantern. Its texture (the cone turned to the hero's orientation) and its
/// offsets come from the item's texture pack, chosen by the hero; the cone goes dark when the item has no power left.
/// </summary>
public class FlashlightLight : Light
{
    public static readonly Color FLASHLIGHT_COLOR = Color.White;

    private readonly Flashlight _flashlight;

    public FlashlightLight(Actor parent, Flashlight flashlight) : base(parent)
    {
        _flashlight = flashlight;

        Id = "light_flashlight_" + parent.Id;
        Color = FLASHLIGHT_COLOR;
        if (flashlight.TexturePackLibrary.TryGetValue(string.Format(flashlight.TexturePackName, "walk"), out TexturePack pack))
        {
            UseTexture(pack.OrientationTextures[parent.CurrentOrientation][0]);
        }
    }

    public override void Update(int elapsedMilliseconds)
    {
        Color color = _flashlight.power > 0 ? FLASHLIGHT_COLOR : Color.Black;
        if (Color != color)
        {
            Color = color;
        }

        base.Update(elapsedMilliseconds);
    }

    public override void UseTexture(Texture texture)
    {
        base.UseTexture(texture);
        if (texture != null)
        {
            Width = texture.Width;
            Height = texture.Height;
            NeedQuadPositionUpdate = true;
        }
    }

    public override void CalculatePosition()
    {
        // the cone is placed like the hero's own sprite: at the hero position plus the pack offsets (OffsetX/OffsetY)
        X = ParentActor.X;
        Y = ParentActor.Y;
    }
}
