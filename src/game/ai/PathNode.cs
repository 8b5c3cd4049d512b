/*
 * Represents one A* search node on a tile grid with 32 units per tile. Each node carries its
 * parent link, its F, G and H scores and a distance from the start. Set places the node at a tile
 * centre and derives H and K as ten times the straight-line tile distance. Compute adds the tile's
 * own cost to the parent's G. ComputeCenterPosition shifts the node's centre point within its
 * tile, using the direction from the previous to the next node and the tile's blocked sub-cells.
 * Every position change goes through SetCenterPosition, which keeps X, Y and the attached
 * collision Zones consistent with the centre point.
 */
using System;
using game.logger;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ai
{
    public class PathNode
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PathNode));

        /// <summary>
        /// Half-width of the square collision zone around the node centre; the square starts at
        /// (-3,-3) and spans 6 by 6.
        /// </summary>
        public static readonly int ZoneSize = 3;

        public int X;

        public int Y;

        /// <summary>
        /// Moved to the centre point by SetCenterPosition and used as the node's collision box.
        /// </summary>
        public readonly game.zone.Zones Zones;
        public PathNode ParentNode;
        public PathTile Tile;

        /// <summary>
        /// F = G + H, set by Compute. G is the accumulated step cost and H is ten times the
        /// straight-line tile distance to the target.
        /// </summary>
        public int F;
        public int G;
        public int H;
        public int K; // Distance from original position
        public int CenterX; // Position of step center coordinates. Used for target point as any point can be selected within an overlapping tile as long as there is no colliding zone or actor upon. e.g if someone is in front of the car, try with the next point in hte tile
        public int CenterY;

        public PathNode()
        {
            Zones = new game.zone.Zones(null, new game.zone.SquareZone(-ZoneSize, -ZoneSize, ZoneSize * 2, ZoneSize * 2));
        }

        public PathNode Set(PathNode parentNode, int tileX, int tileY, int targetTileX, int targetTileY, int origTileX,
            int origTileY)
        {
            ParentNode = parentNode;
            X = tileX;
            Y = tileY;
            // H and K are truncated to int. For example, tile (2,3) with target (5,7): dx 3, dy 4,
            // distance 5, so H = 50.
            H = (int)(10 * Math.Sqrt((Math.Pow(targetTileX - tileX, 2)) + (Math.Pow(targetTileY - tileY, 2))));
            K = (int)(10 * Math.Sqrt((Math.Pow(origTileX - tileX, 2)) + (Math.Pow(origTileY - tileY, 2))));
            // Used to compute exact position of car and ActorMovement so has to be on the middle of the node (as no tile can be blocked anymore)
            CenterX = (int)((X + .5F) * 32F);
            // For tile X = 2 the centre is (2 + 0.5) * 32 = 80. SetCenterPosition then gets back
            // 80 / 32 = 2, so X and Y are unchanged here.
            CenterY = (int)((Y + .5F) * 32F);

            SetCenterPosition(CenterX, CenterY);

            return this;
        }

        /// <summary>
        /// Places the node at an exact centre point, with X and Y taken from it, and zeroes H. The
        /// parent, K, G and F are left as they are.
        /// </summary>
        protected internal PathNode Set(int centerX, int centerY)
        {
            SetCenterPosition(centerX, centerY);
            H = 0;

            return this;
        }

        /// <summary>
        /// Only the parent, tile and the F, G and H scores are cleared; X, Y, K and the centre
        /// point keep their old values until the next Set.
        /// </summary>
        public PathNode Reset()
        {
            ParentNode = null;
            Tile = null;

            F = 0;
            G = 0;
            H = 0;

            return this;
        }

        /// <summary>
        /// Works on node.Tile and on X and Y of the neighbours, so all three nodes must be non-null
        /// and node.Tile must be set. Within this method, each OffsetZonePoints index is used with
        /// the matching direction's flags: 1 north, 2 north-east, 3 east, 4 south-east, 5 south, 6
        /// south-west, 7 west, 8 north-west.
        /// </summary>
        public static void ComputeCenterPosition(PathNode node, PathNode previousNode, PathNode nextNode)
        {
            // If the previous and next nodes share a tile, both flags are true and the horizontal
            // branch wins.
            var horizontalPath = previousNode.Y == nextNode.Y;
            var verticalPath = previousNode.X == nextNode.X;

            var centerOffset = new Point(0, 0);

            if (horizontalPath)
            {
                // When the centre row is free there is no shift. Otherwise the south row is tried
                // before the north row, and if neither row is free there is still no shift.
                if (node.Tile.HorizontalPathThroughCenter)
                {
                    // Nothing to do to get center like a boss
                }
                else
                {
                    if (node.Tile.HorizontalPathThroughSouth)
                    {
                        centerOffset += node.Tile.OffsetZonePoints[5];
                    }
                    else if (node.Tile.HorizontalPathThroughNorth)
                    {
                        centerOffset += node.Tile.OffsetZonePoints[1];
                    }
                }
            }
            else if (verticalPath)
            {
                if (node.Tile.VerticalPathThroughCenter)
                {
                    // Nothing to do to get center like a boss
                }
                else
                {
                    if (node.Tile.VerticalPathThroughWest)
                    {
                        centerOffset += node.Tile.OffsetZonePoints[7];
                    }
                    else if (node.Tile.VerticalPathThroughEast)
                    {
                        centerOffset += node.Tile.OffsetZonePoints[3];
                    }
                }
            }
            else
            {
                // For turns, movingEast is true when next.X is smaller than previous.X, and
                // movingSouth when next.Y is larger. The negations make movingWest and forwardX
                // the exact complements, so each else-if below is taken whenever its if is not.
                var movingEast = nextNode.X - previousNode.X < 0;
                var movingWest = !movingEast;
                var movingSouth = nextNode.Y - previousNode.Y > 0;
                var movingNorth = !movingSouth;
                var backwardX = nextNode.X < node.X;
                var forwardX = !backwardX;

                // East with south and west with north use the south-west and north-east corners;
                // the other two combinations use north-west and south-east. backwardX picks which
                // corner is preferred.
                if (movingEast)
                {
                    if (movingSouth)
                    {
                        if (backwardX)
                        {
                            // The preferred corner is used if it is free. The opposite corner is
                            // used only when the centre is blocked and that corner is free;
                            // otherwise the centre stays put.
                            if (!node.Tile.BlockedSouthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[6];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedNorthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[2];
                            }
                        }
                        else if (forwardX)
                        {
                            if (!node.Tile.BlockedNorthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[2];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedSouthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[6];
                            }
                        }
                    }
                    else if (movingNorth)
                    {
                        if (backwardX)
                        {
                            if (!node.Tile.BlockedNorthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[8];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedSouthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[4];
                            }
                        }
                        else if (forwardX)
                        {
                            if (!node.Tile.BlockedSouthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[4];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedNorthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[8];
                            }
                        }
                    }
                }
                else if (movingWest)
                {
                    if (movingSouth)
                    {
                        if (backwardX)
                        {
                            if (!node.Tile.BlockedNorthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[8];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedSouthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[4];
                            }
                        }
                        else if (forwardX)
                        {
                            if (!node.Tile.BlockedSouthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[4];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedNorthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[8];
                            }
                        }
                    }
                    else if (movingNorth)
                    {
                        if (backwardX)
                        {
                            if (!node.Tile.BlockedSouthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[6];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedNorthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[2];
                            }
                        }
                        else if (forwardX)
                        {
                            if (!node.Tile.BlockedNorthEast)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[2];
                            }
                            else if (node.Tile.BlockedCenter && !node.Tile.BlockedSouthWest)
                            {
                                centerOffset += node.Tile.OffsetZonePoints[6];
                            }
                        }
                    }
                }
            }

            // Goes through SetCenterPosition, so X and Y are recomputed from the shifted point and
            // the zone follows it.
            node.SetCenterPosition(node.CenterX + centerOffset.X, node.CenterY + centerOffset.Y);
        }

        public void Compute()
        {
            // For example, a parent with G 20 and a tile with two blocked cells (Tile.G 20) give G
            // = 40; with H = 50 this makes F = 90. A tile with no blocked cells adds 0 to G.
            G = ComputeG(ParentNode);
            F = G + H;
        }

        public int ComputeG(PathNode parentNode)
        {
            // A start node with no parent has G 0; a node without a tile inherits its parent's G
            // unchanged.
            if (parentNode != null) return parentNode.G + (Tile != null ? Tile.G : 0);
            return 0;
        }

        public override bool Equals(object obj)
        {
            // Equality and hashing use X and Y only, so nodes on the same tile match in sets and
            // dictionaries even with different centres, parents or scores.
            return obj is PathNode node && node.X == X && node.Y == Y;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return $"Node [{X},{Y}] - F:{F}   G:{G}   H:{H}";
        }

        public void SetCenterPosition(int centerX, int centerY)
        {
            CenterX = centerX;
            CenterY = centerY;
            // Integer division by 32 maps the centre back to its tile, for example 80 gives 2 and
            // 95 gives 2.
            X = centerX / 32;
            Y = centerY / 32;
            Zones.BaseX = CenterX;
            Zones.BaseY = CenterY;
            // Called after BaseX and BaseY change so the zone's coordinates follow the new centre.
            Zones.UpdateCoordinates();
        }
    }
}
