/*
 * Keeps the draw list for a group of tile grids. Each Update advances every grid and rebuilds the
 * sprite list from culling when flagged. It then re-sorts the list by descending ZOrder when this
 * set or any grid asks for it. Callers raise NeedCullingUpdate and NeedZOrdering, and Update
 * clears them once handled.
 */
using System.Collections.Generic;
using game.actor;
using game.camera;
using game.component;
using game.logger;
using game.sprite;
using game.util;
using Microsoft.Xna.Framework;

namespace game.tile;

public class TileGridSet
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(TileGridSet));
    private readonly TileLayer _parentLayer;
    private readonly List<TileGrid> _tileGrids;
    private List<Sprite> _sprites;
    private readonly int _drawOrder;
    private bool _needZOrdering;
    private readonly SpriteComparer _spriteComparer = new SpriteComparer();
    private bool _needCullingUpdate;

    public TileGridSet(TileLayer parentLayer, int drawOrder)
    {
        _parentLayer = parentLayer;
        _tileGrids = new List<TileGrid>();
        _sprites = new List<Sprite>();
        _drawOrder = drawOrder;
    }

    public void Update(int elapsedMilliseconds)
    {
        // This local copy lets a rebuild or a grid flag force a sort, while the field itself is
        // cleared only after sorting.
        var needZOrdering = _needZOrdering;
        TileGrid tileGrid;
        
        for (var i = 0; i < _tileGrids.Count; i++)
        {
            tileGrid = _tileGrids[i];
            tileGrid.Update(elapsedMilliseconds);
        }
        
        if (_needCullingUpdate)
        {
            needZOrdering = true;

            RectangleInvF cullingFrame = Camera.Get().CullingFrame;

            // The list is rebuilt from scratch, so every rebuild is followed by a sort.
            _sprites.Clear();
            for (var i = 0; i < _tileGrids.Count; i++)
            {
                tileGrid = _tileGrids[i];

                if (tileGrid.Visible)
                {
                    for (var j = 0; j < tileGrid.SpriteList.Count; j++)
                    {
                        var sprite = tileGrid.SpriteList[j];

                        // CalculateDisplayed runs for every sprite of a visible grid. A sprite is
                        // kept only if it has a texture, is visible, is enabled when it is an
                        // Actor, and is displayed when clipping is on.
                        sprite.CalculateDisplayed(cullingFrame);

                        if (sprite.Texture != null && sprite.Visible && ((sprite is not Actor) || ((Actor) sprite).Enabled) 
                                                                     && (!TileLayerComponent.Instance.UseClipping || sprite.Displayed))
                        {
                            _sprites.Add(sprite);
                        }
                    }
                }
            }
            _needCullingUpdate = false;
        }
        for (var i = 0; i < _tileGrids.Count; i++)
        {
            tileGrid = _tileGrids[i];
            // Each grid's flag is read and cleared on every Update, and any set flag forces a
            // sort.
            needZOrdering = needZOrdering || tileGrid.NeedZOrdering;
            tileGrid.NeedZOrdering = false;
        }
        if (needZOrdering)
        {
            // SpriteComparer puts the highest ZOrder first.
            ListUtil.StableSort(_sprites, _spriteComparer);
            _needZOrdering = false;
        }
    }

    public void AddTileGrid(TileGrid tileGrid)
    {
        _tileGrids.Add(tileGrid);
    }

    public void RemoveTileGrid(TileGrid tileGrid)
    {
        _tileGrids.Remove(tileGrid);
    }

    public List<TileGrid> TileGrids => _tileGrids;

    public List<Sprite> Sprites => _sprites;

    public bool NeedZOrdering
    {
        get => _needZOrdering;
        set => _needZOrdering = value;
    }

    public bool NeedCullingUpdate
    {
        get => _needCullingUpdate;
        set => _needCullingUpdate = value;
    }

    public int DrawOrder => _drawOrder;

    public TileLayer ParentLayer => _parentLayer;
}
