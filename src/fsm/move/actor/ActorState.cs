/*
 * Base state for an actor's movement machine; it holds the actor taken from the machine. It offers
 * helpers that subclasses combine in OnUpdate: copying the current walk action and speed into the
 * actor's move vector, turning the actor toward that action, and computing and applying the move.
 * The default OnUpdate does nothing and returns false.
 */
using game.actor;
using game.fsm.core;
using game.action;
using game.logger;
using game.sprite;
using game.util;

namespace game.fsm.move.actor;

public class ActorState : State
{
    private readonly Actor parent;

    public ActorState(ActorStateMachine stateMachine) : this(stateMachine, Logger)
    {
    }

    public ActorState(ActorStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
    {
        parent = stateMachine.Parent;
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        return false;
    }

    protected virtual bool HandleMoveActionForMove(int elapsedMilliseconds)
    {
        if (Parent.CurrentWalkAction != null)
        {
            Parent.ActionMoveVector.ResetSingleFrameFlag();
            Parent.ActionMoveVector.WalkAction = Parent.CurrentWalkAction;
            // Speed is WalkSpeed divided by 1000; a WalkSpeed of 120 gives 0.12.
            Parent.ActionMoveVector.Speed = Parent.WalkSpeed * 0.001f;
            return true;
        }

        return false;
    }

    protected virtual bool HandleMoveActionForOrientation(int elapsedMilliseconds)
    {
        GameAction action = Parent.CurrentWalkAction;
        if (action != null)
        {
            OrientationType type = Parent.CalculateBestOrientationFromWalkAction(action);
            // When no best orientation is found the current one is kept, but true is still
            // returned because a walk action existed.
            if (type != null)
            {
                Parent.SetCurrentOrientation(type);
            }

            return true;
        }

        return false;
    }

    protected bool HandleMoveVectors(int elapsedMilliseconds)
    {
        // Always runs both steps and returns true. States that ignore input still call it so the
        // actor's move is computed and applied whether or not a walk action is set.
        Parent.ComputeMove(elapsedMilliseconds, true);
        Parent.UpdateMove(elapsedMilliseconds);
        return true;
    }

    public Actor Parent
    {
        get { return parent; }
    }

    private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorState));
}
