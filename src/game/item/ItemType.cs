namespace game.item
{
    public enum ItemType
    {
        EQUIP,
        USE,
        HEALTH,
        MISC
    }
}
