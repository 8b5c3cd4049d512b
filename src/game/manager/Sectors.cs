/*
 * Keeps a coarse spatial index of Zones: a grid of sectors, each covering SECTOR_TILE_SIZE tiles
 * per axis, where each cell lists the zones whose occupied tiles fall in it. Init must run before
 * AddZones indexes anything, and Reset drops the grid. When Updatable is set, the index also
 * records, per zone, the distinct sectors it covers and its last Hash. UpdateZones uses these to
 * skip unchanged zones and to move a changed zone only between the sectors that differ. Scratch
 * point lists are borrowed from SectorsManager.Instance.PoolPointList and given back on each
 * return path.
 */
using game.logger;
using game.util;
using game.zone;
using System;
using System.Collections.Generic;
using System.Linq;

namespace game.manager
{
    class Sectors
    {
        internal static readonly Logger Logger = LogManager.GetLogger(typeof(Sectors));

        /// <summary>
        /// Read by Reset to decide whether the tracking dictionaries are created. UpdateZones,
        /// RemoveZones and FindActor rely on those dictionaries, so Reset must have run with this
        /// set before they are used.
        /// </summary>
        internal bool Updatable;

        /// <summary>
        /// Indexed [sectorY, sectorX], row first. Null until Init runs.
        /// </summary>
        private List<Zones>[,] _zonesGrid;
        /// <summary>
        /// Distinct sector coordinates each zone currently covers. Only maintained when Updatable.
        /// </summary>
        private Dictionary<Zones, ListArrayPoints> _zonesCoordinates;
        /// <summary>
        /// Last Hash seen per zone. UpdateZones treats an equal hash as "nothing moved".
        /// </summary>
        private Dictionary<Zones, int> _zonesHashes;

        /// <summary>
        /// With the grid gone, GetZones returns the empty sentinel and AddZones does nothing until
        /// Init runs again. The dictionaries are replaced only when Updatable, otherwise the old
        /// ones are kept.
        /// </summary>
        internal void Reset()
        {
            _zonesGrid = null;
            if (Updatable)
            {
                _zonesCoordinates = new Dictionary<Zones, ListArrayPoints>();
                _zonesHashes = new Dictionary<Zones, int>();
            }
        }

        /// <summary>
        /// Sizes are in sectors, not tiles, and each cell gets its own list. For example, Init(4,
        /// 3) gives 3 rows of 4 cells.
        /// </summary>
        internal void Init(int width, int height)
        {
            _zonesGrid = new List<Zones>[height, width];
            for (int y = 0; y < _zonesGrid.GetLength(0); y++)
            {
                for (int x = 0; x < _zonesGrid.GetLength(1); x++)
                {
                    _zonesGrid[y, x] = new List<Zones>();
                }
            }
        }

        /// <summary>
        /// Shared sentinel returned for missing cells. UpdateZones compares against it by reference
        /// so it never receives entries.
        /// </summary>
        private List<Zones> _empty = new List<Zones>();

        internal List<Zones> GetZones(int x, int y)
        {
            // Out-of-range coordinates, or a call before Init, yield the sentinel instead of
            // throwing: (-1, 0) or x equal to the width both return it.
            return _zonesGrid == null || y < 0 || x < 0 || y >= _zonesGrid.GetLength(0) || x >= _zonesGrid.GetLength(1)
                ? _empty : _zonesGrid[y, x];
        }

        /// <summary>
        /// Each tile maps to sector (posX / SECTOR_TILE_SIZE, posY / SECTOR_TILE_SIZE). With a size
        /// of 8, tile (17, 5) lands in sector (2, 0).
        /// </summary>
        internal void AddZones(Zones zones)
        {
            // Without a grid the zone is not indexed, and no tracking data is recorded either.
            if (_zonesGrid != null)
            {
                try
                {
                    for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
                    {
                        zones.OccupiedTilesCoordinates.Get(i, out int posX, out int posY);
                        int sectorY = posY / SectorsManager.SECTOR_TILE_SIZE;
                        int sectorX = posX / SectorsManager.SECTOR_TILE_SIZE;
                        if (sectorY >= 0 && sectorX >= 0 && sectorY < _zonesGrid.GetLength(0) && sectorX < _zonesGrid.GetLength(1))
                        {
                            List<Zones> list = GetZones(sectorX, sectorY);
                            // Many tiles share a sector, so this linear check keeps one entry per
                            // zone per cell.
                            if (!list.Contains(zones))
                            {
                                list.Add(zones);
                            }

                            if (Updatable)
                            {
                                // Tracking is filled only for in-bounds sectors, so off-map tiles
                                // never enter the stored coordinates here.
                                _zonesCoordinates.TryGetValue(zones, out ListArrayPoints coordinates);
                                if (coordinates == null)
                                {
                                    coordinates = new ListArrayPoints("SectorManager_zones_coordinates_per_sector(add)", 48);
                                    _zonesCoordinates[zones] = coordinates;
                                }
                                if (!coordinates.Contains(sectorX, sectorY))
                                {
                                    coordinates.Add(sectorX, sectorY);
                                }

                                if (!_zonesHashes.ContainsKey(zones))
                                {
                                    // The hash is stored only on first sight. Adding the same zone
                                    // again does not refresh it.
                                    _zonesHashes.Add(zones, zones.Hash);
                                }
                            }
                        }
                        else
                        {
                            // Warns once per out-of-range tile, so a zone lying largely off the
                            // map logs many times.
                            if (zones.ParentActor != null)
                                Logger.Warn("Zone outside of map for zones of {0} at position {1}:{2} ({3}x{4})",
                                    zones.ParentActor.Id,
                                    zones.ParentActor.TileX, zones.ParentActor.TileY,
                                    zones.ParentActor.X, zones.ParentActor.Y);
                            else
                                Logger.Warn("Zone outside of map");
                        }
                    }
                } catch (Exception e)
                {
                    // An exception stops the loop partway; sectors already added keep the zone.
                    Logger.Error(e, "Error while adding zones of {0}", zones.ParentActor != null ? zones.ParentActor.Id : "null");
                }
            }
        }

        /// <summary>
        /// Does nothing unless Updatable. The zone is moved only when its Hash differs from the
        /// stored one.
        /// </summary>
        internal void UpdateZones(Zones zones)
        {
            if (Updatable)
            {
                // A zone never seen before records its hash and falls through to a full recompute
                // of its sectors.
                if (!_zonesHashes.ContainsKey(zones))
                {
                    _zonesHashes.Add(zones, zones.Hash);
                }
                else
                {
                    // An equal hash is taken to mean the occupied tiles did not change, so the
                    // grid is left alone.
                    if (_zonesHashes[zones] == zones.Hash)
                    {
                        return;
                    }
                    _zonesHashes[zones] = zones.Hash;
                }

                _zonesCoordinates.TryGetValue(zones, out ListArrayPoints coordinates);
                if (coordinates == null)
                {
                    coordinates = new ListArrayPoints("SectorManager_zones_coordinates_per_sector(update)");
                    _zonesCoordinates[zones] = coordinates;
                }

                int keyPreviousCoordinates;
                // A pooled copy of the old sector set is needed because the tracked list is
                // cleared and refilled below.
                ListArrayPoints previousCoordinates = SectorsManager.Instance.PoolPointList.Get(out keyPreviousCoordinates);
                previousCoordinates.Add(coordinates);

                int keyNewCoordinates;
                ListArrayPoints newCoordinates = SectorsManager.Instance.PoolPointList.Get(out keyNewCoordinates);
                // Unlike AddZones there is no bounds check here. Off-map sectors enter the set,
                // and GetZones later turns them into the sentinel.
                for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
                {
                    zones.OccupiedTilesCoordinates.Get(i, out int posX, out int posY);
                    int sectorY = posY / SectorsManager.SECTOR_TILE_SIZE;
                    int sectorX = posX / SectorsManager.SECTOR_TILE_SIZE;
                    if (!newCoordinates.Contains(sectorX, sectorY))
                    {
                        newCoordinates.Add(sectorX, sectorY);
                    }
                }

                // Fast path: a zone that stays inside one and the same sector needs no grid
                // change.
                bool isSingleSectorZone = (previousCoordinates.Count == newCoordinates.Count && previousCoordinates.Count == 1);
                if (isSingleSectorZone)
                {
                    previousCoordinates.Get(0, out int previousX, out int previousY);
                    newCoordinates.Get(0, out int newX, out int newY);
                    if (previousX == newX && previousY == newY)
                    {
                        SectorsManager.Instance.PoolPointList.GiveBack(previousCoordinates, keyPreviousCoordinates);
                        SectorsManager.Instance.PoolPointList.GiveBack(newCoordinates, keyNewCoordinates);
                        return;
                    }
                }

                // The tracked list is overwritten before diffing, so it ends up holding the full
                // new set, not just the difference.
                coordinates.Clear();
                coordinates.Add(newCoordinates);

                // Example: previous {(0,0),(1,0)} and new {(1,0),(2,0)} share (1,0). After
                // removing it from both, the zone leaves (0,0) and joins (2,0) only.
                if (!isSingleSectorZone)
                {
                    // Remove duplicate from previous and new coordinates.
                    int keyDuplicateCoordinates;
                    ListArrayPoints duplicateCoordinates = SectorsManager.Instance.PoolPointList.Get(out keyDuplicateCoordinates);
                    for (int i = 0; i < previousCoordinates.Count; i++)
                    {
                        previousCoordinates.Get(i, out int previousSectorX, out int previousSectorY);
                        if (newCoordinates.Contains(previousSectorX, previousSectorY))
                        {
                            duplicateCoordinates.Add(previousSectorX, previousSectorY);
                        }
                    }

                    for (int i = 0; i < duplicateCoordinates.Count; i++)
                    {
                        duplicateCoordinates.Get(i, out int duplicatePreviousSectorX, out int duplicatePreviousSectorY);
                        bool resultPrevious = previousCoordinates.Remove(duplicatePreviousSectorX, duplicatePreviousSectorY);
                        bool resultNew = newCoordinates.Remove(duplicatePreviousSectorX, duplicatePreviousSectorY);
                        if (!resultNew || !resultPrevious)
                        {
                            // Both sets were built without repeats, so each shared point should be
                            // removable from each exactly once.
                            SectorsManager.Logger.Error("Unexpected in duplicates !");
                        }
                    }
                    SectorsManager.Instance.PoolPointList.GiveBack(duplicateCoordinates, keyDuplicateCoordinates);
                }

                for (int i = 0; i < previousCoordinates.Count; i++)
                {
                    previousCoordinates.Get(i, out int previousSectorX, out int previousSectorY);
                    // A removal that finds nothing, including one against the sentinel for an
                    // off-map sector, is logged.
                    if (!GetZones(previousSectorX, previousSectorY).Remove(zones))
                    {
                        SectorsManager.Logger.Error("Unexpected old !!");
                    }
                }

                for (int i = 0; i < newCoordinates.Count; i++)
                {
                    newCoordinates.Get(i, out int sectorX, out int sectorY);
                    List<Zones> list = GetZones(sectorX, sectorY);
                    // The reference check keeps the shared sentinel empty when a new sector lies
                    // outside the grid.
                    if (list != _empty)
                    {
                        list.Add(zones);
                    }
                }

                // Each list goes back to the pool with the key returned by its own Get call.
                SectorsManager.Instance.PoolPointList.GiveBack(previousCoordinates, keyPreviousCoordinates);
                SectorsManager.Instance.PoolPointList.GiveBack(newCoordinates, keyNewCoordinates);
            }
        }

        /// <summary>
        /// Removes the zone from the sectors of its current occupied tiles and drops its tracking
        /// entries. When not Updatable nothing happens, and the zone stays in the grid.
        /// </summary>
        internal void RemoveZones(Zones zones)
        {
            if (Updatable)
            {
                for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
                {
                    zones.OccupiedTilesCoordinates.Get(i, out int posX, out int posY);
                    int sectorY = posY / SectorsManager.SECTOR_TILE_SIZE;
                    int sectorX = posX / SectorsManager.SECTOR_TILE_SIZE;
                    GetZones(sectorX, sectorY).Remove(zones);

                    if (Updatable)
                    {
                        _zonesCoordinates.TryGetValue(zones, out ListArrayPoints coordinates);
                        if (coordinates != null)
                        {
                            coordinates.Remove(sectorX, sectorY);
                        }
                    }
                }
                // The zone's coordinate and hash entries are deleted outright, so a later
                // UpdateZones treats it as new.
                _zonesCoordinates.Remove(zones);
                _zonesHashes.Remove(zones);
            }
        }

        /// <summary>
        /// Returns the tracked sectors of the first zone whose ParentActor.Id matches; with several
        /// matches, which one is found depends on dictionary enumeration order. First throws
        /// InvalidOperationException when nothing matches, and a scanned zone with a null
        /// ParentActor throws a NullReferenceException.
        /// </summary>
        internal ListArrayPoints FindActor(string id)
        {
            return _zonesCoordinates.First(pair => id == pair.Key.ParentActor.Id).Value;
        }
    }
}
