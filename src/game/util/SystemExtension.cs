using System.Linq;
using Microsoft.Xna.Framework;

namespace game.util
{
    /// <summary>
    /// Provides the ability to handle misc necessary methods.
    /// </summary>
    public static class SystemExtension
    {
        /// <summary>
        /// Computes a new <c>Microsoft.Xna.Framework.Rectangle</c> from intersection with
        /// <c>Microsoft.Xna.Framework.Rectangle</c> <paramref name="source"/> with the specified
        /// parent <paramref name="parent"/>.
        /// </summary>
        /// <param name="source">The <c>Microsoft.Xna.Framework.Rectangle</c> source.</param>
        /// <param name="parent">The parent <c>Microsoft.Xna.Framework.Rectangle</c></param>
        /// <returns>The new <c>Microsoft.Xna.Framework.Rectangle</c></returns>
        public static Rectangle IntersectWith(this Rectangle source, Rectangle parent)
        {
            // Overlap of the two rectangles. (0,0,10,10) with (5,5,10,10) gives (5,5,5,5).
            int left = source.Left > parent.Left ? source.Left : parent.Left;
            int right = source.Right < parent.Right ? source.Right : parent.Right;
            int top = source.Top > parent.Top ? source.Top : parent.Top;
            int bottom = source.Bottom < parent.Bottom ? source.Bottom : parent.Bottom;
            int width = right - left;
            // With no overlap, width and height clamp to 0 but left and top stay at the larger
            // edges. (0,0,2,2) with (5,5,2,2) gives (5,5,0,0), not Rectangle.Empty.
            width = width < 0 ? 0 : width;
            int height = bottom - top;
            height = height < 0 ? 0 : height;
            return new Rectangle(left, top, width, height);

        }
    }
}
