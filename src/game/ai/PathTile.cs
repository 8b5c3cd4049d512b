/*
 * Holds one grid tile's occupancy as a 3 by 3 grid of sub-cells (centre plus eight directions),
 * its state, and the offset points used to move a path node within the tile. Compute turns the
 * Blocked flags into a step cost and into flags for whole free or whole blocked rows and columns.
 * PathNode then reads these when it scores and positions nodes.
 */
using game.util;
using Microsoft.Xna.Framework;

namespace game.ai
{
    public class PathTile
    {
        public readonly int X;
        public readonly int Y;

        public PathTileState State;
        /// <summary>
        /// Step cost added by PathNode.ComputeG: 10 per blocked sub-cell, from 0 to 90.
        /// </summary>
        public int G;

        public bool BlockedCenter;
        public bool BlockedNorth;
        public bool BlockedNorthEast;
        public bool BlockedEast;
        public bool BlockedSouthEast;
        public bool BlockedSouth;
        public bool BlockedSouthWest;
        public bool BlockedWest;
        public bool BlockedNorthWest;
        public bool HorizontalPathThroughCenter;
        public bool HorizontalPathThroughNorth;
        public bool HorizontalPathThroughSouth;
        public bool VerticalPathThroughCenter;
        public bool VerticalPathThroughEast;
        public bool VerticalPathThroughWest;
        public bool HorizontalPathBlockedCenter;
        public bool HorizontalPathBlockedNorth;
        public bool HorizontalPathBlockedSouth;
        public bool VerticalPathBlockedCenter;
        public bool VerticalPathBlockedEast;
        public bool VerticalPathBlockedWest;

        /// <summary>
        /// Read by PathNode.ComputeCenterPosition with indices 1 to 8; it is not set or cleared in
        /// this class.
        /// </summary>
        public Point[] OffsetZonePoints;

        public PathTile(int x, int y)
        {
            State = PathTileState.FREE;
            X = x;
            Y = y;
        }

        public void Compute()
        {
            // Must be called again after any Blocked flag changes, or G and the derived flags go
            // stale. For example, with only the centre and north cells blocked, G = 20.
            G = 0;
            if (BlockedCenter) G += 1;
            if (BlockedNorth) G += 1;
            if (BlockedNorthEast) G += 1;
            if (BlockedEast) G += 1;
            if (BlockedSouthEast) G += 1;
            if (BlockedSouth) G += 1;
            if (BlockedSouthWest) G += 1;
            if (BlockedWest) G += 1;
            if (BlockedNorthWest) G += 1;
            G *= 10;

            // Computing path types
            HorizontalPathThroughCenter = !BlockedCenter && (!BlockedWest && !BlockedEast);
            // Each Through flag means all three cells of that row or column are free. For example,
            // HorizontalPathThroughNorth needs north-west, north and north-east to be free.
            HorizontalPathThroughNorth = !BlockedNorth && (!BlockedNorthWest && !BlockedNorthEast);
            HorizontalPathThroughSouth = !BlockedSouth && (!BlockedSouthWest && !BlockedSouthEast);

            VerticalPathThroughCenter = !BlockedCenter && (!BlockedNorth && !BlockedSouth);
            VerticalPathThroughEast = !BlockedEast && (!BlockedSouthEast && !BlockedNorthEast);
            VerticalPathThroughWest = !BlockedWest && (!BlockedSouthWest && !BlockedNorthWest);

            // Computing blocked or not blocked paths (same algorithm)
            HorizontalPathBlockedCenter = BlockedCenter && (BlockedWest && BlockedEast);
            // Each Blocked flag on a path means all three cells of that row or column are blocked,
            // the exact opposite condition of the matching Through flag.
            HorizontalPathBlockedNorth = BlockedNorth && (BlockedNorthEast && BlockedNorthWest);
            HorizontalPathBlockedSouth = BlockedSouth && (BlockedSouthEast && BlockedSouthWest);

            VerticalPathBlockedCenter = BlockedCenter && (BlockedNorth && BlockedSouth);
            VerticalPathBlockedEast = BlockedEast && (BlockedSouthEast && BlockedNorthEast);
            VerticalPathBlockedWest = BlockedWest && (BlockedSouthWest && BlockedNorthWest);
        }

        /// <summary>
        /// Clears the state, cost and every flag; X, Y and OffsetZonePoints are kept.
        /// </summary>
        public void Reset()
        {
            State = PathTileState.FREE;
            G = 0;

            BlockedCenter = false;
            BlockedNorth = false;
            BlockedNorthEast = false;
            BlockedEast = false;
            BlockedSouthEast = false;
            BlockedSouth = false;
            BlockedSouthWest = false;
            BlockedWest = false;
            BlockedNorthWest = false;
            HorizontalPathThroughCenter = false;
            HorizontalPathThroughNorth = false;
            HorizontalPathThroughSouth = false;
            VerticalPathThroughCenter = false;
            VerticalPathThroughEast = false;
            VerticalPathThroughWest = false;
            HorizontalPathBlockedCenter = false;
            HorizontalPathBlockedNorth = false;
            HorizontalPathBlockedSouth = false;
            VerticalPathBlockedCenter = false;
            VerticalPathBlockedEast = false;
            VerticalPathBlockedWest = false;
        }
    }
}
