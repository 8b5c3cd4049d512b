using game.component;
using game.util;
using Microsoft.Xna.Framework;

namespace game.zone
{
    /// <summary>
    /// A, B and C are vertices relative to the parent. X0 to Y2 hold the absolute vertices and are
    /// filled only by UpdateCoordinates.
    /// </summary>
    public class TriangleZone : Zone
    {
        public Point A;
        public Point B;
        public Point C;

        public int X0;
        public int Y0;
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;

        /// <summary>
        /// Default constructor
        /// </summary>
        public TriangleZone() : base(ZoneShape.TRIANGLE)
        {
            // Point is a struct, so these start at (0,0).
            A = new Point();
            B = new Point();
            C = new Point();
        }

        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="xa"></param>
        /// <param name="ya"></param>
        /// <param name="xb"></param>
        /// <param name="yb"></param>
        /// <param name="xc"></param>
        /// <param name="yc"></param>
        public TriangleZone(int xa, int ya, int xb, int yb, int xc, int yc) : this()
        {
            // A, B and C are fields, so member assignment changes them in place. This would not
            // compile if they became properties.
            A.X = xa;
            A.Y = ya;
            B.X = xb;
            B.Y = yb;
            C.X = xc;
            C.Y = yc;
        }

        /// <summary>
        /// Constructor with Clone
        /// </summary>
        /// <param name="zoneToClone"></param>
        public TriangleZone(TriangleZone zoneToClone) : this(zoneToClone.A.X, zoneToClone.A.Y,
            zoneToClone.B.X, zoneToClone.B.Y, zoneToClone.C.X, zoneToClone.C.Y)
        {
            // Vertices come through the other constructor. X0 to Y2 are not copied and stay 0
            // until UpdateCoordinates runs.
            CenterX = zoneToClone.CenterX;
            CenterY = zoneToClone.CenterY;
            Left = zoneToClone.Left;
            Right = zoneToClone.Right;
            Top = zoneToClone.Top;
            Bottom = zoneToClone.Bottom;
            ZoneType = zoneToClone.ZoneType;
        }

        /// <summary>
        /// Clone mechanism
        /// </summary>
        /// <returns></returns>
        public override Zone Clone()
        {
            return new TriangleZone(this);
        }

        /// <summary>
        /// Visual debug implementation
        /// </summary>
        public override void VisualDebug(int offsetX, int offsetY, bool outline, Color color)
        {
            VisualDebugComponent.Instance.VisualDebugTriangleZone(this, offsetX, offsetY, outline, color);
        }

        /// <summary>
        /// Update coordinates
        /// </summary>
        /// <param name="parentX"></param>
        /// <param name="parentY"></param>
        public override void UpdateCoordinates(float parentX, float parentY)
        {
            // The casts truncate toward zero after adding the parent position.
            X0 = (int) (A.X + parentX);
            Y0 = (int) (A.Y + parentY);
            X1 = (int) (B.X + parentX);
            Y1 = (int) (B.Y + parentY);
            X2 = (int) (C.X + parentX);
            Y2 = (int) (C.Y + parentY);

            // Bounds are the min and max of the three vertices. Bottom is the smallest Y and Top
            // the largest.
            Left = X0;
            Left = X1 < Left ? X1 : Left;
            Left = X2 < Left ? X2 : Left;

            Right = X0;
            Right = X1 > Right ? X1 : Right;
            Right = X2 > Right ? X2 : Right;

            Bottom = Y0;
            Bottom = Y1 < Bottom ? Y1 : Bottom;
            Bottom = Y2 < Bottom ? Y2 : Bottom;

            Top = Y0;
            Top = Y1 > Top ? Y1 : Top;
            Top = Y2 > Top ? Y2 : Top;

            // Centroid with integer division. Example: (0,0), (30,0), (0,31) gives (10,10), since
            // 31/3 is 10.
            CenterX = (X0 + X1 + X2) / 3;
            CenterY = (Y0 + Y1 + Y2) / 3;
        }

        /// <summary>
        /// Check if a point is in the Zone
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <returns></returns>
        public override bool ContainsPoint(float offsetZoneX, float offsetZoneY, float pointX, float pointY)
        {
            return CollisionsUtil.PointWithTriangle(pointX, pointY,
                X0 + offsetZoneX, Y0 + offsetZoneY,
                X1 + offsetZoneX, Y1 + offsetZoneY,
                X2 + offsetZoneX, Y2 + offsetZoneY
            );
        }

        /// <summary>
        /// Check if a Zone intersects with a tile
        /// </summary>
        /// <param name="offsetZoneX"></param>
        /// <param name="offsetZoneY"></param>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <returns></returns>
        public override bool IntersectTile(float offsetZoneX, float offsetZoneY, int tileX, int tileY)
        {
            // The tile's center is passed as tileX*32+16, tileY*32+16.
            return CollisionsUtil.RectWithTriangle(tileX * 32, (tileX + 1) * 32, (tileY + 1) * 32,
                tileY * 32, tileX * 32 + 16, tileY * 32 + 16,
                X0 + offsetZoneX, Y0 + offsetZoneY, X1 + offsetZoneX,
                Y1 + offsetZoneY, X2 + offsetZoneX, Y2 + offsetZoneY,
                CenterX + offsetZoneX, CenterY + offsetZoneY);
        }

        /// <summary>
        /// Check if a triangle zone intersect a squarezone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="squareZone"></param>
        /// <param name="offsetCircleX"></param>
        /// <param name="offsetCircleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, SquareZone squareZone, float offsetCircleX,
            float offsetCircleY)
        {
            // Here offsetCircleX and offsetCircleY offset the square zone.
            return CollisionsUtil.RectWithTriangle(squareZone.Left + offsetCircleX, squareZone.Right + offsetCircleX,
                squareZone.Top + offsetCircleY, squareZone.Bottom + offsetCircleY,
                squareZone.CenterX + offsetCircleX, squareZone.CenterY + offsetCircleY,
                X0 + offsetX1, Y0 + offsetY1, X1 + offsetX1, Y1 + offsetY1, X2 + offsetX1,
                Y2 + offsetY1, CenterX + offsetX1, CenterY + offsetY1);
        }

        /// <summary>
        /// Check if a triangle zone intersect a circlezone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="circleZone"></param>
        /// <param name="offsetCircleX"></param>
        /// <param name="offsetCircleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, CircleZone circleZone, float offsetCircleX,
            float offsetCircleY)
        {
            return CollisionsUtil.CircleWithTriangle(circleZone.CenterX + offsetCircleX, circleZone.CenterY + offsetCircleY,
                circleZone.GetXRadius(), circleZone.GetYRadius(),
                X0 + offsetX1, Y0 + offsetY1, X1 + offsetX1, Y1 + offsetY1, X2 + offsetX1,
                Y2 + offsetY1, CenterX + offsetX1, CenterY + offsetY1);
        }

        /// <summary>
        /// Check if a triangle zone intersect another triangle zone
        /// </summary>
        /// <param name="offsetX1"></param>
        /// <param name="offsetY1"></param>
        /// <param name="triangleZone2"></param>
        /// <param name="offsetCircleX"></param>
        /// <param name="offsetCircleY"></param>
        /// <returns></returns>
        public override bool IntersectZone(float offsetX1, float offsetY1, TriangleZone triangleZone2, float offsetCircleX,
            float offsetCircleY)
        {
            // offsetCircleX and offsetCircleY offset the second triangle.
            return CollisionsUtil.TriangleWithTriangle(X0 + offsetX1, Y0 + offsetY1, X1 + offsetX1,
                Y1 + offsetY1, X2 + offsetX1, Y2 + offsetY1, CenterX + offsetX1,
                CenterY + offsetY1,
                triangleZone2.X0 + offsetCircleX, triangleZone2.Y0 + offsetCircleY,
                triangleZone2.X1 + offsetCircleX, triangleZone2.Y1 + offsetCircleY,
                triangleZone2.X2 + offsetCircleX,
                triangleZone2.Y2 + offsetCircleY, triangleZone2.CenterX + offsetCircleX,
                triangleZone2.CenterY + offsetCircleY);
        }
    }
}
