/*
 * Gives a map tile a collision mask: a texture name maps to a mask type, and each known type adds
 * one zone to a zone set anchored at the tile's pixel position.
 */
using game.sprite;
using game.zone;

namespace game.tile;

public class MaskTile : Sprite
{
    private MaskType _maskType;
    private readonly Zones _zones;

    public MaskTile(int tileX, int tileY, TileGrid parentGrid)
        : base(tileX, tileY, null, parentGrid)
    {
        // Tiles are 32 pixels square here, so tile (3, 2) anchors its zones at (96, 64).
        _zones = new Zones(tileX * 32, tileY * 32);
    }

    public void SetMaskType(string textureName)
    {
        SetMaskType(ConvertMaskType(textureName));
    }

    /// <summary>
    /// Unknown texture names arrive as null and change nothing. Each non-null call adds another
    /// zone, so repeated calls stack zones.
    /// </summary>
    public void SetMaskType(MaskType? maskType)
    {
        if (maskType != null)
        {
            _maskType = (MaskType) maskType;

            switch (_maskType)
            {
                case MaskType.BLOCK:
                    _zones.Add(new TileZone(0, 0, 1, 1));
                    break;
                case MaskType.BLOCK_DOWN:
                    _zones.Add(new SquareZone(0, 0, 32, 16));
                    break;
            }
        }
    }
    
    public MaskType? ConvertMaskType(string textureName)
    {
        if ("mask_block_full" == textureName)
        {
            return MaskType.BLOCK;
        } 
        if ("mask_block_half_down" == textureName)
        {
            return MaskType.BLOCK_DOWN;
        }
        return null;
    }

    public Zones Zones => _zones;

    public MaskType MaskType => _maskType;
}
