/*
 * Spatial index for collision queries. The tile map is split into square sectors SECTOR_TILE_SIZE
 * tiles wide, and two Sectors grids hold zones: one for map zones and one, marked Updatable, for
 * interactive objects. The init methods size a grid from TileLayerComponent and fill it, so they
 * need a loaded tile layer and level. UpdateInteractiveZones refreshes enabled interactives after
 * they move. The query methods gather candidate zones from the sectors under the query zone's
 * occupied tiles, then filter them with Zones.IsZonesOccupiedTilesCollide. Temporary lists are
 * borrowed from pools and returned after each query.
 */
using System;
using game.component;
using game.interactive;
using game.level;
using game.logger;
using game.pool;
using game.util;
using game.zone;

namespace game.manager
{
    public class SectorsManager
    {
        internal static readonly Logger Logger = LogManager.GetLogger(typeof(SectorsManager));
        static readonly Lazy<SectorsManager> Lazy = new(() => new SectorsManager());

        public static SectorsManager Instance => Lazy.Value;

        /// <summary>
        /// Side length of a sector in tiles; with 2, tile (5, 3) falls in sector (2, 1).
        /// </summary>
        internal static int SECTOR_TILE_SIZE = 2;

        readonly Sectors _mapSectors = new();
        readonly Sectors _interactiveSectors = new() { Updatable = true };

        /// <summary>
        /// The pool builds lists with the first callback, and the second callback clears a list
        /// before returning it.
        /// </summary>
        protected internal readonly PoolA<ListArrayPoints> PoolPointList = PoolManager.Instance.GetPoolA<ListArrayPoints>(
            "SectorManager_ListArrayPoints",
            new PoolObjectBuilderImpl<ListArrayPoints>(
                () =>
                {
                    return new ListArrayPoints("SectorManager_tmp_list");
                },
                (list) =>
                {
                    list.Clear();
                    return list;
                }), false, false);

        private readonly PoolA<System.Collections.Generic.List<Zones>> _poolZonesList = PoolManager.Instance.GetPoolA<System.Collections.Generic.List<Zones>>(
            "SectorManager_ListZones",
            new PoolObjectBuilderImpl<System.Collections.Generic.List<Zones>>(
                () =>
                {
                    return new System.Collections.Generic.List<Zones>();
                },
                (list) =>
                {
                    list.Clear();
                    return list;
                }), false, false);


        public SectorsManager()
        {
        }
        
        /// <summary>
        /// Both grids are reset; they must be re-initialised through the init methods before the
        /// next queries.
        /// </summary>
        public void ResetSectors()
        {
            _mapSectors.Reset();
            _interactiveSectors.Reset();
        }

        // Sectors

        private void InitSectors(Sectors sectors)
        {
            // Integer division plus one means a 15-tile height gives 8 sector rows, covering tiles
            // 0 to 15. An exact multiple such as 16 gets one extra row.
            var sectorsVertically = 1 + TileLayerComponent.Instance.Height / SECTOR_TILE_SIZE;
            var sectorsHorizontally = 1 + TileLayerComponent.Instance.Width / SECTOR_TILE_SIZE;
            sectors.Init(sectorsHorizontally, sectorsVertically);
        }

        private void FillSectors(Sectors sectors, Zones zones)
        {
            sectors.AddZones(zones);
        }

        private void UpdateZonesSectors(Sectors sectors, Zones zones)
        {
            sectors.UpdateZones(zones);
        }

        /// <summary>
        /// Collects candidates into a pooled list, then appends real collisions to listToFill. The
        /// caller owns listToFill, which is never cleared here, so results add to whatever it
        /// already contains.
        /// </summary>
        private void GetCollidingZonesForZones(Sectors sectors, Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, System.Collections.Generic.List<Zones> listToFill)
        {
            var zonesList = _poolZonesList.Get(out var index);

            // With a zero offset there is no sweep to cover, so only the zone's current tiles are
            // checked.
            if (offsetTileX == 0 && offsetTileY == 0)
            {
                rangeTest = false;
            }

            if (rangeTest)
            {
                // Sweeps every intermediate offset between 0 and the target offset. Example:
                // offset (-2, 1) gives x from -2 to 0 and y from 0 to 1, six lookups in total.
                var fromX = offsetTileX >= 0 ? 0 : offsetTileX;
                var toX = offsetTileX >= 0 ? offsetTileX : 0;
                var fromY = offsetTileY >= 0 ? 0 : offsetTileY;
                var toY = offsetTileY >= 0 ? offsetTileY : 0;

                for (var x = fromX; x <= toX; x++)
                {
                    for (var y = fromY; y <= toY; y++)
                    {
                        GetCollidingZonesForZones(sectors, zones, x, y, zonesList);
                    }
                }
            }
            else
            {
                GetCollidingZonesForZones(sectors, zones, offsetTileX, offsetTileY, zonesList);
            }

            // Broad-phase candidates are tested tile by tile, with the query zone shifted by the
            // offset and the candidate left in place. rangeTest is passed through to that test.
            for (var j = 0; j < zonesList.Count; j++)
            {
                var comparedZones = zonesList[j];
                if (comparedZones == zones)
                {
                    continue;
                }

                // If the query zone's actor is disabled, every candidate is skipped and nothing is
                // added.
                if (zones.ParentActor != null && !zones.ParentActor.Enabled)
                {
                    continue;
                }

                if (comparedZones.ParentActor != null && !comparedZones.ParentActor.Enabled)
                {
                    continue;
                }

                if (!Zones.IsZonesOccupiedTilesCollide(
                        zones,
                        offsetTileX, offsetTileY,
                        comparedZones,
                        0, 0,
                        rangeTest))
                {
                    continue;
                }

                listToFill.Add(comparedZones);
            }

            // The pooled list goes back to the pool with its index, so it must not be used after
            // this call.
            _poolZonesList.GiveBack(zonesList, index);
        }

        /// <summary>
        /// Broad phase: each occupied tile, shifted by the offset, is mapped to its sector, and
        /// that sector's zones are gathered with duplicates removed. C# integer division truncates
        /// toward zero, so tile -1 maps to sector 0, the same as tile 0.
        /// </summary>
        private void GetCollidingZonesForZones(Sectors sectors, Zones zones, int offsetTileX, int offsetTileY, System.Collections.Generic.List<Zones> listToFill)
        {
            for (var i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
            {
                zones.OccupiedTilesCoordinates.Get(i, out var x, out var y);

                var sectorY = (y + offsetTileY) / SECTOR_TILE_SIZE;
                var sectorX = (x + offsetTileX) / SECTOR_TILE_SIZE;

                var comparedZones = sectors.GetZones(sectorX, sectorY);

                for (var j = 0; j < comparedZones.Count; j++)
                {
                    var comparedZone = comparedZones[j];

                    if (comparedZone == zones)
                    {
                        continue;
                    }

                    if (zones.ParentActor != null && !zones.ParentActor.Enabled)
                    {
                        continue;
                    }

                    if (comparedZone.ParentActor != null && !comparedZone.ParentActor.Enabled)
                    {
                        continue;
                    }

                    // The linear Contains removes duplicates that come from a zone spanning
                    // several of the query zone's sectors, at a cost that grows with the size of
                    // the list.
                    if (listToFill.Contains(comparedZone))
                    {
                        continue;
                    }

                    listToFill.Add(comparedZone);
                }
            }
        }

        // Map Sectors

        public void InitMapSectors()
        {
            InitSectors(_mapSectors);
            // Without a current map the grid is sized but left empty.
            if (LevelComponent.Instance.CurrentMap != null)
            {
                var zones = LevelComponent.Instance.CurrentMap.Zones;
                Logger.Debug("{0} zones to add to sectors", zones.Count);
                foreach (var zns in zones)
                {
                    FillSectors(_mapSectors, zns);
                }
            }
        }

        public void GetCollidingMapZonesForZones(Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, System.Collections.Generic.List<Zones> listToFill)
        {
            GetCollidingZonesForZones(_mapSectors, zones, offsetTileX, offsetTileY, rangeTest, listToFill);
        }

        // Interactives sectors

        public void InitInteractiveSectors()
        {
            InitSectors(_interactiveSectors);
            UpdateInteractiveZones(true);
        }

        /// <summary>
        /// The init path adds every interactive, including disabled ones. Later calls refresh only
        /// enabled interactives, whose zones have presumably moved since the previous call.
        /// </summary>
        public void UpdateInteractiveZones(bool init = false)
        {
            var interactives = InteractivesComponent.Instance.InteractiveObjects;
            if (init)
            {
                var size = interactives.Count;
                for (var i = 0; i < size; i++)
                {
                    AddInteractive(interactives[i]);
                }

                return;
            }

            var number = interactives.Count;
            for (var i = 0; i < number; i++)
            {
                var interactiveObj = interactives[i];
                if (!interactiveObj.Enabled)
                {
                    continue;
                }

                UpdateZonesSectors(_interactiveSectors, interactiveObj.Actor.Zones);
            }
        }

        public void AddInteractive(InteractiveObject interactive)
        {
            // Objects without an actor or without zones are logged and skipped rather than added.
            if (_interactiveSectors != null && interactive != null && interactive.Actor != null && interactive.Actor.Zones != null)
            {
                _interactiveSectors.AddZones(interactive.Actor.Zones);
            }
            else
            {
                Logger.Warn("trying to add a wrong interactive");
            }
        }

        public void RemoveInteractive(InteractiveObject interactive)
        {
            // Objects without an actor or without zones are logged and left in the grid.
            if (interactive != null && interactive.Actor != null && interactive.Actor.Zones != null)
            {
                _interactiveSectors.RemoveZones(interactive.Actor.Zones);
            }
            else
            {
                Logger.Warn("trying to remove a wrong interactive");
            }
        }

        /// <summary>
        /// Same query as the map version, but against the interactive grid, which only stays
        /// current if UpdateInteractiveZones has run since the objects moved.
        /// </summary>
        public void GetCollidingInteractiveZonesForZones(Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, System.Collections.Generic.List<Zones> listToFill)
        {
            GetCollidingZonesForZones(_interactiveSectors, zones, offsetTileX, offsetTileY, rangeTest, listToFill);
        }
    }
}
