namespace game.zone
{
    public class TileZone : SquareZone
    {
        /// <summary>
        /// Default constructor 
        /// </summary>
        public TileZone() : base(ZoneShape.TILE)
        {
        }

        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public TileZone(int x, int y, int width, int height) : base(ZoneShape.TILE, x, y, width, height)
        {
        }

        /// <summary>
        /// Constructor for clone 
        /// </summary>
        /// <param name="zoneToClone"></param>
        public TileZone(TileZone zoneToClone) : base(ZoneShape.TILE, zoneToClone.X, zoneToClone.Y, zoneToClone.Width,
            zoneToClone.Height)
        {
            CenterX = zoneToClone.CenterX;
            CenterY = zoneToClone.CenterY;
            Left = zoneToClone.Left;
            Right = zoneToClone.Right;
            Top = zoneToClone.Top;
            Bottom = zoneToClone.Bottom;
            ZoneType = zoneToClone.ZoneType;
        }

        /// <summary>
        /// Clone a zone
        /// </summary>
        /// <returns></returns>
        public override Zone Clone()
        {
            return new TileZone(this);
        }

        /// <summary>
        /// Update coordinates
        /// </summary>
        /// <param name="parentX"></param>
        /// <param name="parentY"></param>
        public override void UpdateCoordinates(float parentX, float parentY)
        {
            Left = (int) (parentX + X * 32);
            Right = Left + Width * 32;
            Bottom = (int) (parentY + Y * 32);
            Top = Bottom + Height * 32;
            CenterX = Left + Width * 32 / 2;
            CenterY = Bottom + Height * 32 / 2;
        }
    }
}
