using game.fsm.core;
using game.action;
using game.input;

namespace game.fsm.behaviour;

/// <summary>
/// State when walking is controlled by the user
/// </summary>
public class BehaviourStateWalkInput : BehaviourStateWalkBase, IActionListener
{
    public BehaviourStateWalkInput(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState) { }

    /// <summary>
    /// Movement is pushed by ReceiveAction, not computed on update.
    /// </summary>
    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        return false;
    }

    /// <summary>
    /// Action received from input
    /// </summary>
    /// <param name="action"></param>
    public void ReceiveAction(GameAction action)
    {
        // Input is forwarded only while active. The listener is added in OnEntry and removed in
        // OnExit, so the two must stay paired.
        if (IsActive) 
        {
            // store but use  later in update()
            StateMachine.SendAction(action, true);
        }
    }

    #region State Impl

    public override bool OnEntry(IState previousState)
    {
        InputComponent.Instance.AddRegisteredListeners(this);
        return base.OnEntry(previousState);
    }

    public override bool OnExit(IState nextState)
    {
        InputComponent.Instance.RemoveRegisteredListeners(this);
        return base.OnExit(nextState);
    }

    public override string Name
    {
        get { return "Input"; }
    }

    #endregion
}
