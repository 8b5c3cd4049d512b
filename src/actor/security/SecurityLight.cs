/*
 * Single-tile light whose point position, counted in 32-pixel tiles, sets its pixel position. Its
 * color shows its role: green when attacking, otherwise red when IsSpot and yellow when not.
 */
namespace game.actor.security;

using light;
using texture;
using Microsoft.Xna.Framework;

public class SecurityLight : Light
{
    private static Color GREEN = new(0, 153, 0);
    private static Color RED = new(153, 0, 0);
    private static Color YELLOW = new(153, 153, 0);

    private int _pointPositionX;
    private int _pointPositionY;

    private bool _spot;
    private bool _attack;

    public SecurityLight(Actor actor, int width = 32, int height = 32) : base(actor)
    {
        Texture tex = TextureManager.Instance.GetTexture("tile_1x1");
        Color = GREEN;
        HorizontalAlignCenter = true;
        VerticalAlignMiddle = true;
        Width = width;
        Height = height;
        // Starts off and green until its owner switches it on and sets its role.
        On = false;
        Texture = tex;
    }

    protected virtual void UpdateColor()
    {
        Color = _attack ? GREEN : _spot ? RED : YELLOW;
    }

    /// <summary>
    /// Does nothing, so the light's position comes only from the point-position setters; point (3,
    /// 2) puts it at (96, 64).
    /// </summary>
    public override void CalculatePosition()
    {
    }

    #region properties

    public virtual int PointPositionX
    {
        get => _pointPositionX;
        set
        {
            _pointPositionX = value;
            X = value * 32;
        }
    }

    public virtual int PointPositionY
    {
        get => _pointPositionY;
        set
        {
            _pointPositionY = value;
            Y = value * 32;
        }
    }

    public bool IsSpot
    {
        get => _spot;
        set
        {
            _spot = value;
            // Each change of either flag recomputes the color at once.
            UpdateColor();
        }
    }

    public bool IsAttack
    {
        get => _attack;
        set
        {
            _attack = value;
            UpdateColor();
        }
    }

    #endregion
}
