using System;
using game.pool;
using Microsoft.Xna.Framework;

namespace game.util
{
    /// <summary>
    /// Overlap tests between axis-aligned rectangles, triangles and "circles" that have separate X
    /// and Y radii (ellipses). Rectangles are given by their edges with top &gt;= bottom. Boundary
    /// contact counts as a hit.
    /// </summary>
    public abstract class CollisionsUtil
    {
        /// <summary>
        /// Checks if a point is inside a rectangle
        /// </summary>
        /// <param name="pointX">PointX coordinate</param>
        /// <param name="pointY">PointY coordinate</param>
        /// <param name="rectLeft">Rectangle left X participant</param>
        /// <param name="rectRight">Rectangle right X participant</param>
        /// <param name="rectTop">Rectangle top Y participant</param>
        /// <param name="rectBottom">Rectangle bottom Y participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool PointWithRect(float pointX, float pointY, float rectLeft, float rectRight, float rectTop, float rectBottom)
        {
            // Edges are inclusive, and rectTop must be the larger Y: with rectTop < rectBottom no
            // point matches.
            return (pointX >= rectLeft && pointX <= rectRight && pointY >= rectBottom && pointY <= rectTop);
        }

        /// <summary>
        /// Checks if a point is inside or touching a circle
        /// <para>/!\ Inefficient as it is emulated with an ellipse /!\</para>
        /// </summary>
        /// <param name="pointX">PointX coordinate</param>
        /// <param name="pointY">PointY coordinate</param>
        /// <param name="circleCenterX">Circle X coordinate relative to its center</param>
        /// <param name="circleCenterY">Circle Y coordinate relative to its center</param>
        /// <param name="circleRadiusX">Circle radius on X axis</param>
        /// <param name="circleRadiusY">Circle radius on Y axis</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool PointWithCircle(float pointX, float pointY, float circleCenterX, float circleCenterY, float circleRadiusX, float circleRadiusY)
        {
            // Optimization
            if (PointWithRect(pointX, pointY, circleCenterX - circleRadiusX, circleCenterX + circleRadiusX, circleCenterY + circleRadiusY, circleCenterY - circleRadiusY) == false)
                return false;
            // Ellipse check
            // x^2/a^2+y^2/b^2<=1
            return (Math.Pow(pointX - circleCenterX, 2) / Math.Pow(circleRadiusX, 2)) + (Math.Pow(pointY - circleCenterY, 2) / Math.Pow(circleRadiusY, 2)) <= 1;
        }

        /// <summary>
        /// Checks if a point is inside or touching a triangle
        /// </summary>
        /// <param name="pointX">PointX coordinate</param>
        /// <param name="pointY">PointY coordinate</param>
        /// <param name="triangleX0">Triangle first X participant</param>
        /// <param name="triangleY0">Triangle first Y participant</param>
        /// <param name="triangleX1">Triangle second X participant</param>
        /// <param name="triangleY1">Triangle second Y participant</param>
        /// <param name="triangleX2">Triangle third X participant</param>
        /// <param name="triangleY2">Triangle third Y participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool PointWithTriangle(float pointX, float pointY, float triangleX0, float triangleY0, float triangleX1, float triangleY1, float triangleX2, float triangleY2)
        {
            /* s is the variable that will define if it is inside or outside of the triangle */
            float d1, d2, d3;
            float s1, s2;
            bool s;
            d1 = pointX - triangleX2;
            d2 = pointY - triangleY2;
            // d3 is twice the signed area of the triangle. Its sign follows the vertex winding,
            // which is why both branches below exist. Collinear vertices give d3 = 0.
            d3 = (triangleY1 - triangleY2) * (triangleX0 - triangleX2) + (triangleX2 - triangleX1) * (triangleY0 - triangleY2);
            // s1 and s2 are the weights of vertex 0 and vertex 1, scaled by d3; the weight of
            // vertex 2 is d3 - s1 - s2. The point is inside when all three share the sign of d3.
            // Example: triangle (0,0), (2,0), (0,2) and point (0.5,0.5) give d3 = 4, s1 = 2, s2 =
            // 1; since s1 + s2 = 3 <= 4, the point is inside.
            s1 = (triangleY1 - triangleY2) * d1 + (triangleX2 - triangleX1) * d2;
            s2 = (triangleY2 - triangleY0) * d1 + (triangleX0 - triangleX2) * d2;
            // With d3 = 0 the else branch runs, and only points with s1 = s2 = 0 pass.
            if (d3 < 0)
                s = (s1 <= 0) && (s2 <= 0) && (s1 + s2 >= d3);
            else
                s = (s1 >= 0) && (s2 >= 0) && (s1 + s2 <= d3);
            return s;
        }

        /// <summary>
        /// Checks if a rectangle overlaps another
        /// </summary>
        /// <param name="rect1Left">First rectangle left X participant</param>
        /// <param name="rect1Right">First rectangle right X participant</param>
        /// <param name="rect1Top">First rectangle top Y participant</param>
        /// <param name="rect1Bottom">First rectangle bottom Y participant</param>
        /// <param name="rect2Left">Second rectangle left X participant</param>
        /// <param name="rect2Right">Second rectangle right X participant</param>
        /// <param name="rect2Top">Second rectangle top Y participant</param>
        /// <param name="rect2Bottom">Second rectangle bottom Y participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool RectWithRect(float rect1Left, float rect1Right, float rect1Top, float rect1Bottom, float rect2Left, float rect2Right, float rect2Top, float rect2Bottom)
        {
            // Overlap on both axes with inclusive ends, so rectangles that share only an edge or a
            // corner collide. Top must be >= bottom for each rectangle.
            return (rect1Left <= rect2Right) && (rect2Left <= rect1Right) && (rect1Bottom <= rect2Top) && (rect2Bottom <= rect1Top);
        }

        /// <summary>
        /// Checks if a circle overlaps another
        /// <para>/!\ Inefficient as it is emulated with ellipses /!\</para>
        /// </summary>
        /// <param name="circle1CenterX">First circle X participant</param>
        /// <param name="circle1CenterY">First circle Y participant</param>
        /// <param name="circle1RadiusX">First circle radius on X axis</param>
        /// <param name="circle1RadiusY">First circle radius on Y axis</param>
        /// <param name="circle2CenterX">Second circle X participant</param>
        /// <param name="circle2CenterY">Second circle Y participant</param>
        /// <param name="circle2RadiusX">Second circle radius on X axis</param>
        /// <param name="circle2RadiusY">Second circle radius on Y axis</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool CircleWithCircle(float circle1CenterX, float circle1CenterY, float circle1RadiusX, float circle1RadiusY, float circle2CenterX, float circle2CenterY, float circle2RadiusX, float circle2RadiusY)
        {
            /// Optimization
            if (!(Math.Abs(circle1CenterX - circle2CenterX) <= circle1RadiusX + circle2RadiusX && Math.Abs(circle1CenterY - circle2CenterY) <= circle1RadiusY + circle2RadiusY))
                return false;
            /// ellipse-line method
            float a = circle1RadiusY / circle1RadiusX;
            // X is scaled by a = circle1RadiusY / circle1RadiusX, which turns circle 1 into a true
            // circle of radius circle1RadiusY. x, y is then the offset between the centres in that
            // scaled space.
            float x = circle2CenterX * a - circle1CenterX * a;
            float y = circle2CenterY - circle1CenterY;
            // Direction of the centre line, used to measure circle 2's radius along it.
            float angle = (float)Math.Atan2(y, x);
            /* maximal distance */
            double maxDist = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
            /* minimal distance */
            float rx = circle2RadiusX * a;
            float ry = circle2RadiusY;
            // Polar radius of the scaled circle 2 in that direction, rx * ry / sqrt((ry cos)^2 +
            // (rx sin)^2), plus the radius of circle 1. Example: two unit circles 1.5 apart on X
            // give minDist = 1 + 1 = 2 and maxDist = 1.5, so they collide.
            double minDist = rx * ry / Math.Sqrt(Math.Pow(ry * Math.Cos(angle), 2) + Math.Pow(rx * Math.Sin(angle), 2)) + circle1RadiusY;
            return maxDist <= minDist;
        }

        /// <summary>
        /// Checks if a triangle overlaps another
        /// </summary>
        /// <param name="triangle1X0">First triangle first X participant</param>
        /// <param name="triangle1Y0">First triangle first Y participant</param>
        /// <param name="triangle1X1">First triangle second X participant</param>
        /// <param name="triangle1Y1">First triangle second Y participant</param>
        /// <param name="triangle1X2">First triangle third X participant</param>
        /// <param name="triangle1Y2">First triangle third Y participant</param>
        /// <param name="triangle1CenterX">First triangle X center participant</param>
        /// <param name="triangle1CenterY">First triangle Y center participant</param>
        /// <param name="triangle2X0">Second triangle first X participant</param>
        /// <param name="triangle2Y0">Second triangle first Y participant</param>
        /// <param name="triangle2X1">Second triangle second X participant</param>
        /// <param name="triangle2Y1">Second triangle second Y participant</param>
        /// <param name="triangle2X2">Second triangle third X participant</param>
        /// <param name="triangle2Y2">Second triangle third Y participant</param>
        /// <param name="triangle2CenterX">Second triangle X center participant</param>
        /// <param name="triangle2CenterY">Second triangle Y center participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool TriangleWithTriangle(float triangle1X0, float triangle1Y0, float triangle1X1, float triangle1Y1, float triangle1X2, float triangle1Y2, float triangle1CenterX, float triangle1CenterY, float triangle2X0, float triangle2Y0, float triangle2X1, float triangle2Y1, float triangle2X2, float triangle2Y2, float triangle2CenterX, float triangle2CenterY)
        {
            /// Optimization
            if (PointWithTriangle(triangle1CenterX, triangle1CenterY, triangle2X0, triangle2Y0, triangle2X1, triangle2Y1, triangle2X2, triangle2Y2))
                return true;
            // When one triangle lies wholly inside the other, no edges cross. These two centre
            // tests are what catch containment, and they rely on each centre lying inside its own
            // triangle.
            if (PointWithTriangle(triangle2CenterX, triangle2CenterY, triangle1X0, triangle1Y0, triangle1X1, triangle1Y1, triangle1X2, triangle1Y2))
                return true;

            // Both lists go back to the pool in the finally block, including on the early returns
            // inside the loops. Each GiveBack needs the id returned by its own Get.
            var listArrayStruct = _listArrayFloatPool.Get(out int idListArrayStruct1);
            var listArrayStruct2 = _listArrayFloatPool.Get(out int idListArrayStruct2);
            try
            {
                // Each edge is stored as four floats (startX, startY, endX, endY). The 12 floats
                // hold the edges 0->1, 1->2 and 2->0, so Size / 4 is 3.
                listArrayStruct.Add(triangle1X0).Add(triangle1Y0).Add(triangle1X1).Add(triangle1Y1).Add(triangle1X1).Add(triangle1Y1).Add(triangle1X2).Add(triangle1Y2).Add(triangle1X2).Add(triangle1Y2).Add(triangle1X0).Add(triangle1Y0);
                listArrayStruct2.Add(triangle2X0).Add(triangle2Y0).Add(triangle2X1).Add(triangle2Y1).Add(triangle2X1).Add(triangle2Y1).Add(triangle2X2).Add(triangle2Y2).Add(triangle2X2).Add(triangle2Y2).Add(triangle2X0).Add(triangle2Y0);
                /// Loops on every line of each triangle, and checks it with every line of the other one
                for (int i = 0; i < listArrayStruct.Size / 4; i++)
                {
                    var k = i * 4;
                    float line1X0 = listArrayStruct[k], line1Y0 = listArrayStruct[k + 1], line1X1 = listArrayStruct[k + 2], line1Y1 = listArrayStruct[k + 3];
                    // Every edge of one triangle is tested against every edge of the other, so at
                    // most 3 x 3 = 9 segment tests run.
                    for (int j = 0; j < listArrayStruct2.Size / 4; j++)
                    {
                        // k can be reused here because the outer edge was already copied into
                        // locals.
                        k = j * 4;
                        float line2X0 = listArrayStruct2[k], line2Y0 = listArrayStruct2[k + 1], line2X1 = listArrayStruct2[k + 2], line2Y1 = listArrayStruct2[k + 3];
                        if (IntersectSegment(line1X0, line1Y0, line1X1, line1Y1, line2X0, line2Y0, line2X1, line2Y1))
                            return true;
                    }
                }
            }
            finally
            {
                _listArrayFloatPool.GiveBack(listArrayStruct, idListArrayStruct1);
                _listArrayFloatPool.GiveBack(listArrayStruct2, idListArrayStruct2);
            }
            return false;
        }

        /// <summary>
        /// Checks if a circle overlaps a rectangle
        /// </summary>
        /// <param name="circleCenterX">Circle X participant</param>
        /// <param name="circleCenterY">Circle Y participant</param>
        /// <param name="circleRadiusX">Circle radius on X axis</param>
        /// <param name="circleRadiusY">Circle radius on Y axis</param>
        /// <param name="rectLeft">Rectangle left X participant</param>
        /// <param name="rectRight">Rectangle right X participant</param>
        /// <param name="rectTop">Rectangle top Y participant</param>
        /// <param name="rectBottom">Rectangle bottom Y participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool CircleWithRect(float circleCenterX, float circleCenterY, float circleRadiusX, float circleRadiusY, float rectLeft, float rectRight, float rectTop, float rectBottom)
        {
            // p becomes the point of the rectangle closest to the circle centre, found by clamping
            // the centre to the rectangle on each axis.
            Vector2 p = Vector2.Zero;
            bool done = false;
            if (circleCenterX > rectRight)
                p.X = rectRight;
            else if (circleCenterX < rectLeft)
                p.X = rectLeft;
            else
            {
                p.X = circleCenterX;
                // The centre lies within the rectangle's X range, so the X axis cannot rule the
                // pair out.
                done = true;
            }
            if (!done)
            {
                // The nearest vertical edge is farther away than the X radius, so no overlap is
                // possible.
                done = Math.Abs(circleCenterX - p.X) <= circleRadiusX;
                if (!done)
                    return false;
            }

            bool done2 = false;
            // Same clamp on Y, which relies on rectTop >= rectBottom.
            if (circleCenterY > rectTop)
                p.Y = rectTop;
            else if (circleCenterY < rectBottom)
                p.Y = rectBottom;
            else
            {
                p.Y = circleCenterY;
                done2 = true;
            }
            if (!done2)
            {
                done2 = Math.Abs(circleCenterY - p.Y) <= circleRadiusY;
                if (!done2)
                    return false;
            }
            // When the centre is inside the rectangle, dx = dy = 0, maxDist is 0 and the test
            // passes.
            float dx = p.X - circleCenterX;
            float dy = p.Y - circleCenterY;
            float angle = (float)Math.Atan2(dy, dx);
            double maxDist = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
            float rx = circleRadiusX;
            float ry = circleRadiusY;
            // Radius of the ellipse in the direction of p; the shapes collide when p lies within
            // it. Example: radii (2, 1), centre (0, 0) and a rectangle spanning 1.5..4 on X and
            // -1..1 on Y give p = (1.5, 0), angle 0 and minDist = 2. Since maxDist = 1.5, they
            // collide.
            double minDist = rx * ry / Math.Sqrt(Math.Pow(ry * Math.Cos(angle), 2) + Math.Pow(rx * Math.Sin(angle), 2));
            return maxDist <= minDist;
        }

        /// <summary>
        /// Checks if a circle overlaps a triangle
        /// </summary>
        /// <param name="circleCenterX">Circle X participant</param>
        /// <param name="circleCenterY">Circle Y participant</param>
        /// <param name="circleRadiusX">Circle radius on X axis</param>
        /// <param name="circleRadiusY">Circle radius on Y axis</param>
        /// <param name="triangleX0">Triangle first X participant</param>
        /// <param name="triangleY0">Triangle first Y participant</param>
        /// <param name="triangleX1">Triangle second X participant</param>
        /// <param name="triangleY1">Triangle second Y participant</param>
        /// <param name="triangleX2">Triangle third X participant</param>
        /// <param name="triangleY2">Triangle third Y participant</param>
        /// <param name="triangleCenterX">Triangle X center participant</param>
        /// <param name="triangleCenterY">Triangle Y center participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool CircleWithTriangle(float circleCenterX, float circleCenterY, float circleRadiusX, float circleRadiusY, float triangleX0, float triangleY0, float triangleX1, float triangleY1, float triangleX2, float triangleY2, float triangleCenterX, float triangleCenterY)
        {
            /* Collision registered if at least one point of the circle is inside the triangle:
             * - center
             * - upper boundary of the circle (extrapolated with its radius
             * - lower boundary of the circle
             * - left boundary of the circle
             * - right boundary of the circle
             * or
             * - the triangle is inside the circle : its 3 points and exact center
             * or
             * - Any circle boundary intersects with any triangle boundary
             */
            var listArrayStruct = _listArrayFloatPool.Get(out int idListArrayStruct);
            try
            {
                /* First check 
                 * at least one point of the circle is inside the triangle
                 */
                listArrayStruct.Add(circleCenterX).Add(circleCenterY + circleRadiusY) // Upper boundary
                    .Add(circleCenterX).Add(circleCenterY - circleRadiusY) // Lower boundary
                    .Add(circleCenterX - circleRadiusX).Add(circleCenterY) // Left boundary
                    .Add(circleCenterX + circleRadiusX).Add(circleCenterY) // Right boundary
                    .Add(circleCenterX).Add(circleCenterY); // Circle center

                // The list holds five (x, y) pairs, the four extreme points and the centre, so
                // Size / 2 is 5.
                for (int i = 0; i < listArrayStruct.Size / 2; i++)
                {
                    if (PointWithTriangle(listArrayStruct[i * 2], listArrayStruct[i * 2 + 1], triangleX0, triangleY0, triangleX1, triangleY1, triangleX2, triangleY2))
                        return true;
                }

                /* Second check :
                 * the triangle is inside the circle
                 */
                listArrayStruct.Clear();
                // The list was cleared just before, so indexing restarts at 0 for these four
                // pairs.
                listArrayStruct.Add(triangleX0).Add(triangleY0)
                    .Add(triangleX1).Add(triangleY1)
                    .Add(triangleX2).Add(triangleY2)
                    .Add(triangleCenterX).Add(triangleCenterY);

                for (int i = 0; i < listArrayStruct.Size / 2; i++)
                {
                    if (PointWithCircle(listArrayStruct[i * 2], listArrayStruct[i * 2 + 1], circleCenterX, circleCenterY, circleRadiusX, circleRadiusY))
                        return true;
                }

                /* Third check :
                 * Circle boundaries against triangle boundaries
                 */
                listArrayStruct.Clear();
                // Three edges of four floats each, laid out as in TriangleWithTriangle.
                listArrayStruct.Add(triangleX0).Add(triangleY0).Add(triangleX1).Add(triangleY1) // Line 0->1
                    .Add(triangleX1).Add(triangleY1).Add(triangleX2).Add(triangleY2) // Line 1->2
                    .Add(triangleX2).Add(triangleY2).Add(triangleX0).Add(triangleY0); // Line 2->0

                // IntersectEllipseSegment takes the corner at centre minus radii. It adds width
                // and height back to find the centre and uses them as semi-axes, so radii must be
                // passed here, not diameters.
                var ellipseX = circleCenterX - circleRadiusX;
                var ellipseY = circleCenterY - circleRadiusY;
                var ellipseWidth = circleRadiusX;
                var ellipseHeight = circleRadiusY;

                // This check only finds edges that cross the boundary. An edge lying wholly inside
                // the ellipse has no root in [0, 1], which is why the point checks come first.
                for (int i = 0; i < listArrayStruct.Size / 4; i++)
                {
                    var k = i * 4;
                    float line0X = listArrayStruct[k], line0Y = listArrayStruct[k + 1], line1X = listArrayStruct[k + 2], line1Y = listArrayStruct[k + 3];
                    if (IntersectEllipseSegment(ellipseX, ellipseY, ellipseWidth, ellipseHeight, line0X, line0Y, line1X, line1Y))
                        return true;
                }
            }
            finally
            {
                // Returned on every path, including the early returns above.
                _listArrayFloatPool.GiveBack(listArrayStruct, idListArrayStruct);
            }

            return false;
        }

        /// <summary>
        /// Checks if a rectangle overlaps a triangle
        /// </summary>
        /// <param name="rectLeft">Rectangle left X participant</param>
        /// <param name="rectRight">Rectangle right X participant</param>
        /// <param name="rectTop">Rectangle top Y participant</param>
        /// <param name="rectBottom">Rectangle bottom Y participant</param>
        /// <param name="rectCenterX">Rectangle center X participant</param>
        /// <param name="rectCenterY">Rectangle center Y participant</param>
        /// <param name="triangleX0">Triangle first X participant</param>
        /// <param name="triangleY0">Triangle first Y participant</param>
        /// <param name="triangleX1">Triangle second X participant</param>
        /// <param name="triangleY1">Triangle second Y participant</param>
        /// <param name="triangleX2">Triangle third X participant</param>
        /// <param name="triangleY2">Triangle third Y participant</param>
        /// <param name="triangleCenterX">Triangle X center participant</param>
        /// <param name="triangleCenterY">Triangle Y center participant</param>
        /// <returns>True if it collides, false otherwise</returns>
        public static bool RectWithTriangle(float rectLeft, float rectRight, float rectTop, float rectBottom, float rectCenterX, float rectCenterY, float triangleX0, float triangleY0, float triangleX1, float triangleY1, float triangleX2, float triangleY2, float triangleCenterX, float triangleCenterY)
        {
            // If center of rect is in triangle, collision
            if (PointWithTriangle(rectCenterX, rectCenterY, triangleX0, triangleY0, triangleX1, triangleY1, triangleX2, triangleY2))
                return true;
            // If center of triangle is in rect, collision
            if (PointWithRect(triangleCenterX, triangleCenterY, rectLeft, rectRight, rectTop, rectBottom))
                return true;

            // The centre tests above catch containment in either direction, where no edges cross.
            // The edge tests below catch partial overlap.
            var listArrayStruct = _listArrayFloatPool.Get(out int idListArrayStruct1);
            var listArrayStruct2 = _listArrayFloatPool.Get(out int idListArrayStruct2);
            try
            {
                // Four rectangle edges of four floats each: left (bottom to top), top, right, then
                // bottom. That is 16 floats, so Size / 4 is 4 and up to 4 x 3 = 12 segment tests
                // run.
                listArrayStruct.Add(rectLeft).Add(rectBottom).Add(rectLeft).Add(rectTop).Add(rectLeft).Add(rectTop).Add(rectRight).Add(rectTop)
                    .Add(rectRight).Add(rectTop).Add(rectRight).Add(rectBottom).Add(rectRight).Add(rectBottom).Add(rectLeft).Add(rectBottom);
                listArrayStruct2.Add(triangleX0).Add(triangleY0).Add(triangleX1).Add(triangleY1).Add(triangleX1).Add(triangleY1).Add(triangleX2).Add(triangleY2).Add(triangleX2).Add(triangleY2)
                    .Add(triangleX0).Add(triangleY0);

                // Loops on every line of each shape, and checks it with every line of the other one
                for (int i = 0; i < listArrayStruct.Size / 4; i++)
                {
                    var k = i * 4;
                    float rectX0 = listArrayStruct[k], rectY0 = listArrayStruct[k + 1], rectX1 = listArrayStruct[k + 2], rectY1 = listArrayStruct[k + 3];
                    for (int j = 0; j < listArrayStruct2.Size / 4; j++)
                    {
                        k = j * 4;
                        float line2X0 = listArrayStruct2[k], line2Y0 = listArrayStruct2[k + 1], line2X1 = listArrayStruct2[k + 2], line2Y1 = listArrayStruct2[k + 3];
                        if (IntersectSegment(rectX0, rectY0, rectX1, rectY1, line2X0, line2Y0, line2X1, line2Y1))
                            return true;
                    }
                }
            }
            finally
            {
                _listArrayFloatPool.GiveBack(listArrayStruct, idListArrayStruct1);
                _listArrayFloatPool.GiveBack(listArrayStruct2, idListArrayStruct2);
            }

            return false;
        }

        /// <summary>
        /// Shared pool of scratch float lists for the shape tests. The second delegate clears a
        /// list so that values left by an earlier caller are not read as coordinates.
        /// </summary>
        private static readonly PoolA<ListArrayStruct<float>> _listArrayFloatPool = PoolManager.Instance.GetPoolA("CollisionUtil_ListArrayFloat",
           new PoolObjectBuilderImpl<ListArrayStruct<float>>(
           () =>
           {
               return new ListArrayStruct<float>("CollisionUtil_ListArrayFloat_tmp");
           },
           (listArrayFloats) =>
           {
               listArrayFloats.Clear();
               return listArrayFloats;
           }), false, false);

        /// <summary>
        /// Treats each segment as midpoint + u * half-direction, with u in [-1, 1]. d1 is twice the
        /// offset between the midpoints and den is the cross product of the directions. ua / den
        /// and ub / den are the solved u values, and comparing absolute values avoids the division.
        /// Parallel segments give den = 0, so only ua = ub = 0 passes.
        /// </summary>
        private static bool IntersectSegment(float x1Start, float y1Start, float x1End, float y1End, float x2Start, float y2Start, float x2End, float y2End)
        {
            // Example: (0,0)-(2,0) against (1,-1)-(1,1) gives d1 = (0, 0), den = -4 and ua = ub =
            // 0, so the segments cross at both midpoints.
            float d1x = x2Start - x1Start + x2End - x1End;
            float d1y = y2Start - y1Start + y2End - y1End;
            float d2x = x1End - x1Start;
            float d2y = y1End - y1Start;
            float d3x = x2End - x2Start;
            float d3y = y2End - y2Start;
            float den = d2y * d3x - d3y * d2x;
            float ua = d3x * d1y - d3y * d1x;
            float ub = d2x * d1y - d2y * d1x;
            bool cond1 = (Math.Abs(ua) <= Math.Abs(den));
            bool cond2 = (Math.Abs(ub) <= Math.Abs(den));
            return cond1 && cond2;
        }

        /// <summary>
        /// Compute if a line segment do intersect an ellipse
        /// </summary>
        /// <param name="ellipseX">Ellipse X pos</param>
        /// <param name="ellipseY">Ellipse Y pos</param>
        /// <param name="ellipseWidth">Ellipse width</param>
        /// <param name="ellipseHeight">Ellipse height</param>
        /// <param name="x1Start">Segment X start pos</param>
        /// <param name="y1Start">Segment Y start pos</param>
        /// <param name="x1End">Segment X end pos</param>
        /// <param name="y1End">Segment Y end pos</param>
        /// <returns>True if the segment crosses the ellipse boundary</returns>
        private static bool IntersectEllipseSegment(float ellipseX, float ellipseY, float ellipseWidth, float ellipseHeight, float x1Start, float y1Start, float x1End, float y1End)
        {
            // The centre is recovered as corner + half-size. The segment is then moved so that the
            // ellipse sits at the origin.
            float xcenter = ellipseX + ellipseWidth;
            float ycenter = ellipseY + ellipseHeight;
            x1Start -= xcenter;
            y1Start -= ycenter;
            x1End -= xcenter;
            y1End -= ycenter;
            float a = ellipseWidth;
            float b = ellipseHeight;
            // Substituting P(t) = start + t * (end - start) into x²/a² + y²/b² = 1 gives A t² + B
            // t + C = 0. A root with t in [0, 1] is a boundary crossing on the segment.
            float A = (x1End - x1Start) * (x1End - x1Start) / (a * a) + (y1End - y1Start) * (y1End - y1Start) / (b * b);
            float B = 2 * x1Start * (x1End - x1Start) / (a * a) + 2 * y1Start * (y1End - y1Start) / (b * b);
            float C = x1Start * x1Start / (a * a) + y1Start * y1Start / (b * b) - 1;
            float delta = B * B - 4 * A * C;

            // delta = 0 is a tangent touch. delta < 0 means the line misses the ellipse.
            if (delta == 0)
            {
                float t = -B / 2 / A;
                if (t >= 0 && t <= 1)
                    return true;
            }
            else if (delta > 0)
            {
                // Example: a = b = 1 and segment (-2,0)-(2,0) give A = 16, B = -16, C = 3 and
                // delta = 64. The roots t = 0.75 and t = 0.25 both lie on the segment.
                float t = (float)((-B + Math.Sqrt(delta)) / 2 / A);
                if (t >= 0 && t <= 1)
                    return true;
                t = (float)((-B - Math.Sqrt(delta)) / 2 / A);
                if (t >= 0 && t <= 1)
                    return true;
            }

            return false;
        }
    }
}
