namespace game.interaction.condition
{
    public enum ConditionComparatorType
    {
        EQUAL,
        INFERIOR,
        INFERIOR_OR_EQUAL,
        SUPERIOR,
        SUPERIOR_OR_EQUAL
    }
}
