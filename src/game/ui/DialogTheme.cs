using Microsoft.Xna.Framework;

namespace game.ui {
    public class DialogTheme {
        /// <summary>
        /// Single shared instance with public mutable fields; any edit is seen by every holder.
        /// </summary>
        public static DialogTheme DEFAULT = new DialogTheme();

        // Main color for frame
        public Color DialogMainColor = Color.White;

        // Main text color
        public Color DialogTextColor = Color.WhiteSmoke;

        // Title background color
        public Color TitleMainColor = Color.White;

        // Title text color
        public Color TitleTextColor = Color.WhiteSmoke;
    }
}
