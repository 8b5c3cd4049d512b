namespace game.tile
{
    public enum MaskType
    {
        BLOCK,
        BLOCK_DOWN
    }
}
