/*
 * Drives an actor through a scripted list of path entries, reading one entry per step. Each entry
 * is a tile or position pair, a facing word, a stop word, a wait in milliseconds or the name of an
 * interactive object. Movement entries hand control to a child BehaviourStateWalkTarget through
 * the TARGET transition. That state's TIMEOUT brings control back here, and the next update moves
 * on to the following entry. pathIndex, the wait countdown and the repeat counter persist across
 * those round trips, and ResetPath restarts them.
 */
using game.action;
using game.actor;
using game.component;
using game.fsm.core;
using game.interaction.action.behaviour;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.sprite;
using game.util;

using System;

namespace game.fsm.behaviour;

/// <summary>
/// State when actor walks on a path
/// </summary>
public class BehaviourStateWalkPath : BehaviourStateWalkBase
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourStateWalkPath));
    /// <summary>
    /// More consecutive steps than this on the same index make GetNextAction skip one entry ahead.
    /// </summary>
    private static readonly int WALK_SAME_INDEX_COUNT_MAX = 5;

    protected readonly BehaviourStateWalkTarget stateWalkTarget;
    /// <summary>
    /// Index of the entry in use; -1 means the next step starts at entry 0.
    /// </summary>
    protected int pathIndex = -1;
    protected string[] targetPaths;
    /// <summary>
    /// Invoked at the start of each step, before the index moves.
    /// </summary>
    protected Action nextActionCallback;

    private Action _finishedPathCallback;
    private bool outOfTracks;
    private int lastIndex;
    private int sameIndexCount;
    private GameAction currentAction;
    /// <summary>
    /// Milliseconds left of a numeric wait entry; no new entry is read while it is above zero.
    /// </summary>
    private int waitChrono = 0;

    /// <summary>
    /// New instance
    /// </summary>
    public BehaviourStateWalkPath(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState)
    {
        // The target-walking child is created and registered here, so each path state owns its own
        // child.
        stateWalkTarget = new BehaviourStateWalkTarget(this);
        stateMachine.AddState(stateWalkTarget);
    }

    /// <summary>
    /// Init state
    /// </summary>
    public override void InitState()
    {
        SetTransition(BehaviourTransitions.TARGET, stateWalkTarget);
        // Warnings and detections raised while walking to a target go straight to the machine's
        // warned and detected states instead of back here.
        stateWalkTarget.SetTransition(BehaviourTransitions.TIMEOUT, this).SetTransition(BehaviourTransitions.WARN, StateMachine.StateWarned).SetTransition(BehaviourTransitions.DETECT, StateMachine.StateDetected);
        base.InitState();
    }

    public override bool OnEntry(IState previousState)
    {
        if (Parent.Behaviour.Walk is WalkPath)
        {
            WalkPath walkPath = (WalkPath)Parent.Behaviour.Walk;
            // Only the entry list is taken. pathIndex is not reset on entry, so returning from the
            // target state continues with the next entry.
            targetPaths = walkPath.TargetPaths;
        }
        return base.OnEntry(previousState);
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (IsWatchingState)
        {
            if (base.OnUpdate(elapsedMilliseconds))
            {
                return false;
            }
        }
        else
        {
            base.OnUpdate(elapsedMilliseconds);
        }

        return UpdateWalk(elapsedMilliseconds);
    }

    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        if (Parent.WalkSpeed == 0)
        {
            return false;
        }

        if(waitChrono > 0)
        {
            waitChrono -= elapsedMilliseconds;
            // Clamped at zero so the following update reads the next entry.
            if (waitChrono <= 0)
                waitChrono = 0;
        }
        else
        {
            // GetNextAction leaves its action null on every branch, so null is sent as the walk
            // action. Any movement comes from the target state that an entry switches to.
            currentAction = GetNextAction();
            StateMachine.SendAction(currentAction, true);
        }

        return true;
    }

    private GameAction GetNextAction()
    {
        if (nextActionCallback != null)
        {
            nextActionCallback.Invoke();
        }

        // move next path segment
        pathIndex++;
        // Running past the end wraps to entry 0 and invokes FinishedPathCallback.
        if (pathIndex >= targetPaths.Length)
        {
            pathIndex = 0;
            if (FinishedPathCallback != null)
            {
                FinishedPathCallback.Invoke();
            }
        }

        // Counts how many steps in a row landed on the same index as the step before. With a
        // single-entry list every step does, because the index wraps back to 0.
        if (lastIndex == pathIndex)
        {
            sameIndexCount++;
        }
        else
        {
            sameIndexCount = 0;
        }

        if (outOfTracks)
        {
            outOfTracks = false;
        }

        // On the sixth repeat the index moves one further, with the same wrap and callback as
        // above.
        if (sameIndexCount > WALK_SAME_INDEX_COUNT_MAX)
        {
            //  sauté un index car je suis  coincé
            pathIndex++;
            if (pathIndex >= targetPaths.Length)
            {
                pathIndex = 0;
                if (FinishedPathCallback != null)
                {
                    FinishedPathCallback.Invoke();
                }
            }
        }

        GameAction action = null;

        var handled = false;
        var nextMove = targetPaths[pathIndex];

        // Coordinates "x,y" or "x+,y+" or "x,y-"
        if (nextMove.Contains(","))
        {
            var coords = nextMove.Split(',');
            // A '+' on either number selects a position rather than a tile; e.g. "12+,7" sets
            // position (12, 7), while "12,7" sets tile (12, 7).
            if (coords[0].Contains("+") || coords[1].Contains("+"))
            {
                var x = int.Parse(coords[0].TrimEnd('+'));
                var y = int.Parse(coords[1].TrimEnd('+'));
                // Clearing the machine's TargetBeing first keeps the target state from following a
                // being chosen earlier.
                StateMachine.TargetBeing = null;
                stateWalkTarget.SetTargetPosition(x, y);
                StateMachine.TriggerTransition(BehaviourTransitions.TARGET);
                handled = true;
            }
            else
            {
                var tileX = int.Parse(coords[0]);
                var tileY = int.Parse(coords[1]);
                StateMachine.TargetBeing = null;
                stateWalkTarget.SetTargetTile(tileX, tileY);
                StateMachine.TriggerTransition(BehaviourTransitions.TARGET);
                handled = true;
            }
        }

        // Action still
        if (!handled)
        {
            // Word entries are matched case-insensitively. A facing word only turns the actor and
            // clears its next walk action, without leaving this state.
            switch (nextMove.ToLowerInvariant())
            {
                case "up":
                    handled = true;
                    Parent.NextWalkAction = null;
                    Parent.SetCurrentOrientation(OrientationType.UP);
                    break;
                case "down":
                    handled = true;
                    Parent.NextWalkAction = null;
                    Parent.SetCurrentOrientation(OrientationType.DOWN);
                    break;
                case "left":
                    handled = true;
                    Parent.NextWalkAction = null;
                    Parent.SetCurrentOrientation(OrientationType.LEFT);
                    break;
                case "right":
                    handled = true;
                    Parent.NextWalkAction = null;
                    Parent.SetCurrentOrientation(OrientationType.RIGHT);
                    break;
                case "still":
                case "stop":
                    handled = true;
                    // A stop entry leaves through TIMEOUT, switches the actor to still behaviour
                    // and also invokes FinishedPathCallback.
                    StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
                    BehaviourChangeToStill.ChangeBehaviour(Parent);
                    if (FinishedPathCallback != null)
                    {
                        FinishedPathCallback.Invoke();
                    }
                    break;
            }
        }

        // Wait
        if (!handled)
        {
            try
            {
                // A bare number is a wait in milliseconds that UpdateWalk counts down; e.g. "1500"
                // holds the actor for about 1500 ms before the next entry. Text that does not
                // parse falls through to the name lookup.
                waitChrono = int.Parse(nextMove);
                handled = true;
                Parent.NextWalkAction = null;
            }
            catch (Exception) { } // This is not a wait command
        }

        // Actor name
        if (!handled)
        {
            try
            {
                var stopAround = false;
                var stick = false;
                // A trailing '~' tells the target state to stop around the actor, and a trailing
                // '=' tells it to stick to the actor; only one suffix is stripped.
                if (nextMove.EndsWith("~"))
                {
                    stopAround = true;
                    nextMove = nextMove.Substring(0, nextMove.Length - 1);
                }
                else if (nextMove.EndsWith("="))
                {
                    stick = true;
                    nextMove = nextMove.Substring(0, nextMove.Length - 1);
                }

                var targetObject = InteractivesComponent.Instance.GetInteractiveObject(nextMove);
                // An unknown name changes nothing, so the next update goes on to the following
                // entry.
                if (targetObject != null)
                {
                    // Beings are followed through TargetBeing, and other actors are targeted
                    // through SetTargetActor.
                    if (targetObject.Actor is Being)
                    {
                        stateWalkTarget.TargetBeing = (Being)targetObject.Actor;
                        stateWalkTarget.StopAroundTargetActor = stopAround;
                    }
                    else
                    {
                        stateWalkTarget.SetTargetActor(targetObject.Actor, stopAround);
                    }

                    stateWalkTarget.StickToTargetActor = stick;

                    StateMachine.TriggerTransition(BehaviourTransitions.TARGET);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Error while setting target actor");
            }
        }

        // Recorded for the repeat check of the next step.
        lastIndex = pathIndex;

        return action;
    }

    public void ResetPath(string[] newPaths)
    {
        // A null list keeps the current entries but still restarts from the first one.
        if (newPaths != null)
        {
            targetPaths = newPaths;
        }

        pathIndex = -1;
        outOfTracks = false;
        // With lastIndex 0, the first step after a reset lands on index 0 and counts as one
        // repeat.
        lastIndex = 0;
        sameIndexCount = 0;
    }

    public override string Name
    {
        get { return "Walk path"; }
    }

    public Action FinishedPathCallback
    {
        get { return _finishedPathCallback; }
        set
        {
            _finishedPathCallback = value;
        }
    }
}
