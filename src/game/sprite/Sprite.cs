/*
 * Represents a textured quad placed in pixel space over a grid of 32-pixel tiles and defers its
 * recomputation. Setters for texture, position, color, flip and scale only raise dirty flags.
 * Update applies them in the order texture, position, color, z-order. The z-order comes from the
 * tile row and the vertical draw position, and a change to it marks the parent TileGrid for
 * re-sorting. Visibility or tile changes notify the TileLayerComponent singleton to refresh
 * clipping. CalculateDisplayed tests the cached draw rectangle against a camera frame.
 */
using System;
using Microsoft.Xna.Framework;
using game.component;
using game.logger;
using game.tile;
using game.texture;
using game.util;

namespace game.sprite;

public class Sprite : Quad
{
    /// <summary>
    /// Pixel size of one tile; every tile/pixel conversion below multiplies or divides by it.
    /// </summary>
    public const int UnitSize = 32;
    public const int UnitSizeHalf = UnitSize / 2;

    private static readonly Logger Logger = LogManager.GetLogger(typeof(Sprite));

    /// <summary>
    /// Draw bounds cached by UpdateQuadPosition and read by CalculateDisplayed; they stay stale
    /// until the position flag has been processed.
    /// </summary>
    private RectangleInvF _rectDraw;

    private int _zOrder;

    private float _widthMid;
    private float _heightMid;
    private float _widthQuarter;
    private float _heightQuarter;

    private int _unitWidth;
    private int _unitHeight;

    private Color _spriteColor;

    private bool _displayed;
    private bool _visible;

    private bool _moving;

    private string _id;

    /// <summary>
    /// Dirty flags are set by setters and Force* methods and cleared by the matching Update*
    /// method.
    /// </summary>
    private bool _needQuadTextureUpdate;
    private bool _needQuadPositionUpdate;
    private bool _needQuadColorUpdate;
    private bool _needZOrderingUpdate;

    private int _tileX;
    private int _tileY;

    private TileGrid _parentGrid;
    private TileLayer _parentLayer;

    #region Constructor

    public Sprite(float x, float y, float z, Texture texture) : base(x, y, z, texture)
    {
        _rectDraw = new RectangleInvF();

        _visible = true;
        _displayed = true;

        _spriteColor = Color.White;

        _moving = false;
    }

    /// <summary>
    /// The pixel position is the tile's top-left corner, e.g. tile (3, 2) gives (96, 64), and z
    /// comes from the grid, or 0 without one. UpdateZOrdering runs here because the tile row and
    /// parent grid are only assigned after the chained constructor returns.
    /// </summary>
    public Sprite(int tileX, int tileY, Texture texture, TileGrid parentGrid) : this(CalculateTileDrawX(tileX), CalculateTileDrawY(tileY),
        parentGrid?.Z ?? 0, texture)
    {
        _tileX = tileX;
        _tileY = tileY;

        _parentGrid = parentGrid;
        _parentLayer = parentGrid?.ParentTileLayer;

        UpdateZOrdering();
    }

    #endregion

    #region Utils

    public static float CalculateTileDrawX(int tileX)
    {
        return tileX * UnitSize;
    }

    /// <summary>
    /// Centre of the tile column, e.g. tileX 3 gives 32 * 3.5 = 112.
    /// </summary>
    public static float CalculateTileDrawCenterX(int tileX)
    {
        return UnitSize * (tileX + 0.5f);
    }
    public static float CalculateTileDrawY(int tileY)
    {
        return (tileY) * UnitSize;
    }

    /// <summary>
    /// This point sits a quarter tile below the top edge, not at the middle, e.g. tileY 2 gives 32
    /// * 2.25 = 72.
    /// </summary>
    public static float CalculateTileDrawCenterY(int tileY)
    {
        return UnitSize * (tileY + 0.25f);
    }

    /// <summary>
    /// The cast truncates toward zero, so 70 gives 2 and -10 gives 0 rather than -1.
    /// </summary>
    public static int CalculateTileXFromDrawX(float drawX)
    {
        return (int) (drawX / UnitSize);
    }

    public static int CalculateTileYFromDrawY(float drawY)
    {
        return (int)(drawY / UnitSize);
    }

    #endregion

    #region Draw

    /// <summary>
    /// Assigning the same texture again is ignored; a null texture keeps the current one and only
    /// logs a warning.
    /// </summary>
    public void UseTexture(Texture texture)
    {
        if (texture != null && Texture != texture)
        {
            Texture = texture;

            _needQuadTextureUpdate = true;
        }
        else if (texture == null)
        {
            Logger.Warn("{0} trying to use a null texture", _id ?? "");
        }
    }

    /// <summary>
    /// Re-marks the current texture so its coordinates and size are recomputed on the next Update.
    /// </summary>
    public void UseTexture()
    {
        if (Texture != null)
        {
            _needQuadTextureUpdate = true;
        }
    }

    #endregion

    #region Update

    /// <summary>
    /// UpdateQuadTexture can raise the position flag when the texture size changes. Running it
    /// first lets the new size reach the vertices and the draw rectangle in this same call.
    /// </summary>
    public virtual void Update(int elapsedMilliseconds)
    {
        if (_needQuadTextureUpdate)
        {
            UpdateQuadTexture();
        }

        if (_needQuadPositionUpdate)
        {
            UpdateQuadPosition();
        }

        if (_needQuadColorUpdate)
        {
            UpdateQuadColor();
        }

        if (_needZOrderingUpdate)
        {
            UpdateZOrdering();
        }
    }

    /// <summary>
    /// Copies the texture size onto the quad and counts the whole tiles it covers, e.g. a 48x96
    /// texture gives unit width 1 and unit height 3. The flag is cleared even when the texture is
    /// null.
    /// </summary>
    public void UpdateQuadTexture()
    {
        if (Texture != null)
        {
            if (Height != Texture.Height)
            {
                Height = Texture.Height;
                _needQuadPositionUpdate = true;
            }

            if (Width != Texture.Width)
            {
                Width = Texture.Width;
                _needQuadPositionUpdate = true;
            }

            ComputeTextureCoordinates();

            _unitHeight = (int) (Height / UnitSize);
            _unitWidth = (int) (Width / UnitSize);
        }
        else
        {
            Logger.Warn("Error while trying to update quad texture for sprite {0} - texture is probably null", _id);
        }

        _needQuadTextureUpdate = false;
    }

    /// <summary>
    /// The draw rectangle includes the offsets, so it matches where the quad is drawn rather than
    /// its logical X and Y.
    /// </summary>
    public void UpdateQuadPosition()
    {
        ComputeVerticesPosition();

        _rectDraw.X = X + OffsetX;
        _rectDraw.Y = Y + OffsetY;
        _rectDraw.Width = Width;
        _rectDraw.Height = Height;

        _needQuadPositionUpdate = false;
    }

    public void UpdateQuadColor()
    {
        SetVerticesColor(_spriteColor);

        _needQuadColorUpdate = false;
    }

    /// <summary>
    /// Rows dominate the key, then pixel Y within the row; times ten minus the grid index gives
    /// higher-index grids a slightly smaller value at the same spot. E.g. tileY 3, Y 96, OffsetY 0,
    /// index 2 gives (300000 + 96) * 10 - 2 = 3000958. The product fits an int only while tileY
    /// stays below about 2147. Without a parent grid nothing is computed, but the flag is still
    /// cleared.
    /// </summary>
    public virtual void UpdateZOrdering()
    {
        if (_parentGrid != null)
        {
            ZOrder = (int) (_tileY * 100000 + (Y + OffsetY)) * 10 - _parentGrid.Index;
        }

        _needZOrderingUpdate = false;
    }

    /// <summary>
    /// Stores the result in Displayed as well as returning it.
    /// </summary>
    public bool CalculateDisplayed(RectangleInvF cameraFrame)
    {
        _displayed = _rectDraw.IntersectsWith(cameraFrame);

        return _displayed;
    }

    /// <summary>
    /// A missing target reports int.MaxValue, so it compares as farther away than any real sprite.
    /// </summary>
    public float CalculateDistanceToTarget(Sprite targetSprite)
    {
        if (targetSprite == null)
        {
            return int.MaxValue;
        }

        return CalculateDistanceToTarget(targetSprite.X, targetSprite.Y);
    }

    /// <summary>
    /// Euclidean distance between logical positions, ignoring offsets, e.g. a target 3 right and 4
    /// down is 5 away.
    /// </summary>
    public float CalculateDistanceToTarget(float targetX, float targetY)
    {
        var xDistance = targetX - X;
        var yDistance = targetY - Y;

        return (float)Math.Sqrt(Math.Pow(xDistance, 2) + Math.Pow(yDistance, 2));
    }

    public float AddX(float addX)
    {
        X += addX;

        return X;
    }

    public float AddY(float addY)
    {
        Y += addY;

        return Y;
    }

    public float AddZ(float addZ)
    {
        Z += addZ;

        return Z;
    }

    #endregion

    #region Properties

    public override float X
    {
        get => base.X;
        set {
            base.X = value;
            _needQuadPositionUpdate = true;
        }
    }

    /// <summary>
    /// Only Y feeds the z-order, so only this setter raises that flag, and an unchanged value
    /// raises nothing.
    /// </summary>
    public override float Y
    {
        get => base.Y;
        set {
            if (base.Y == value)
            {
                return;
            }

            base.Y = value;
            _needQuadPositionUpdate = true;
            _needZOrderingUpdate = true;
        }
    }

    public override float Z
    {
        get => base.Z;
        set {
            base.Z = value;
            _needQuadPositionUpdate = true;
        }
    }

    public virtual void SetPosition(float x, float y)
    {
        X = x;
        Y = y;
    }

    public virtual void AddPosition(float x, float y)
    {
        AddX(x);
        AddY(y);
    }

    /// <summary>
    /// A change asks the tile layer to refresh clipping for this sprite; setting the same value
    /// does nothing.
    /// </summary>
    public virtual bool Visible
    {
        get => _visible;
        set {
            if (_visible == value)
            {
                return;
            }

            _visible = value;

            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
        }
    }

    /// <summary>
    /// Also caches half and quarter width, e.g. 64 gives 32 and 16.
    /// </summary>
    public override float Width
    {
        get => base.Width;
        set
        {
            base.Width = value;
            _widthMid = base.Width / 2;
            _widthQuarter = _widthMid / 2;
        }
    }

    public override float Height
    {
        get => base.Height;
        set
        {
            base.Height = value;
            _heightMid = base.Height / 2;
            _heightQuarter = _heightMid / 2;
        }
    }

    public bool Displayed
    {
        get => _displayed;
        set => _displayed = value;
    }

    public float WidthMid => _widthMid;

    public float HeightMid => _heightMid;

    public string Id
    {
        get => _id;
        set => _id = value;
    }

    public Color Color
    {
        get => _spriteColor;
        set {
            _spriteColor = value;

            _needQuadColorUpdate = true;
        }
    }

    public RectangleInvF RectDraw => _rectDraw;

    public int UnitWidth => _unitWidth;

    public int UnitHeight => _unitHeight;

    /// <summary>
    /// A tile change triggers a clipping refresh but no new pixel position or z-order.
    /// </summary>
    public int TileX
    {
        get => _tileX;
        set
        {
            if (_tileX == value)
            {
                return;
            }
            _tileX = value;

            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
        }
    }

    public int TileY
    {
        get => _tileY;
        set
        {
            if (_tileY == value)
            {
                return;
            }
            _tileY = value;

            TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate(this, true);
        }
    }

    public float HeightQuarter => _heightQuarter;

    public void SetTile(int tileX, int tileY)
    {
        TileX = tileX;
        TileY = tileY;
    }

    /// <summary>
    /// Keeps the parent layer in step with the grid but does not recompute the z-order.
    /// </summary>
    public TileGrid ParentGrid
    {
        get => _parentGrid;
        set
        {
            _parentGrid = value;

            _parentLayer = _parentGrid?.ParentTileLayer;
        }
    }

    public TileLayer ParentLayer => _parentLayer;

    #endregion

    #region Utils

    public override string ToString()
    {
        return string.Format("Sprite {0} - [{1};{2}] - {3}", Texture != null ? Texture.ToString() : "",
            _tileX, _tileY, base.ToString());
    }

    /// <summary>
    /// Offsets raise no flag and take effect at the next position or z-order recompute.
    /// </summary>
    public void SetOffset(float offsetX, float offsetY, float offsetZ = 0)
    {
        OffsetX = offsetX;
        OffsetY = offsetY;
        OffsetZ = offsetZ;
    }

    /// <summary>
    /// A flip changes which texture corners map to the vertices, so it forces a texture recompute
    /// rather than a position one.
    /// </summary>
    public override bool ReverseX
    {
        get => base.ReverseX;
        set {
            if (ReverseX == value)
            {
                return;
            }

            base.ReverseX = value;
            ForceQuadTextureUpdate();
        }
    }

    public override bool ReverseY
    {
        get => base.ReverseY;
        set {
            if (ReverseY == value)
            {
                return;
            }

            base.ReverseY = value;
            ForceQuadTextureUpdate();
        }
    }

    public void ForceQuadTextureUpdate()
    {
        _needQuadTextureUpdate = true;
    }

    public void ForceQuadPositionUpdate()
    {
        _needQuadPositionUpdate = true;
    }

    public void ForceQuadColorUpdate()
    {
        _needQuadColorUpdate = true;
    }

    public void ForceZOrderingUpdate()
    {
        _needZOrderingUpdate = true;
    }

    /// <summary>
    /// The setter reads _parentGrid directly, so it expects a parent grid; UpdateZOrdering only
    /// assigns it when one is set.
    /// </summary>
    public int ZOrder
    {
        get => _zOrder;
        set
        {
            if (_zOrder == value)
            {
                return;
            }
            _zOrder = value;

            _parentGrid.NeedZOrdering = true;
        }
    }

    /// <summary>
    /// Scale changes vertex positions, so it flags a position update and leaves texture and z-order
    /// alone.
    /// </summary>
    public override float Scale
    {
        get => base.Scale;
        set {
            if (Scale == value) {
                return;
            }

            base.Scale = value;
            ForceQuadPositionUpdate();
        }
    }

    #endregion
}
