/*
 * Runs a grid A* search for one actor from its current tile to a target tile and returns a Path of
 * center points, or null when aborted. Set loads the action, the actor, the map size and the
 * actor's first collision zone, and builds the start and end nodes. FindPathToTarget then expands
 * four-neighbour tiles in F order, asking TestTileAvailability whether each tile is walkable and
 * which of nine probe positions inside it a foreign zone blocks. When no route reaches the target,
 * the closed node with the lowest H becomes the end, which gives a partial path. Lists, tile
 * grids, counters and pooled nodes persist between calls, so Reset must run before the finder is
 * reused and Set before each search.
 */
using System;
using System.Collections.Generic;
using System.Text;
using game.actor;
using game.component;
using game.interactive;
using game.logger;
using game.pool;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.ai;

public class AStarPathFinder
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(AStarPathFinder));

    /// <summary>
    /// Four-neighbour step offsets. Their index order is also the direction index used by the
    /// blocking switches in GetAvailableAdjacentNodes, so reordering this array would pair moves
    /// with the wrong blocked sides.
    /// </summary>
    private static readonly Point[] AroundPoints = {
        new(0, 1),
        new(1, 0),
        new(0, -1),
        new(-1, 0)
    };

    /// <summary>
    /// Four entries times four gives 16: the number of times one tile may be expanded as a parent
    /// before the search stops as unreachable.
    /// </summary>
    private static readonly int MaxCheck = AroundPoints.Length * 4;

    /// <summary>
    /// Sort order for the open list: lowest F first, with ties broken by G, then H, then K. After
    /// sorting, the node at index 0 is the next one to expand.
    /// </summary>
    private static readonly Comparison<PathNode> NodeFComparator = 
    (node1, node2) =>
    {
        var compare = node1.F.CompareTo(node2.F);
        if (compare != 0)
        {
            return compare;
        }
        compare = node1.G.CompareTo(node2.G);
        if (compare != 0)
        {
            return compare;
        }
        compare = node1.H.CompareTo(node2.H);
        if (compare != 0)
        {
            return compare;
        }
        return node1.K.CompareTo(node2.K);
    };

    /// <summary>
    /// Used only on the closed list when no path is found. The H difference is scaled by 1000 so H
    /// dominates and F only breaks ties; e.g. H 3 against H 5 gives -2000 plus the F difference, so
    /// the H 3 node comes first as long as that F difference stays under 2000.
    /// </summary>
    private static readonly Comparison<PathNode> NodeHComparator = (node1, node2) => (node1.H - node2.H) * 1000 + (node1.F - node2.F);

    private PathFindingAction _pathFindingAction;

    private Actor _actor;

    /// <summary>
    /// Nine probe offsets built in Set and added to a tile's position in TestTileAvailability; the
    /// index of each entry decides which Blocked flag of the PathTile it sets.
    /// </summary>
    private readonly Point[] _offsetZonePoints;


    /// <summary>
    /// Copy of the actor's zones, shifted by a base offset in Set and moved onto each tested tile
    /// to detect collisions.
    /// </summary>
    private readonly Zones _zones;


    private PathNode _startNode;

    private PathNode _endNode;

    /// <summary>
    /// Nodes waiting to be expanded; searched linearly and fully re-sorted on every iteration.
    /// </summary>
    private List<PathNode> _openList;

    /// <summary>
    /// Nodes already expanded; also the source of the closest partial end node when the target is
    /// never reached.
    /// </summary>
    private List<PathNode> _closedList;

    /// <summary>
    /// Per-finder node pool; nodes handed out during a search go back only when Reset calls the
    /// pool's Reset.
    /// </summary>
    private readonly PoolA<PathNode> _pathNodePool;

    private readonly List<PathNode> _pathNodesResult;

    /// <summary>
    /// Reused scratch list that GetAvailableAdjacentNodes fills with the neighbours of the current
    /// parent.
    /// </summary>
    private List<PathNode> _tmpList;

    /// <summary>
    /// Scratch list receiving the zones that collide with the actor at a tested tile.
    /// </summary>
    private List<Zones> _tmpZonesList;

    /// <summary>
    /// Per-tile state indexed [y, x], kept for one search so each tile's blocking flags computed by
    /// TestTileAvailability stay available to later neighbour checks.
    /// </summary>
    private PathTile[,] _pathTiles;

    /// <summary>
    /// How many times each tile, indexed [y, x], has been expanded as a parent; compared with
    /// MaxCheck.
    /// </summary>
    private int[,] _count;


    private PathRule _pathRule;

    private int _mapWidth;

    private int _mapHeight;

    /// <summary>
    /// Set by Abort and cleared only by Reset; checked between stages so that FindPathToTarget
    /// returns null.
    /// </summary>
    private bool _aborting;

    private bool _log;

    private string _logId;

    /// <summary>
    /// Shared counter that gives each finder's pool a distinct name.
    /// </summary>
    private static int _poolCount = 0;

    public AStarPathFinder()
    {
        // Each instance gets its own named pool; the builder supplies new PathNode instances and
        // passes PathNode.Reset as the cleanup action.
        _pathNodePool = PoolManager.Instance.GetPoolA<PathNode>(
            "AStarPathfinder_PathNodes_" + _poolCount++, 8192,
            new PoolObjectBuilderImpl<PathNode>(() => new PathNode(), pathNode => pathNode.Reset()), false, false
        );
        _pathRule = PathRule.STRICT;

        _zones = new Zones(0, 0);
        _offsetZonePoints = new Point[9];

        _openList = new List<PathNode>();
        _closedList = new List<PathNode>();

        _pathNodesResult = new List<PathNode>();
        _tmpList = new List<PathNode>();
        _tmpZonesList = new List<Zones>();

        // The tile grids have a fixed 150 by 150 size regardless of the map size read later in
        // Set; each PathTile is created once here and only reset afterwards.
        var tileLayerSize = 150;
        _pathTiles = new PathTile[tileLayerSize, tileLayerSize];
        _count = new int[tileLayerSize, tileLayerSize];
        for (var y = 0; y < tileLayerSize; y++)
        {
            for (var x = 0; x < tileLayerSize; x++)
            {
                _pathTiles[y, x] = new PathTile(x, y);
                _count[y, x] = 0;
            }
        }
    }

    /// <summary>
    /// Prepares one search for the given action. Must run on a fresh or Reset finder and before
    /// FindPathToTarget, because it stores the actor, map size, zones and start and end nodes that
    /// those methods read.
    /// </summary>
    public void Set(PathFindingAction pathFindingAction)
    {
        _pathFindingAction = pathFindingAction;
        // The actor is resolved through the interactive registered under the action's ActorId.
        _actor = InteractivesComponent.Instance.GetInteractiveObject(_pathFindingAction.ActorId).Actor;
        if (_log)
        {
            _logId = $"{_pathFindingAction.ActorId}-{_pathFindingAction.Id}";
        }
        _mapHeight = TileLayerComponent.Instance.Height;
        _mapWidth = TileLayerComponent.Instance.Width;

        var hasZone = _actor.Zones.Count > 0;
        // The base offset moves the first zone so that its X and Y land at 16; e.g. a zone at X 4,
        // Y 4 gets offsets 12 and 12.
        var xPosOffset = hasZone ? 16 - _actor.Zones[0].X : 0;
        var yPosOffset = hasZone ? 16 - _actor.Zones[0].Y : 0;

        _zones.Clear();
        _zones.BaseX = xPosOffset;
        _zones.BaseY = yPosOffset;
        _zones.AddRange(_actor.Zones.Clone());
        _zones.UpdateCoordinates();

        // Distances used for the probe points. Continuing the example with Width and Height 8:
        // offSouthY = 32-8-4-12 = 8, offNorthY = 8-4-12 = -8, offEastX = -8, offWestX = 8. Without
        // zones all four are zero, so every probe lands on the tile origin.
        var offSouthY = hasZone ? 32 - _actor.Zones[0].Height - _actor.Zones[0].Y - yPosOffset : 0;
        var offNorthY = hasZone ? _actor.Zones[0].Height - _actor.Zones[0].Y - yPosOffset : 0;
        var offEastX = hasZone ? _actor.Zones[0].Width - _actor.Zones[0].X - xPosOffset : 0;
        var offWestX = hasZone ? 32 - _actor.Zones[0].Width - _actor.Zones[0].X - xPosOffset : 0;

        // Index 0 stays at (0,0), and 1 to 8 go round the tile by combining the vertical and
        // horizontal offsets. TestTileAvailability maps index 0 to BlockedCenter, 1 to
        // BlockedNorth, 2 to BlockedNorthEast and so on up to 8 for BlockedNorthWest, so this
        // order and that switch must change together.
        for (var i = 0; i < _offsetZonePoints.Length; ++i)
        {
            _offsetZonePoints[i] = new Point(0, 0);
            switch (i)
            {
                case 0: break;
                case 1:
                    _offsetZonePoints[i] = new Point(0, offSouthY);
                    break;
                case 2:
                    _offsetZonePoints[i] = new Point(offWestX, offSouthY);
                    break;
                case 3:
                    _offsetZonePoints[i] = new Point(offWestX, 0);
                    break;
                case 4:
                    _offsetZonePoints[i] = new Point(offWestX, offNorthY);
                    break;
                case 5:
                    _offsetZonePoints[i] = new Point(0, offNorthY);
                    break;
                case 6:
                    _offsetZonePoints[i] = new Point(offEastX, offNorthY);
                    break;
                case 7:
                    _offsetZonePoints[i] = new Point(offEastX, 0);
                    break;
                case 8:
                    _offsetZonePoints[i] = new Point(offEastX, offSouthY);
                    break;
            }
        }

        // A zoned actor starts at the tile holding its first zone's center (the center divided by
        // 32), which can differ from TileX/TileY. Both the start and end nodes still record the
        // actor's tile as origin.
        if (_actor.Zones.Count > 0)
        {
            _startNode = GetPathNode(null, _actor.Zones[0].CenterX / 32,
                _actor.Zones[0].CenterY / 32,
                _pathFindingAction.TargetTilePosition.X, _pathFindingAction.TargetTilePosition.Y,
                _actor.TileX, _actor.TileY);
        }
        else
        {
            _startNode = GetPathNode(null, _actor.TileX, _actor.TileY,
                _pathFindingAction.TargetTilePosition.X, _pathFindingAction.TargetTilePosition.Y,
                _actor.TileX, _actor.TileY);
        }

        // The end node is the target tile. FindPathToTarget later replaces it with the discovered
        // node that carries the parent chain, or with the closest closed node.
        _endNode = GetPathNode(null, 
            _pathFindingAction.TargetTilePosition.X, _pathFindingAction.TargetTilePosition.Y,
            _pathFindingAction.TargetTilePosition.X, _pathFindingAction.TargetTilePosition.Y,
            _actor.TileX, _actor.TileY);
    }

    /// <summary>
    /// Returns the finder to an empty state for the next Set. It clears all lists, resets every
    /// PathTile and expansion count, returns pooled nodes and drops the action and actor, then
    /// returns this for chaining.
    /// </summary>
    public AStarPathFinder Reset()
    {
        if (_pathFindingAction != null)
        {
            Logger.Debug("Resetting pathfinder of action #{3} for actor {0} ( state : {1}computing - {2}done)",
                _pathFindingAction.ActorId, _pathFindingAction.Computing ? "" : "not ", _pathFindingAction.Done ? "" : "not ",
                _pathFindingAction.Id);
        }
        // These checks only warn; the reset proceeds regardless.
        if (_pathFindingAction == null)
        {
            Logger.Warn("Trying to reset an ongoing pathfinding with a pathfinding that should exist");
        }
        else if (!_aborting && _pathFindingAction.Computing)
        {
            Logger.Warn("Trying to reset an ongoing pathfinding outside aborting... seems fishy");
        }

        _zones.Clear();

        _openList.Clear();
        _closedList.Clear();
        _tmpList.Clear();
        _tmpZonesList.Clear();

        for (var y = 0; y < _pathTiles.GetLength(0); ++y)
        {
            for (var x = 0; x < _pathTiles.GetLength(1); ++x)
            {
                _pathTiles[y, x].Reset();
            }
        }

        for (var y = 0; y < _count.GetLength(0); ++y)
        {
            for (var x = 0; x < _count.GetLength(1); ++x)
            {
                _count[y, x] = 0;
            }
        }

        // Returns every node obtained during the search to the pool, so a Path must already have
        // copied the node centers before this call, as Path.Set does.
        _pathNodePool.Reset(_log ? _logId : null,
            _log ? $"Pathfinder reset - for action {_pathFindingAction.Id}" : null);
        if (_log)
        {
            _pathNodePool.CountLog(_logId, true, true);
        }

        _pathNodesResult.Clear();
        // Clearing the abort flag here is the only way a finder aborted once can search again.
        _aborting = false;
        _pathFindingAction = null;
        _actor = null;
        return this;
    }

    /// <summary>
    /// Only raises a flag. The running search notices it between stages and at the top of each loop
    /// iteration.
    /// </summary>
    public void Abort()
    {
        _aborting = true;
    }

    private PathNode GetPathNode(string logId = null, string logReason = null)
    {
        return _pathNodePool.Get(out _, logId, logReason);
    }

    /// <summary>
    /// Full node: takes a pooled node and fills in parent, position, target and origin through
    /// PathNode.Set; the log reason string is built only when logging.
    /// </summary>
    private PathNode GetPathNode(PathNode parentNode, int tileX, int tileY, int targetTileX, int targetTileY,
        int origTileX, int origTileY)
    {
        return (_log ? GetPathNode(_logId, $"Pathfinder get full node - for action {_pathFindingAction.Id}") : GetPathNode())
            .Set(parentNode, tileX, tileY, targetTileX, targetTileY, origTileX, origTileY);
    }

    /// <summary>
    /// Simple node holding only a center position; used for the exact target position and for the
    /// probe node in GetAvailableAdjacentNodes.
    /// </summary>
    private PathNode GetPathNode(int centerX, int centerY)
    {
        var pathNode = _log
            ? GetPathNode(_logId, $"Pathfinder get simple node - for action {_pathFindingAction.Id}")
            : GetPathNode();
        return pathNode.Set(centerX, centerY);
    }

    /// <summary>
    /// Runs the search with the given rule and returns a Path whose PathFound flag tells whether
    /// the target was reached; when it was not, the path leads to the closest node found. Returns
    /// null only when aborted. Expects Set to have run and the open list to be empty, as Reset
    /// leaves it.
    /// </summary>
    public Path FindPathToTarget(PathRule pathRule)
    {
        _pathNodesResult.Clear();
        _openList.Add(_startNode);

        var found = false;
        var pathFound = false;

        _pathRule = pathRule;

        if (_aborting)
        {
            Logger.Debug("Path not found : aborted");
            return null;
        }
        // Testing the start tile fills in its PathTile state and blocking flags before Compute
        // uses them.
        TestTileAvailability(_startNode.X, _startNode.Y);
        _startNode.Tile = _pathTiles[_startNode.Y, _startNode.X];
        _startNode.Compute();
        if (_aborting)
        {
            Logger.Debug("Path not found : aborted");
            return null;
        }

        if (_aborting)
        {
            Logger.Debug("Path not found : aborted");
            return null;
        }

        // When the start is already on the target, found is true, so the loop below is skipped and
        // the result holds only the start node, its last entry possibly replaced by the target
        // position.
        if (_startNode.Equals(_endNode))
        {
            found = true;
            pathFound = true;
        }

        if (_aborting)
        {
            Logger.Debug("Path not found : aborted");
            return null;
        }

        // A non-solid actor always takes the two-node direct path. A solid actor with Optimize
        // takes it only when its first zone can travel straight from its center to the end node's
        // center.
        if (pathRule.Optimize || _actor.InteractiveObject.Solid == InteractiveObject.SolidFalse)
        {
            var zone = _actor.Zones.Count > 0 ? _actor.Zones[0] : null;
            if (_actor.InteractiveObject.Solid == InteractiveObject.SolidFalse || zone != null &&
                InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(_actor, zone,
                    zone.CenterX, zone.CenterY, _endNode.CenterX, _endNode.CenterY))
            {
                // Direct path found
                Logger.Debug($"Direct path found !");
                _pathNodesResult.Add(_startNode);
                _pathNodesResult.Add(_endNode);
                // With an exact target position, the last node is swapped for a node at that
                // position, so the actor stops there rather than at the end node's center.
                if (_pathFindingAction.TargetPosition != MathUtils.PointNull)
                {
                    SetLastPathNode(_pathNodesResult,
                        GetPathNode(_pathFindingAction.TargetPosition.X, _pathFindingAction.TargetPosition.Y));
                }
                return new Path().Set(true, _pathNodesResult);
            }

            Logger.Debug("No direct path found - the pathfinder will now try to find a path");
        }

        while (!_aborting && !found)
        {
            try
            {
                if (_log)
                {
                    Logger.Debug($"{_pathFindingAction.Id}: openList.Count : {_openList.Count}");
                }

                // An exhausted open list means every reachable tile was expanded; the closest one
                // is picked after the loop.
                if (_openList.Count == 0)
                {
                    Logger.Debug("Exiting - open list is empty");
                    found = true;
                    pathFound = false;
                    break;
                }

                if (_log)
                {
                    var sb = new StringBuilder($"{_pathFindingAction.Id}: Sorting open list to get lowest F node : ");
                    for (var i = 0; i < _openList.Count; ++i)
                    {
                        sb.Append(_openList[i]).Append(" | ");
                    }

                    Logger.Debug(sb.ToString());
                }

                _openList.Sort(NodeFComparator);

                if (_log)
                {
                    var sb = new StringBuilder($"{_pathFindingAction.Id}: Sorted open list : ");
                    for (var i = 0; i < _openList.Count; ++i)
                    {
                        sb.Append(_openList[i]).Append(" | ");
                    }

                    Logger.Debug(sb.ToString());
                }

                // After sorting, index 0 has the lowest F. It moves to the closed list before its
                // neighbours are generated, so the closed-list check in GetAvailableAdjacentNodes
                // skips it from then on.
                var parentNode = _openList[0];
                _openList.RemoveAt(0);
                _closedList.Add(parentNode);

                if (_log)
                {
                    Logger.Debug($"{_pathFindingAction.Id}: Lowest F node is {parentNode}; Removed from open list and added to closed list");
                }

                // Stop rule: once a tile has been expanded MaxCheck (16) times, the search gives
                // up and falls back to the closest node.
                if (_count[parentNode.Y, parentNode.X] >= MaxCheck)
                {
                    Logger.Debug("Exiting - No path can be found");
                    found = true;
                    pathFound = false;
                    break;
                }

                GetAvailableAdjacentNodes(parentNode);

                if (_tmpList.Count > 0)
                {
                    if (_log)
                    {
                        Logger.Debug($"{_pathFindingAction.Id}: Handling adjacent tiles");
                    }

                    for (var i = 0; i < _tmpList.Count; ++i)
                    {
                        var node = _tmpList[i];
                        if (_log)
                        {
                            Logger.Debug($"{_pathFindingAction.Id}:  Adjacent tile : {node}");
                        }

                        PathNode openNode = null;
                        // Linear scan; if several open nodes match, the last match is kept.
                        for (var openNodeIndex = 0; openNodeIndex < _openList.Count; ++openNodeIndex)
                        {
                            if (_openList[openNodeIndex].Equals(node))
                            {
                                openNode = _openList[openNodeIndex];
                            }
                        }

                        if (openNode != null)
                        {
                            if (_log)
                            {
                                Logger.Debug($"{_pathFindingAction.Id}: - {node} is already in open list");
                            }

                            // Reparents only when reaching this open node through the current
                            // parent is cheaper; Compute then refreshes its scores from the new
                            // parent.
                            var tmp = openNode.ComputeG(parentNode);
                            if (tmp < openNode.G)
                            {
                                if (_log)
                                {
                                    Logger.Debug($"{_pathFindingAction.Id}: -> this is a shorter path {tmp}<{openNode.G}");
                                }

                                openNode.ParentNode = parentNode;
                                openNode.Compute();
                            }
                        }
                        else
                        {
                            if (_log)
                            {
                                Logger.Debug($"{_pathFindingAction.Id}: - {node} is not in open list > adding");
                            }

                            // The search stops as soon as the target is added to the open list,
                            // not when it is expanded. The added node becomes _endNode because it
                            // holds the parent chain used to build the result.
                            _openList.Add(node);
                            if (node.Equals(_endNode))
                            {
                                Logger.Debug("Exiting - path found");
                                _endNode = node;
                                found = true;
                                pathFound = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the search as not found, which keeps the closest-node
                // fallback.
                Logger.Error(e, "Error while computing path");
                found = true;
                pathFound = false;
                break;
            }
        }

        if (_aborting)
        {
            Logger.Debug("Path not found : aborted");
            return null;
        }

        if (!pathFound)
        {
            // Fallback end: the closed node with the lowest H, with ties decided by F, so the
            // actor moves as near the target as the explored area allows.
            _closedList.Sort(NodeHComparator);
            _endNode = _closedList[0];
            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: Path not found : trying to find the closest point of no path is found : {_endNode}");
            }
        }
        else
        {
            Logger.Debug("Path found");
        }

        {
            // Walks the parent links from the end node back to the start, inserting at the front
            // so the list runs from start to end.
            PathNode node = _endNode;
            while (node != null)
            {
                _pathNodesResult.Insert(0, node);
                node = node.ParentNode;
            }
        }
        if (_pathFindingAction.TargetPosition != MathUtils.PointNull)
        {
            SetLastPathNode(_pathNodesResult,
                GetPathNode(_pathFindingAction.TargetPosition.X, _pathFindingAction.TargetPosition.Y));
        }

        // Middle nodes on partly blocked tiles get their center recomputed from their neighbouring
        // nodes; the first and last entries keep their positions.
        for (var i = 1; i < _pathNodesResult.Count - 1; ++i)
        {
            var node = _pathNodesResult[i];
            var nextNode = _pathNodesResult[i + 1];
            var tile = node.Tile;
            if (tile != null && tile.State == PathTileState.BLOCKED_ZONE)
            {
                // Recompute position
                PathNode.ComputeCenterPosition(node, node.ParentNode, nextNode);
            }
        }
        
        // The shortcut pass runs after the centers are recomputed, so its line checks use the
        // final centers.
        if (_pathRule.Optimize)
        {
            OptimizePathNextOptim(_actor, _pathNodesResult);
        }

        return new Path().Set(pathFound, _pathNodesResult);
    }

    // We don't care if the point is free or not in this case - we just want to move as close as possible
    public void SetLastPathNode(List<PathNode> pathNodes, PathNode pathNodeToSetToLast)
    {
        // Overwrites the final entry instead of appending, so the node count stays the same.
        var index = pathNodes.Count > 0 ? pathNodes.Count - 1 : 0;
        pathNodes[index] = pathNodeToSetToLast;
    }

    /// <summary>
    /// Removes intermediate nodes that the actor's first zone can skip in a straight line, editing
    /// the list in place. Returns false when the list has two or fewer nodes or a check throws, and
    /// true otherwise. Only destinations within 2 tiles of the source on both axes are tried, and
    /// the final node is never a destination, so the final node and the one before it are always
    /// kept.
    /// </summary>
    public bool OptimizePathNextOptim(Actor actor, List<PathNode> pathToOptimize)
    {
        if (_log)
        {
            Logger.Debug($"{_pathFindingAction.Id}: Optimizing path : {pathToOptimize.Count} nodes");
        }
        if (pathToOptimize.Count > 2)
        {
            try
            {
                // An actor without zones throws here and the catch returns false; removals made
                // before an exception stay in the list.
                var zone = actor.Zones[0];
                for (var i = 0; i < pathToOptimize.Count-2; ++i)
                {
                    var source = pathToOptimize[i];
                    for (var j = i+2; j < pathToOptimize.Count-1; ++j)
                    {
                        var destination = pathToOptimize[j];

                        // If too far away we shortcut
                        if (Math.Abs(destination.X - source.X) > 2 ||
                            Math.Abs(destination.Y - source.Y) > 2)
                        {
                            if (_log)
                            {
                                Logger.Debug($"{_pathFindingAction.Id}: - Not optimizing between node #{i}({source}) and node #{j}({destination}) : too far ");
                            }
                            break;
                        }


                        var lineClear = InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(actor, zone,
                            source.CenterX, source.CenterY, destination.CenterX, destination.CenterY);
                        if (_log)
                        {
                            Logger.Debug($"{_pathFindingAction.Id}: - Optimizing between node #{i}({source}) and node #{j}({destination}) : Line {(lineClear ? "" : "NOT ")}clear");
                        }

                        if (lineClear)
                        {
                            // Trace with source i and destination j = i+2: when the line is clear,
                            // node i+1 is removed and j steps back, so the loop's ++j tests the
                            // next node, now at i+2, against the same source. Runs of clear lines
                            // thus collapse into one segment.
                            --j;
                            if (_log)
                            {
                                Logger.Debug($"{_pathFindingAction.Id}: - Removing node #{j}");
                            }
                            pathToOptimize.RemoveAt(j);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Error while trying to optimize path");
                return false;
            }

            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: Optimized path : {pathToOptimize.Count} nodes");
            }
        }
        else
        {
            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: Not Optimizable path");
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills _tmpList with new nodes for the up to four neighbours of parentNode that are inside
    /// the map, not yet closed, walkable and not cut off by zone blocking on either side. Also
    /// counts this expansion in _count.
    /// </summary>
    private void GetAvailableAdjacentNodes(PathNode parentNode)
    {
        if (_log)
        {
            Logger.Debug($"{_pathFindingAction.Id}: getting available adjacent nodes for {parentNode}");
        }

        _count[parentNode.Y, parentNode.X]++;
        _tmpList.Clear();

        var parentTile = parentNode.Tile;

        // One pooled probe node is reused for every direction; only its X and Y change, and it
        // serves just the closed-list lookup.
        var node = GetPathNode(0, 0);

        for (var i = 0; i < AroundPoints.Length; ++i)
        {
            node.X = AroundPoints[i].X + parentNode.X;
            node.Y = AroundPoints[i].Y + parentNode.Y;

            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: - testing adjacent node at [{node.X},{node.Y}]");
            }
            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: - - testing closed list");
            }
            if (_closedList.Contains(node))
            {
                if (_log)
                {
                    Logger.Debug($"{_pathFindingAction.Id}: - -> already in closed list - break");
                }
                continue;
            }

            // Check if zone blocks path
            if (parentTile != null && parentTile.State == PathTileState.BLOCKED_ZONE)
            {
                var blocked = false;
                switch (i)
                {
                    case 0:
                        blocked = parentTile.HorizontalPathBlockedNorth;
                        break;
                    case 1:
                        blocked = parentTile.VerticalPathBlockedEast;
                        break;
                    case 2:
                        blocked = parentTile.HorizontalPathBlockedSouth;
                        break;
                    case 3:
                        blocked = parentTile.VerticalPathBlockedWest;
                        break;

                }

                // This check is skipped while the closed list holds only the start node, so an
                // actor whose starting tile is zone-blocked can still move out of it.
                if (blocked && _closedList.Count > 1)
                {
                    if (_log)
                    {
                        Logger.Debug($"{_pathFindingAction.Id}: - -> next tile is not accessible because of zone blocking");
                    }
                    continue;
                }
            }

            var testResult = TestTileAvailability(node.X, node.Y);
            // Null means outside the map; in both cases the direction is skipped.
            if (testResult == null || testResult == PathTileState.BLOCKED_MASK)
            {
                continue;
            }

            // Check if zone blocks path
            if (testResult == PathTileState.BLOCKED_ZONE)
            {
                var zonePathTile = _pathTiles[node.Y, node.X];
                var blocked = false;
                switch (i)
                {
                    case 0:
                        blocked = zonePathTile.HorizontalPathBlockedSouth;
                        break;
                    case 1:
                        blocked = zonePathTile.VerticalPathBlockedWest;
                        break;
                    case 2:
                        blocked = zonePathTile.HorizontalPathBlockedNorth;
                        break;
                    case 3:
                        blocked = zonePathTile.VerticalPathBlockedEast;
                        break;
                }

                if (blocked)
                {
                    if (_log)
                    {
                        Logger.Debug($"{_pathFindingAction.Id}: - -> next tile is not accessible because of zone blocking");
                    }
                    continue;
                }
            }

            // The real neighbour is a fresh pooled node with the parent link; its tile is attached
            // before Compute runs.
            var pathNode = GetPathNode(parentNode, node.X, node.Y, _endNode.X, _endNode.Y, _actor.TileX, _actor.TileY);
            pathNode.Tile = _pathTiles[node.Y, node.X];
            pathNode.Compute();
            _tmpList.Add(pathNode);
            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: - adding new path node as available adjacent nodes : {pathNode}");
            }
        }

        if (_log)
        {
            Logger.Debug($"{_pathFindingAction.Id}: getting available adjacent nodes for {parentNode} : {_tmpList.Count} nodes found");
        }
    }

    /// <summary>
    /// Classifies the tile at (x, y) and stores the result in its PathTile. Returns null outside
    /// the map, BLOCKED_MASK when the tile layer refuses the actor, FREE for a non-solid actor, and
    /// BLOCKED_ZONE with direction flags when foreign zones overlap any probe point; otherwise it
    /// returns the state the tile already held.
    /// </summary>
    private PathTileState TestTileAvailability(int x, int y)
    {
        if (x >= 0 && x < _mapWidth && y >= 0 && y < _mapHeight)
        {
            var pathTile = _pathTiles[y, x];

            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: - - testing walkable tile at [{x},{y}]");
            }
            if (!TileLayerComponent.Instance.IsTileAvailable(_actor, x, y, _actor.ParentLayer))
            {
                if (_log)
                {
                    Logger.Debug($"{_pathFindingAction.Id}: - -> not walkable - break");
                }
                pathTile.State = PathTileState.BLOCKED_MASK;
                return PathTileState.BLOCKED_MASK;
            }

            // From here - we are not solid - so no need to go further
            if (_actor.InteractiveObject.Solid == InteractiveObject.SolidFalse)
            {
                if (_log)
                {
                    Logger.Debug($"{_pathFindingAction.Id}: - - actor not solid, tile is accessible at [{x},{y}]");
                }
                pathTile.State = PathTileState.FREE;
                return PathTileState.FREE;
            }

            // Moves the zone copy onto the tile; multiplying by 32 converts the tile index into
            // the coordinates the zones use, matching the division by 32 in Set.
            _zones.ComputeOccupiedTilesCoordinates(x * 32, y * 32);

            // Collects the zones that collide with the moved copy into _tmpZonesList; the
            // following loop drops those that should not block.
            InteractivesComponent.Instance.FilterCollidingOccupiedZoneOfActor(_zones, 0, 0,
                _tmpZonesList, true, true, false);
            for (var i = 0; i < _tmpZonesList.Count; ++i)
            {
                var zones = _tmpZonesList[i];

                // Zones without a parent actor stay in the list and later block through
                // DummyTileInteractive.
                if (zones.ParentActor != null)
                {
                    var removeFromList = false;
                    if (zones.ParentActor == _actor)
                    {
                        removeFromList = true;
                        if (_log)
                        {
                            Logger.Debug($"{_pathFindingAction.Id}: removing colliding zone {zones.ParentActor.Id} because it's from the actor");
                        }
                    }
                    else if (zones.ParentActor.InteractiveObject != null &&
                             !zones.ParentActor.InteractiveObject.Enabled)
                    {
                        removeFromList = true;
                        if (_log)
                        {
                            Logger.Debug($"{_pathFindingAction.Id}: removing colliding zone {zones.ParentActor.Id} because actor is not enabled");
                        }
                    }
                    else
                    {
                        if (zones.ParentActor.InteractiveObject != null)
                        {
                            // A zone is kept only when solidity holds both ways; if either side is
                            // not solid for the other, it is dropped.
                            if (!zones.ParentActor.InteractiveObject.IsSolidFor(_actor) ||
                                !_actor.InteractiveObject.IsSolidFor(zones.ParentActor))
                            {
                                removeFromList = true;
                                if (_log)
                                {
                                    Logger.Debug($"{_pathFindingAction.Id}: removing colliding zone {zones.ParentActor.Id} because it's not solid for actor {_actor.Id}");
                                }
                            }
                        }

                        // Any remaining zone of the target actor clears the whole list, so the
                        // tile counts as reachable even if other zones overlap it.
                        if (!removeFromList && zones.ParentActor.Id == _pathFindingAction.TargetActorId)
                        {
                            if (_log)
                            {
                                Logger.Debug(
                                    $"{_pathFindingAction.Id}: removing all colliding zones because it's the target actor {_pathFindingAction.TargetActorId} and it should be accessible everytime");
                            }

                            _tmpZonesList.Clear();
                            break;
                        }
                    }

                    if (removeFromList)
                    {
                        _tmpZonesList.Remove(zones);
                        // Stepping back after Remove stops the next zone, now at index i, from
                        // being skipped.
                        --i;
                    }
                }
            }

            if (_log)
            {
                Logger.Debug($"{_pathFindingAction.Id}: found {_tmpZonesList.Count} potential colliding zones");
            }

            if (_tmpZonesList.Count > 0)
            {
                var posX = x * 32;
                var posY = y * 32;

                // Each of the nine probe positions is tested against every remaining zone. A hit
                // marks the tile BLOCKED_ZONE and sets the Blocked flag for that probe index, and
                // several flags can be set on one tile.
                for (var i = 0; i < _offsetZonePoints.Length; i++)
                {
                    var offsetZonePoint = _offsetZonePoints[i];
                    var dstPosX = posX + offsetZonePoint.X;
                    var dstPosY = posY + offsetZonePoint.Y;

                    for (var j = 0; j < _tmpZonesList.Count; ++j)
                    {
                        var zone = _tmpZonesList[j];
                        InteractiveObject fromObject = null;

                        if (Zones.Intersect(_zones, dstPosX, dstPosY, zone, 0f, 0f))
                        {
                            var actor = zone.ParentActor;
                            if (actor != null && actor.InteractiveObject != null)
                            {
                                fromObject = actor.InteractiveObject;
                            }
                            else
                            {
                                fromObject = InteractivesComponent.DummyTileInteractive;
                            }

                            if (fromObject != null)
                            {
                                if (_log)
                                {
                                    Logger.Debug($"{_pathFindingAction.Id}: found potential blocking object : {fromObject.Id}");
                                }
                                pathTile.State = PathTileState.BLOCKED_ZONE;
                                switch (i)
                                {
                                    case 0:
                                        pathTile.BlockedCenter = true;
                                        break;
                                    case 1:
                                        pathTile.BlockedNorth = true;
                                        break;
                                    case 2:
                                        pathTile.BlockedNorthEast = true;
                                        break;
                                    case 3:
                                        pathTile.BlockedEast = true;
                                        break;
                                    case 4:
                                        pathTile.BlockedSouthEast = true;
                                        break;
                                    case 5:
                                        pathTile.BlockedSouth = true;
                                        break;
                                    case 6:
                                        pathTile.BlockedSouthWest = true;
                                        break;
                                    case 7:
                                        pathTile.BlockedWest = true;
                                        break;
                                    case 8:
                                        pathTile.BlockedNorthWest = true;
                                        break;
                                }
                            }
                        }
                    }
                }

                // Assigns the finder's array itself, not a copy, before the tile's Compute runs.
                pathTile.OffsetZonePoints = _offsetZonePoints;
                pathTile.Compute();
            }

            return pathTile.State;
        }

        return null;
    }
}
