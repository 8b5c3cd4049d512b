/*
 * Takes over from a walking state whose actor has got stuck. It steers the actor with substitute
 * walk actions until the way to the remembered target point is clear or a random time budget runs
 * out. OnEntry copies the target point and the last action from the sibling state it was built
 * with. UpdateWalk runs each frame and fires the TIMEOUT transition to leave. getAction picks
 * replacement actions, widening from quarter to half to any direction as more of them are tried.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using game.action;
using game.component;
using game.fsm.core;
using game.logger;
using game.sprite;
using game.util;
using game.zone;

namespace game.fsm.behaviour;

/// <summary>
/// State used when an actor is blocked 
/// </summary>
public class BehaviourStateWalkBlocked : BehaviourStateWalkBase
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(BehaviourStateWalkBlocked));
    /// <summary>
    /// The time budget for each entry is WALK_TIME_BASE plus RandomUtil.Random(WALK_TIME_RANDOM)
    /// milliseconds, and walkedTime is measured against it.
    /// </summary>
    private static int WALK_TIME_BASE = 200;
    private static int WALK_TIME_RANDOM = 1000;

    /// <summary>
    /// The walking state that hands control here; its type decides in OnEntry where the target
    /// point and action come from.
    /// </summary>
    protected internal BehaviourStateWalkBase siblingStateWalkState;
    protected int targetX;
    protected int targetY;
    private int walkedTime;
    private int walkingTime;
    private bool walkedEnough;
    /// <summary>
    /// Actions already tried during this entry, so getAction does not repeat one; getAction clears
    /// the list when it holds 8.
    /// </summary>
    private List<GameAction> usedActions;
    private GameAction currentAction;

    /// <summary>
    /// New instance
    /// </summary>
    /// <param name="siblingStateWalkState"></param>
    public BehaviourStateWalkBlocked(BehaviourStateWalkBase siblingStateWalkState) : base(siblingStateWalkState.StateMachine, siblingStateWalkState.IsWatchingState)
    {
        this.siblingStateWalkState = siblingStateWalkState;
        usedActions = new List<GameAction>(8);
    }

    public override bool OnEntry(IState previousState)
    {
        // A sibling of any other type takes neither branch, so targetX, targetY and currentAction
        // keep what the previous entry left.
        if (siblingStateWalkState is BehaviourStateWalkTarget)
        {
            var wsw = (BehaviourStateWalkTarget) siblingStateWalkState;
            var targetTile = wsw.CurrentTargetNode;
            targetX = targetTile.X;
            targetY = targetTile.Y;
            currentAction = wsw.NextAction;
        }
        else if (siblingStateWalkState is BehaviourStateTracking)
        {
            // Tracking uses the centre of the followed being's first zone as the target point.
            targetX = siblingStateWalkState.TargetBeing.Zones[0].CenterX;
            targetY = siblingStateWalkState.TargetBeing.Zones[0].CenterY;
            currentAction = ((BehaviourStateTracking) siblingStateWalkState).LastAction;
        }

        walkedTime = 0;
        // Example: if RandomUtil.Random(1000) returns 450, this entry gives up after 650 ms of
        // walking with an action.
        walkingTime = WALK_TIME_BASE + RandomUtil.Random(WALK_TIME_RANDOM);

        usedActions.Clear();
        // Seeding the list with the actor's current walk action keeps getAction from offering the
        // action that just got blocked.
        usedActions.Add(Parent.CurrentWalkAction);
        return base.OnEntry(previousState);
    }

    public override bool OnExit(IState nextState)
    {
        return base.OnExit(nextState);
    }

    public override bool OnUpdate(int elapsedMilliseconds)
    {
        if (IsWatchingState)
        {
            base.OnUpdate(elapsedMilliseconds);
        }
        else
        {
            base.OnUpdate(elapsedMilliseconds);
        }

        if (Game.DrawDebug)
        {
            VisualDebugComponent.Instance.DrawPoint(targetX, targetY, new Color(1f, 0f, 0f, 1f));
        }

        return UpdateWalk(elapsedMilliseconds);
    }

    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        if (Parent.WalkSpeed == 0)
        {
            return false;
        }

        if (Game.DrawDebug)
        {
            VisualDebugComponent.Instance.DrawPoint(targetX, targetY, Color.Red);
        }

        // Time only counts while there is an action to send, so with none the budget does not run
        // down.
        if (currentAction != null)
        {
            walkedTime += elapsedMilliseconds;
        }

        walkedEnough = (walkedTime >= walkingTime);
        if (LogManager.IsDebug)
        {
            Logger.Debug("Walked time = {0} / {1}", walkedTime.ToString(), walkingTime.ToString());
        }

        // Test if actor is not too close tiles from target
        var zone = Parent.Zones[0];
        // A clear way triggers TIMEOUT but does not return, so the checks below still run for this
        // frame and the action is still sent.
        if (InteractivesComponent.Instance.TestIfWayClearBetweenPointsForActorZone(Parent, zone, targetX, targetY))
        {
            Logger.Debug("-> path clear");
            StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
        }

        if (walkedEnough)
        {
            Logger.Debug("-> walked enough");
            StateMachine.TriggerTransition(BehaviourTransitions.TIMEOUT);
            return false;
        }

        // While the actor is still blocked, a fresh action replaces the current one and the budget
        // restarts. The state therefore lasts until one action runs for walkingTime without being
        // blocked, or the way clears.
        if (currentAction != null && Parent.IsMoveBlocked)
        {
            Logger.Debug("- looks like we're still blocked by something ");
            currentAction = getAction();
            walkedTime = 0; // reset walked time
            Logger.Debug("-> using action : {0}", currentAction);
        }

        StateMachine.SendAction(currentAction, false);
        return true;
    }

    protected GameAction getAction()
    {
        // reset counter
        if (usedActions.Count >= 8)
        {
            usedActions.Clear();
        }

        var zone = Parent.Zones[0];

        // Offset from the actor's zone centre to the target; e.g. target (100, 50) and centre (80,
        // 60) give x = 20 and y = -10, which are passed to the quarter and half pickers.
        int x = targetX - zone.CenterX;
        int y = targetY - zone.CenterY;

        GameAction action = null;
        // After OnEntry seeds one action, the first two calls draw quarter actions and the next
        // two draw half actions. Up to three more calls draw any walk action before the list
        // reaches 8 and clears.
        if (usedActions.Count < 3)
        {
            // first actions try using quarters action to move
            while (action == null || usedActions.Contains(action))
            {
                // Redraws until the pick is not already in usedActions.
                action = GameAction.GetRandomQuarterWalkAction(x, y);
            }

            usedActions.Add(action);
            return action;
        }

        if (usedActions.Count < 5)
        {
            // second actions try using half action to move
            while (action == null || usedActions.Contains(action))
            {
                action = GameAction.GetRandomHalfWalkAction(x, y);

            }

            usedActions.Add(action);
            return action;
        }

        while (action == null || usedActions.Contains(action))
        {
            action = GameAction.GetRandomWalkAction();
        }

        usedActions.Add(action);
        return action;
    }

    public override string Name
    {
        get { return "Blocked"; }
    }
}
