/*
 * Names the tile states as fixed instances, each with a one-character text form, and can look one
 * up by name.
 */
using game.util;

namespace game.ai
{
    public class PathTileState : EnumPseudo
    {
        public static readonly PathTileState FREE = new PathTileState(".");
        public static readonly PathTileState BLOCKED_MASK = new PathTileState("T");
        public static readonly PathTileState BLOCKED_ZONE = new PathTileState("Z");
        public static PathTileState[] Values = { FREE, BLOCKED_MASK, BLOCKED_ZONE };
        public readonly string Representation;

        private PathTileState(string representation)
        {
            Representation = representation;
        }

        /// <summary>
        /// Case-insensitive. An unknown name gives FREE, and a null name throws in
        /// ToLowerInvariant.
        /// </summary>
        public static PathTileState Get(string name)
        {
            name = name.ToLowerInvariant();
            switch (name)
            {
                case "free":
                    return FREE;
                case "blocked_mask":
                    return BLOCKED_MASK;
                case "blocked_zone":
                    return BLOCKED_ZONE;
            }

            return FREE;
        }
    }
}
