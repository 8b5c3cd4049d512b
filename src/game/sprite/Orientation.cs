/*
 * Static helpers over the four OrientationType values: opposite and perpendicular tests, and
 * choosing a direction from two points or a difference vector. UP corresponds to positive y. Null
 * or unrecognised inputs give null or false instead of throwing.
 */
namespace game.sprite
{
    /// <summary>
    /// Abstract and holding only static members, so it is used without an instance.
    /// </summary>
    public abstract class Orientation
    {
        public static OrientationType GetOppositeOrientation(OrientationType orientationType)
        {
            // Null and any value other than the four directions both give null.
            if (orientationType == null)
            {
                return null;
            }

            if (orientationType == OrientationType.UP)
            {
                return OrientationType.DOWN;
            }
             
            if (orientationType == OrientationType.DOWN)
            {
                return OrientationType.UP;
            }
            
            if (orientationType == OrientationType.LEFT)
            {
                return OrientationType.RIGHT;
            }
            
            if (orientationType == OrientationType.RIGHT)
            {
                return OrientationType.LEFT;
            }

            return null;
        }
        
        public static bool IsOppositeOrientation(OrientationType orientation1, OrientationType orientation2)
        {
            // A null on either side counts as not opposite.
            if (orientation1 == null || orientation2 == null)
            {
                return false;
            }

            if (orientation1 == OrientationType.UP)
            {
                return orientation2 == OrientationType.DOWN;
            }
             
            if (orientation1 == OrientationType.DOWN)
            {
                return orientation2 == OrientationType.UP;
            }
            
            if (orientation1 == OrientationType.LEFT)
            {
                return orientation2 == OrientationType.RIGHT;
            }
            
            return orientation1 == OrientationType.RIGHT && orientation2 == OrientationType.LEFT;
        }

        /// <summary>
        /// True only when the two are perpendicular; equal or opposite orientations give false.
        /// </summary>
        public static bool IsSideOrientation(OrientationType orientation1, OrientationType orientation2)
        {
            if (orientation1 == null || orientation2 == null)
            {
                return false;
            }

            if (orientation1 == OrientationType.UP || orientation1 == OrientationType.DOWN)
            {
                return orientation2 == OrientationType.LEFT || orientation2 == OrientationType.RIGHT;
            }

            return (orientation1 == OrientationType.LEFT || orientation1 == OrientationType.RIGHT)
                   && (orientation2 == OrientationType.UP || orientation2 == OrientationType.DOWN);
        }

        /// <summary>
        /// Direction of the given point relative to the origin; for example (3, 0) gives RIGHT and
        /// (0, -2) gives DOWN.
        /// </summary>
        public static OrientationType GetOrientationFromPositions(int baseX, int baseY)
        {
            return GetOrientationFromPositions(baseX, baseY, 0, 0);
        }

        /// <summary>
        /// Describes where base lies relative to new, x first: Y is compared only when the x values
        /// are equal, and equal points give DOWN. CalculateOrientation measures the other way, from
        /// base to new, so base (0, 0) and new (5, 0) give LEFT here but RIGHT there.
        /// </summary>
        public static OrientationType GetOrientationFromPositions(int baseX, int baseY, int newX, int newY)
        {
            if (baseX < newX)
            {
                return OrientationType.LEFT;
            }

            if (baseX > newX)
            {
                return OrientationType.RIGHT;
            }
             
            if (baseY < newY)
            {
                return OrientationType.DOWN;
            }
            
            if (baseY > newY)
            {
                return OrientationType.UP;
            }

            return OrientationType.DOWN;
        }

        /// <summary>
        /// The difference is taken from base to new, so it is the direction of travel.
        /// </summary>
        public static OrientationType CalculateOrientation(float baseX, float baseY, float newX, float newY)
        {
            float diffX = newX - baseX;
            float diffY = newY - baseY;

            return CalculateOrientation(diffX, diffY);
        }

        /// <summary>
        /// Picks the axis with the larger magnitude by comparing squares. A tie goes to the
        /// vertical branch, so (2, 2) gives UP and (0, 0) gives DOWN. For example, (-3, 1) gives
        /// LEFT.
        /// </summary>
        public static OrientationType CalculateOrientation(float diffX, float diffY)
        {
            if (diffX * diffX > diffY * diffY)
            {
                if (diffX > 0)
                {
                    return OrientationType.RIGHT;
                }
                else if (diffX < 0)
                {
                    return OrientationType.LEFT;
                }
            }
            else
            {
                if (diffY > 0)
                {
                    return OrientationType.UP;
                }
                else
                {
                    return OrientationType.DOWN;
                }
            }

            return OrientationType.DOWN;
        }
    }
}
