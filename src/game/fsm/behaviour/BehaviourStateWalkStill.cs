using game.fsm.core;

namespace game.fsm.behaviour;

/// <summary>
/// State when actor have no walk AI
/// </summary>
public class BehaviourStateWalkStill : BehaviourStateWalkBase
{
    public BehaviourStateWalkStill(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState) { }

    /// <summary>
    /// Sends no walk action, so an actor in this state never walks by itself.
    /// </summary>
    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        return false;
    }

    public override string Name
    {
        get { return "Still"; }
    }
}
