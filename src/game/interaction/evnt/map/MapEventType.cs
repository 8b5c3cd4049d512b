namespace game.interaction.evnt.map
{
    public enum MapEventType
    {
        ON_BEFORE_START,
        ON_START,
        ON_UPDATE,
        ON_END,
        ON_ITEM_EAT,
        ON_ITEM_USE,
        ON_ITEM_EQUIP,
        ON_ITEM_UNEQUIP,
        ON_JAVA_EVENT
    }
}
