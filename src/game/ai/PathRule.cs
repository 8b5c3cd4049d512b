/*
 * Names the search modes as a fixed set of instances, each pairing a strict-interactive-collision
 * flag with an optimize flag, and can look one up by name.
 */
using game.util;

namespace game.ai
{
    public class PathRule : EnumPseudo
    {
        public static readonly PathRule STRICT = new PathRule(true, false);
        public static readonly PathRule STRICT_OPTIMIZED = new PathRule(true, true);

        public static readonly PathRule
            PERMISSIVE = new PathRule(false, false); // Not optimized as it goes through everything

        public static readonly PathRule PERMISSIVE_OPTIMIZED = new PathRule(false, true);
        public static PathRule[] Values = {STRICT, STRICT_OPTIMIZED, PERMISSIVE, PERMISSIVE_OPTIMIZED};
        public readonly bool StrictInteractiveCollision;
        public readonly bool Optimize;

        private PathRule(bool strictInteractiveCollision, bool optimize)
        {
            StrictInteractiveCollision = strictInteractiveCollision;
            Optimize = optimize;
        }

        /// <summary>
        /// Case-insensitive. An unknown name gives STRICT, and a null name throws in
        /// ToLowerInvariant.
        /// </summary>
        public static PathRule Get(string name)
        {
            name = name.ToLowerInvariant();
            switch (name)
            {
                case "strict":
                    return STRICT;
                case "strict_optimized":
                    return STRICT_OPTIMIZED;
                case "permissive":
                    return PERMISSIVE;
                case "permissive_optimized":
                    return PERMISSIVE_OPTIMIZED;
            }

            return STRICT;
        }
    }
}
