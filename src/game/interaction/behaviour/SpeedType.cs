/*
 * Defines a fixed set of named walking speeds as static instances of a class-based pseudo-enum.
 * Each instance stores a lowercase name and a speed already scaled by a shared factor. Values
 * lists them from slowest to fastest. Get maps a name back to its instance without regard to case,
 * and ToString returns the same token Get accepts.
 */
using String = System.String;
using game.util;

namespace game.interaction.behaviour
{
    public class SpeedType : EnumPseudo
    {
        /// <summary>
        /// Multiplier applied to every base speed in the constructor, so changing it rescales all
        /// speeds at once.
        /// </summary>
        private const float Factor = 1.25f;
        
        public readonly string Name;
        public readonly float WalkSpeed;

        private SpeedType(string name, float walkSpeed)
        {
            Name = name;
            // Stored already scaled: NORMAL's 48 becomes 60 and LUDICROUS's 128 becomes 160.
            WalkSpeed = walkSpeed * Factor;
        }

        public static readonly SpeedType STOP = new SpeedType("stop", 0f);
        public static readonly SpeedType SLUGGISH = new SpeedType("sluggish", 12f);
        public static readonly SpeedType VERY_SLOW = new SpeedType("very_slow", 24f);
        public static readonly SpeedType SLOW = new SpeedType("slow", 36f);
        public static readonly SpeedType NORMAL = new SpeedType("normal", 48f);
        public static readonly SpeedType FAST = new SpeedType("fast", 60f);
        public static readonly SpeedType VERY_FAST = new SpeedType("very_fast", 72f);
        public static readonly SpeedType EVEN_FASTER = new SpeedType("even_faster", 84f);
        public static readonly SpeedType SUPERSONIC = new SpeedType("supersonic", 96f);
        public static readonly SpeedType LUDICROUS = new SpeedType("ludicrous", 128f);

        /// <summary>
        /// Ordered from slowest to fastest, matching the constructor arguments above.
        /// </summary>
        public static SpeedType[] Values = { STOP, SLUGGISH, VERY_SLOW, SLOW, NORMAL, FAST, VERY_FAST, EVEN_FASTER, SUPERSONIC, LUDICROUS };

        public static SpeedType Get(string name)
        {
            // Lowercasing makes lookup case-insensitive, so "Fast" yields FAST; a null name throws
            // here.
            name = name.ToLowerInvariant();
            switch (name)
            {
                case "stop":
                    return STOP;
                case "sluggish":
                    return SLUGGISH;
                case "very_slow":
                    return VERY_SLOW;
                case "slow":
                    return SLOW;
                case "normal":
                    return NORMAL;
                case "fast":
                    return FAST;
                case "very_fast":
                    return VERY_FAST;
                case "even_faster":
                    return EVEN_FASTER;
                case "supersonic":
                    return SUPERSONIC;
                case "ludicrous":
                    return LUDICROUS;
                // Unrecognised names resolve to STOP (zero speed) instead of throwing.
                default:
                    return STOP;
            }
        }

        public override String ToString()
        {
            return Name;
        }
    }
}
