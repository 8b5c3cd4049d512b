/*
 * Describes one named map layer with a fixed width, height and index. It owns an ordered list of
 * tile grids and optional links to its mask, ground-details and people grids, which callers assign
 * separately.
 */
using System;
using System.Collections.Generic;

namespace game.tile;

public class TileLayer
{
    private readonly string _name;
    private readonly int _index;
    private readonly int _height;
    private readonly int _width;
    private readonly List<TileGrid> _tileGrids;
    private float _z;
    private TileGrid _maskGrid;
    private TileGrid _groundDetailsGrid;
    private TileGrid _peopleGrid;

    public TileLayer(string name, int width, int height, int index)
    {
        _name = name;
        _width = width;
        _height = height;
        _index = index;
        _tileGrids = new List<TileGrid>();
    }
    
    public TileGrid AddTileGrid(string name, int index)
    {
        // Height is passed before width, and the new grid is appended after the existing ones, so
        // list order is creation order.
        var tileGrid = new TileGrid(_height, _width, name, index, this);
        _tileGrids.Add(tileGrid);
        return tileGrid;
    }
    
    /// <summary>
    /// Searches linearly by name and returns the first match, or null when nothing matches or the
    /// loop throws.
    /// </summary>
    public TileGrid GetTileGrid(string name)
    {
        TileGrid result = null;

        try
        {
            foreach (var tileGrid in _tileGrids)
            {
                if (name == tileGrid.Name)
                {
                    result = tileGrid;
                    break;
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
        return result;
    }

    public string Name => _name;

    public List<TileGrid> TileGrids => _tileGrids;

    public float Z
    {
        get => _z;
        set => _z = value;
    }

    public override string ToString()
    {
        return "TileLayer " + _name;
    }
    
    /// <summary>
    /// AddTileGrid does not set this link; it stays null until assigned.
    /// </summary>
    public TileGrid MaskGrid
    {
        get => _maskGrid;
        set => _maskGrid = value;
    }

    public int Width => _width;

    public int Height => _height;

    public int Index => _index;

    public TileGrid GroundDetailsGrid
    {
        get => _groundDetailsGrid;
        set => _groundDetailsGrid = value;
    }

    public TileGrid PeopleGrid
    {
        get => _peopleGrid;
        set => _peopleGrid = value;
    }
}
