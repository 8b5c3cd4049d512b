using game.component;
using game.util;
using Microsoft.Xna.Framework;

namespace game.zone
{
    /// <summary>
    /// Width and Height act as the X and Y radii of an ellipse, not as diameters. X and Y offset
    /// the center from the parent.
    /// </summary>
    public class CircleZone : Zone
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CircleZone() : base(ZoneShape.CIRCLE)
        {
        }

        /// <summary>
        /// Simple Constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public CircleZone(int x, int y, int width, int height) : base(ZoneShape.CIRCLE, x, y,
            width, height)
        {
        }

        /// <summary>
        /// Constructor clone
        /// </summary>
        /// <param name="zoneToClone"></param>
        public CircleZone(CircleZone zoneToClone) : base(ZoneShape.CIRCLE, zoneToClone.X,
            zoneToClone.Y, zoneToClone.Width, zoneToClone.Height)
        {
            // Derived bounds are copied too, so a clone can be tested before its next
            // UpdateCoordinates.
            CenterX = zoneToClone.CenterX;
            CenterY = zoneToClone.CenterY;
            Left = zoneToClone.Left;
            Right = zoneToClone.Right;
            Top = zoneToClone.Top;
            Bottom = zoneToClone.Bottom;
            ZoneType = zoneToClone.ZoneType;
        }

        /// <summary>
        /// Clone mechanism implementation
        /// </summary>
        /// <returns></returns>
        public override Zone Clone()
        {
            return new CircleZone(this);
        }

        /// <summary>
        /// Visual debugging
        /// </summary>
        public override void VisualDebug(int offsetX, int offsetY, bool outline, Color color)
        {
            VisualDebugComponent.Instance.VisualDebugCircleZone(this, offsetX, offsetY, outline, color);
        }

        /// <summary>
        /// Update coordinates
        /// </summary>
        public override void UpdateCoordinates(float parentX, float parentY)
        {
            // Example: parent (100,50), X=10, Y=5, Width=8, Height=4 gives center (110,55), Left
            // 102, Right 118, Top 59, Bottom 51. Top is the larger Y. The casts truncate toward
            // zero.
            CenterX = (int) (parentX + X);
            CenterY = (int) (parentY + Y);
            Left = CenterX - Width;
            Right = CenterX + Width;
            Top = CenterY + Height;
            Bottom = CenterY - Height;
        }

        /// <summary>
        /// Check if a point is included in the Zone
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <returns></returns>
        public override bool ContainsPoint(float offsetZoneX, float offsetZoneY, float pointX, float pointY)
        {
            // Offsets are applied per query and never stored in the zone.
            return CollisionsUtil.PointWithCircle(pointX, pointY, CenterX + offsetZoneX,
                CenterY + offsetZoneY, GetXRadius(), GetYRadius());
        }

        /// <summary>
        /// Check if the Zone intersect a given tile
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <returns></returns>
        public override bool IntersectTile(float offsetZoneX, float offsetZoneY, int tileX, int tileY)
        {
            // Tiles are 32 units square. Tile (2,3) spans x 64 to 96 and y 96 to 128, passed in
            // the order left, right, top, bottom.
            return CollisionsUtil.CircleWithRect(CenterX + offsetZoneX, CenterY + offsetZoneY, GetXRadius(),
                GetYRadius(), tileX * 32, (tileX + 1) * 32, (tileY + 1) * 32,
                tileY * 32);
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
            return CollisionsUtil.CircleWithRect(CenterX + offsetX1, CenterY + offsetY1, GetXRadius(), GetYRadius(),
                squareZone.Left + offsetSquareX, squareZone.Right + offsetSquareX,
                squareZone.Top + offsetSquareY, squareZone.Bottom + offsetSquareY);
        }

        /// <summary>
        /// Check if the Zone intersect a given zone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="circleZone2"></param>
        /// <param name="offsetCircleX"></param>
        /// <param name="offsetCircleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, CircleZone circleZone2, float offsetCircleX,
            float offsetCircleY)
        {
            return CollisionsUtil.CircleWithCircle(CenterX + offsetX1, CenterY + offsetY1, GetXRadius(), GetYRadius(),
                circleZone2.CenterX + offsetCircleX, circleZone2.CenterY + offsetCircleY,
                circleZone2.GetXRadius(), circleZone2.GetYRadius());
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
            return CollisionsUtil.CircleWithTriangle(CenterX + offsetX1, CenterY + offsetY1, GetXRadius(), GetYRadius(),
                triangleZone.X0 + offsetTriangleX, triangleZone.Y0 + offsetTriangleY,
                triangleZone.X1 + offsetTriangleX, triangleZone.Y1 + offsetTriangleY,
                triangleZone.X2 + offsetTriangleX, triangleZone.Y2 + offsetTriangleY,
                triangleZone.CenterX + offsetTriangleX, triangleZone.CenterY + offsetTriangleY);
        }

        /// <summary>
        /// The radius is the full Height, not half of it.
        /// </summary>
        public int GetYRadius()
        {
            return Height;
        }

        /// <summary>
        /// The radius is the full Width, not half of it.
        /// </summary>
        public int GetXRadius()
        {
            return Width;
        }
    }
}
