using game.component;
using game.util;
using Microsoft.Xna.Framework;

namespace game.zone
{
    /// <summary>
    /// Axis-aligned box. X and Y offset its bottom-left corner (Left, Bottom) from the parent, and
    /// Top is the larger Y.
    /// </summary>
    public class SquareZone : Zone
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SquareZone() : base(ZoneShape.SQUARE)
        {
        }

        /// <summary>
        /// Simple constructor
        /// </summary>
        public SquareZone(int x, int y, int width, int height) : base(ZoneShape.SQUARE, x, y, width,
            height)
        {
        }

        /// <summary>
        /// Lets subclasses such as TileZone pass their own shape.
        /// </summary>
        protected SquareZone(ZoneShape type) : base(type)
        {
        }

        /// <summary>
        /// Constructor for heritage purpose (e.g. Tile with fixed size)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected SquareZone(ZoneShape type, int x, int y, int width, int height) : base(type, x, y,
            width, height)
        {
        }

        /// <summary>
        /// Constructor with clone
        /// </summary>
        /// <param name="zoneToClone"></param>
        public SquareZone(SquareZone zoneToClone) : base(ZoneShape.SQUARE, zoneToClone.X,
            zoneToClone.Y, zoneToClone.Width, zoneToClone.Height)
        {
            // Derived bounds are copied, so the clone is usable before UpdateCoordinates.
            CenterX = zoneToClone.CenterX;
            CenterY = zoneToClone.CenterY;
            Left = zoneToClone.Left;
            Right = zoneToClone.Right;
            Top = zoneToClone.Top;
            Bottom = zoneToClone.Bottom;
            ZoneType = zoneToClone.ZoneType;
        }

        /// <summary>
        /// Clone an instance
        /// </summary>
        /// <returns></returns>
        public override Zone Clone()
        {
            return new SquareZone(this);
        }

        /// <summary>
        /// Visual debugging of the zone
        /// </summary>
        public override void VisualDebug(int offsetX, int offsetY, bool outline, Color color)
        {
            VisualDebugComponent.Instance.VisualDebugSquareZone(this, offsetX, offsetY, outline, color);
        }

        /// <summary>
        /// Update coordinates
        /// </summary>
        public override void UpdateCoordinates(float parentX, float parentY)
        {
            // Example: parent (100,50), X=10, Y=5, Width=20, Height=9 gives Left 110, Right 130,
            // Bottom 55, Top 64, CenterX 120, CenterY 59. Halving uses integer division, so 9/2 is
            // 4.
            Left = (int) (parentX + X);
            Right = Left + Width;
            Bottom = (int) (parentY + Y);
            Top = Bottom + Height;
            CenterX = Left + Width / 2;
            CenterY = Bottom + Height / 2;
        }

        /// <summary>
        /// Check if the point is contained in the zone
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <returns></returns>
        public override bool ContainsPoint(float offsetZoneX, float offsetZoneY, float pointX, float pointY)
        {
            // Bounds are passed in the order left, right, top, bottom.
            return CollisionsUtil.PointWithRect(pointX, pointY, Left + offsetZoneX, Right + offsetZoneX,
                Top + offsetZoneY, Bottom + offsetZoneY);
        }

        /// <summary>
        /// Check if the tile intersect with the collision zone
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <returns></returns>
        public override bool IntersectTile(float offsetZoneX, float offsetZoneY, int tileX, int tileY)
        {
            // The tile is 32 units square; tile (tileX, tileY) starts at (tileX*32, tileY*32).
            return CollisionsUtil.RectWithRect(Left + offsetZoneX, Right + offsetZoneX, Top + offsetZoneY,
                Bottom + offsetZoneY, tileX * 32, (tileX + 1) * 32, (tileY + 1) * 32, tileY * 32);
        }

        /// <summary>
        /// Check if the Zone intersect a given zone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="squareZone"></param>
        /// <param name="offsetSquareX"></param>
        /// <param name="offsetSquareY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, SquareZone squareZone, float offsetSquareX,
            float offsetSquareY)
        {
            return CollisionsUtil.RectWithRect(Left + offsetX1, Right + offsetX1, Top + offsetY1, Bottom + offsetY1,
                squareZone.Left + offsetSquareX, squareZone.Right + offsetSquareX,
                squareZone.Top + offsetSquareY, squareZone.Bottom + offsetSquareY);
        }

        /// <summary>
        /// Check if the Zone intersect a given zone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="circleZone"></param>
        /// <param name="offsetCircleX"></param>
        /// <param name="offsetCircleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, CircleZone circleZone,
            float offsetCircleX, float offsetCircleY)
        {
            // Uses the same circle-first call as CircleZone, so the test gives the same answer
            // whichever zone starts it.
            return CollisionsUtil.CircleWithRect(circleZone.CenterX + offsetCircleX, circleZone.CenterY + offsetCircleY,
                circleZone.GetXRadius(), circleZone.GetYRadius(), Left + offsetX1, Right + offsetX1,
                Top + offsetY1, Bottom + offsetY1);
        }

        /// <summary>
        /// Check if the Zone intersect a given zone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="triangleZone"></param>
        /// <param name="offsetTriangleX"></param>
        /// <param name="offsetTriangleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, TriangleZone triangleZone,
            float offsetTriangleX, float offsetTriangleY)
        {
            // The box center is passed as well as its bounds.
            return CollisionsUtil.RectWithTriangle(Left + offsetX1, Right + offsetX1, Top + offsetY1,
                Bottom + offsetY1, CenterX + offsetX1, CenterY + offsetY1,
                triangleZone.X0 + offsetTriangleX, triangleZone.Y0 + offsetTriangleY,
                triangleZone.X1 + offsetTriangleX, triangleZone.Y1 + offsetTriangleY,
                triangleZone.X2 + offsetTriangleX, triangleZone.Y2 + offsetTriangleY,
                triangleZone.CenterX + offsetTriangleX, triangleZone.CenterY + offsetTriangleY);
        }
    }
}
