namespace game.interaction.action.advanced;

/// <summary>
/// A custom map's code run by a java action, with the activating actor
/// </summary>
public delegate void JavaActionExec<TAction, TActor>(TAction action, TActor activator);
