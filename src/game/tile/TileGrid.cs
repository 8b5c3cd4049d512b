using System.Collections.Generic;
using game.logger;
using game.sprite;

namespace game.tile;

/// <summary>
/// Holds the sprites of one named grid in a layer. Width and height are in tiles.
/// </summary>
public class TileGrid
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TileGrid));
    public static readonly string GridHero = "hero-grid";
    public static readonly string GridHeroFloor = "hero-floor-grid";
    public static readonly string GridIcons = "icons-grid";
    private readonly int _index;
    private readonly string _name;
    private readonly string _fullName;
    private int _height;
    private int _width;
    private readonly TileLayer _parentTileLayer;
    private float _z;
    private readonly List<Sprite> _spriteList;
    private readonly List<Sprite> _animatedSpriteList;
    private int _drawOrder;
    private bool _visible;
    private bool _needZOrdering;

    public TileGrid(int height, int width, string name, int index, TileLayer parentTileLayer)
    {
        _height = height;
        _width = width;
        _name = name;
        _index = index;
        _visible = true;
        _parentTileLayer = parentTileLayer;
        // For example, layer "ground" with grid "hero-grid" gives "ground-hero-grid".
        _fullName = string.Format("{0}-{1}",parentTileLayer.Name, name);

        _spriteList = new List<Sprite>();
        _animatedSpriteList = new List<Sprite>();
    }
    
    public void Update(int elapsedMilliseconds)
    {
        for (var i = 0; i < _animatedSpriteList.Count; i++)
        {
            _animatedSpriteList[i].Update(elapsedMilliseconds);
        }
    }

    /// <summary>
    /// Actors are left out of the animated list, so this grid never calls Update on them. Adding a
    /// sprite does not flag culling or z-ordering; the caller must do that.
    /// </summary>
    internal void AddSprite(Sprite sprite)
    {
        _spriteList.Add(sprite);
            
        if (sprite is AnimatedSprite && sprite is not game.actor.Actor)
        {
            _animatedSpriteList.Add(sprite);
        }
    }

    internal void RemoveSprite(Sprite sprite)
    {
        _spriteList.Remove(sprite);
        
        if (sprite is AnimatedSprite && sprite is not game.actor.Actor)
        {
            _animatedSpriteList.Remove(sprite);
        }
    }
    
    /// <summary>
    /// Tile coordinates; the upper bounds are exclusive.
    /// </summary>
    public bool IsInside(int x, int y)
    {
        return y >= 0 && y < _height && x >= 0 && x < _width;
    }

    /// <summary>
    /// Linear scan that returns the first sprite added at that tile, or null.
    /// </summary>
    public Sprite GetSpriteAtTilePosition(int x, int y)
    {
        foreach (var sprite in _spriteList)
        {
            if (sprite.TileX == x && sprite.TileY == y)
            {
                return sprite;
            }
        }
        return null;
    }
    
    public int Index => _index;

    public int Height
    {
        get => _height;
        // The setter only stores the value; sprites and the layer are not resized.
        set => _height = value;
    }

    public int Width
    {
        get => _width;
        set => _width = value;
    }

    public TileLayer ParentTileLayer => _parentTileLayer;

    public float Z
    {
        get => _z;
        set => _z = value;
    }

    public string Name => _name;

    public int DrawOrder
    {
        get => _drawOrder;
        set => _drawOrder = value;
    }
    
    public override string ToString()
    {
        return "TileGrid " + _name;
    }

    public bool NeedZOrdering
    {
        get => _needZOrdering;
        set => _needZOrdering = value;
    }

    public List<Sprite> SpriteList => _spriteList;

    public string FullName => _fullName;

    public bool Visible
    {
        get => _visible;
        set => _visible = value;
    }

    /// <summary>
    /// Only actors change. The owning set is flagged because its culling pass drops disabled
    /// actors.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        foreach (var sprite in _spriteList)
        {
            if (sprite is game.actor.Actor)
            {
                ((game.actor.Actor) sprite).Enabled = enabled;
            }
        }
        
        component.TileLayerComponent.Instance.GetTileGridSet(this).NeedCullingUpdate = true;
    }
    
    public bool IsMaskGrid()
    {
        // Compared by reference.
        return _parentTileLayer.MaskGrid == this;
    }
}
