namespace game.interaction.condition.advanced
{
    /// <summary>
    /// A custom map's test run by a java condition, with the activating actor
    /// </summary>
    public delegate bool JavaConditionTest<TCondition, TActor>(TCondition condition, TActor activator);
}
