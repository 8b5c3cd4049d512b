/*
 * Splits one texture region into the nine pieces of a nine-patch. Once the four SourceInset values
 * are set, ComputeTextures cuts the source into a 3x3 grid and stores each cell as a new Texture
 * on the same atlas. The Inset values are only held here, and ComputeTextures reads only the
 * SourceInset ones. Those must therefore be filled before it runs.
 */
using game.logger;
using game.texture;

namespace game.ninepatch
{
    public class NinepatchData
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(NinepatchData));

        public NinepatchData(string id, Texture texture)
        {
            Id = id;
            Texture = texture;
        }

        public void ComputeTextures()
        {

            Logger.Debug("Computing textures for ninepatch " + Id);
            // x1 and x4 are the vertical cut lines and x2 and x3 the horizontal ones, all measured
            // from the source texture's corner. For a 30x20 source with top 4, left 5, right 6 and
            // bottom 3, the values are x1=4, x2=5, x3=24 and x4=17. The center piece then spans
            // 5..24 by 4..17, a 19x13 cell.
            int x1 = SourceInsetTop;
            int x2 = SourceInsetLeft;
            int x3 = Texture.Width - SourceInsetRight;
            int x4 = Texture.Height - SourceInsetBottom;

            TopLeftTexture = DefineTexture(Id + "_top_left", 0, 0, x2, x1);
            TopTexture = DefineTexture(Id + "_top", x2, 0, x3, x1);
            TopRightTexture = DefineTexture(Id + "_top_right", x3, 0, Texture.Width, x1);

            CenterLeftTexture = DefineTexture(Id + "_center_left", 0, x1, x2, x4);
            CenterTexture = DefineTexture(Id + "_center", x2, x1, x3, x4);
            CenterRightTexture = DefineTexture(Id + "_center_right", x3, x1, Texture.Width, x4);

            BottomLeftTexture = DefineTexture(Id + "_bottom_left", 0, x4, x2, Texture.Height);
            BottomTexture = DefineTexture(Id + "_bottom", x2, x4, x3, Texture.Height);
            BottomRightTexture = DefineTexture(Id + "_bottom_right", x3, x4, Texture.Width, Texture.Height);

        }

        /// <summary>
        /// Turns corners measured from the source texture into an atlas rectangle by adding
        /// Texture.X and Texture.Y. Width and height are the corner differences, so insets that add
        /// up to more than the texture give negative sizes.
        /// </summary>
        private Texture DefineTexture(string id, int x1, int y1, int x2, int y2)
        {
            return new Texture(
                id,
                Texture.TextureAtlas,
                Texture.X + x1,
                Texture.Y + y1,
                x2 - x1,
                y2 - y1);
        }


        public string Id { get; private set; }
        
        public Texture Texture { get; private set; }

        public int InsetTop { get; set; }
        public int InsetLeft { get; set; }
        public int InsetBottom { get; set; }
        public int InsetRight { get; set; }
        public int SourceInsetTop { get; set; }
        public int SourceInsetLeft { get; set; }
        public int SourceInsetBottom { get; set; }
        public int SourceInsetRight { get; set; }
        
        public Texture TopLeftTexture { get; set; }
        public Texture TopTexture { get; set; }
        public Texture TopRightTexture { get; set; }
        public Texture CenterLeftTexture { get; set; }
        public Texture CenterTexture { get; set; }
        public Texture CenterRightTexture { get; set; }
        public Texture BottomLeftTexture { get; set; }
        public Texture BottomTexture { get; set; }
        public Texture BottomRightTexture { get; set; }

        

    }
}
