/*
 * Wanders an actor in random directions inside a square area around its base tile, alternating
 * walk periods with pauses. OnEntry loads the area size and timings from the actor's WalkRandom
 * settings and starts with a full pause. UpdateWalk then switches between a walk countdown and a
 * wait countdown. While walking, it drops the current action when the actor stops moving along it,
 * hits a blocking tile or object, or at random, and then picks a new one. It turns the actor back
 * toward the base when the projected tiles leave the area.
 */
using game.action;
using game.fsm.core;
using game.interaction.behaviour;
using game.util;
using game.zone;

using System;

namespace game.fsm.behaviour;

/// <summary>
/// State when actor walks randomly 
/// </summary>
public class BehaviourStateWalkRandom : BehaviourStateWalkBase
{
    protected int MAX_BLOCKED_TIME;
    protected int WalkArea;
    protected int WalkTime;
    protected int WaitTime;
    /// <summary>
    /// Multiplier on the per-frame move, used to project the actor's tiles ahead before the area
    /// check.
    /// </summary>
    protected int OFFSET_FACTOR = 3;

    /// <summary>
    /// Centre of the walk area in tiles, set through BaseTileX and BaseTileY.
    /// </summary>
    private int _baseTileX;
    private int _baseTileY;
    private int _walkChrono;
    private int _waitChrono;
    private GameAction _currentAction;
    /// <summary>
    /// An action dropped for being blocked, remembered so that the replacement differs from it.
    /// </summary>
    private GameAction _lastBlockedAction;
    private int _timeSinceLastAction;
    private int _timeBlocked;

    /// <summary>
    /// New instance
    /// </summary>
    public BehaviourStateWalkRandom(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState) { }

    public override bool OnEntry(IState previousState)
    {
        var walkRandom = (WalkRandom)Parent.Behaviour.Walk;
        WalkArea = walkRandom.WalkArea;
        WalkTime = walkRandom.WalkTime;
        WaitTime = walkRandom.WaitTime;
        // Each entry starts in the pause phase with the full WaitTime.
        _waitChrono = WaitTime;
        _timeSinceLastAction = 0;
        _currentAction = null;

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
        var actor = Parent;
        if (actor.WalkSpeed == 0)
        {
            return false;
        }

        if (_waitChrono <= 0)
        {
            _walkChrono -= elapsedMilliseconds;

            // With WaitTime 0 this never fires, and the actor walks without pauses. Otherwise the
            // walk ends when the countdown runs out or sits at or above WalkTime, and a null
            // action is sent before a random pause.
            if (WaitTime > 0 && (_walkChrono <= 0 || _walkChrono >= WalkTime))
            {
                _walkChrono = 0;
                _currentAction = null;
                _lastBlockedAction = null;
                StateMachine.SendAction(null, true);
                _waitChrono = WaitTime > 0 ? RandomUtil.Random(WaitTime) : 0;
                return true;
            }

            _timeSinceLastAction += elapsedMilliseconds;

            // An action counts as blocked when the actor's move value is zero on an axis the
            // action uses; it is dropped once that lasts longer than MAX_BLOCKED_TIME.
            if (_currentAction != null && IsBlocked(_currentAction, actor.MoveValue))
            {
                _timeBlocked += elapsedMilliseconds;
                if (_timeBlocked > MAX_BLOCKED_TIME)
                {
                    _lastBlockedAction = _currentAction;
                    _currentAction = null;
                    _timeBlocked = 0;
                }
            }
            else
            {
                _timeBlocked = 0;
                _lastBlockedAction = null;
            }

            // A blocking tile or interactive object drops the action at once, whatever the blocked
            // timer shows.
            if (actor.BlockedByTile
                || actor.BlockingInteractiveObject != null)
            {
                _lastBlockedAction = _currentAction;
                _currentAction = null;
            }

            // Example: with WalkTime 3000 and RandomUtil.Random(10) returning 2, once 1000 ms pass
            // on one action, each frame has a small chance (Random(100) above 95) of dropping it.
            if (_timeSinceLastAction > WalkTime / (RandomUtil.Random(10) + 1) &&
                RandomUtil.Random(100) > 95)
            {
                _currentAction = null;
            }

            if (_currentAction == null)
            {
                _timeSinceLastAction = 0;
                if (_lastBlockedAction != null)
                {
                    _currentAction = _lastBlockedAction;
                    // ReferenceEquals makes the redraw reject only the same action object as the
                    // blocked one.
                    while (ReferenceEquals(_currentAction, _lastBlockedAction))
                    {
                        _currentAction = GameAction.GetRandomWalkAction();
                    }
                }
                else
                {
                    _currentAction = GameAction.GetRandomWalkAction();
                }

                _lastBlockedAction = null;
            }

            // Projects the occupied tiles by the action's direction times the current move times
            // OFFSET_FACTOR; e.g. XOrientation 1 and MoveValue[0] of -2 give an x offset of 6.
            actor.Zones.ComputeOccupiedTilesCoordinates(_currentAction.XOrientation *
                                                                Math.Abs(actor.MoveValue[0]) *
                                                                OFFSET_FACTOR,
                                                            _currentAction.YOrientation *
                                                                Math.Abs(actor.MoveValue[1]) *
                                                                OFFSET_FACTOR);
            if (IsOutOfWalkArea(actor.Zones))
            {
                // Leaving the area replaces the pick with a quarter action aimed from the actor's
                // tile back toward the base tile.
                _currentAction = GameAction.GetRandomQuarterWalkAction(BaseTileX - actor.TileX, BaseTileY - actor.TileY);
            }

            StateMachine.SendAction(_currentAction, true);
        }
        else
        {
            _waitChrono -= elapsedMilliseconds;
            if (_waitChrono <= 0)
            {
                _waitChrono = 0;
                // The next walk period lasts RandomUtil.Random(WalkTime) ms.
                _walkChrono = RandomUtil.Random(WalkTime);
            }
        }

        return true;
    }

    private bool IsOutOfWalkArea(Zones zones)
    {
        var occupiedTilesCoordinates = zones.OccupiedTilesCoordinates;
        var outOfWalkArea = false;
        // Any projected tile WalkArea or more tiles from the base on either axis counts as out;
        // e.g. base x 10 and WalkArea 4 put tile x 14 out but tile x 13 in. An empty tile list
        // counts as inside the area.
        for (var i = 0; i < occupiedTilesCoordinates.Count; i++)
        {
            occupiedTilesCoordinates.Get(i, out var x, out var y);
            var dx = Math.Abs(_baseTileX - x);
            var dy = Math.Abs(_baseTileY - y);
            outOfWalkArea = (dx >= WalkArea || dy >= WalkArea);
            if (outOfWalkArea)
            {
                break;
            }
        }

        return outOfWalkArea;
    }

    private bool IsBlocked(GameAction currentAction, float[] move)
    {
        // A diagonal action needs movement on both axes, a horizontal one on x and a vertical one
        // on y.
        if (currentAction.IsDiagonal && (move[0] == 0 || move[1] == 0))
        {
            return true;
        }

        if (currentAction.IsHorizontal && move[0] == 0)
        {
            return true;
        }

        if (currentAction.IsVertical && move[1] == 0)
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Start X tile <br />
    /// Setter not to use but need for Json deserialize
    /// </summary>
    public int BaseTileX
    {
        get { return _baseTileX; }
        set { _baseTileX = value; }
    }

    /// <summary>
    /// Start Y tile <br />
    /// Setter not to use but need for Json deserialize
    /// </summary>
    public int BaseTileY
    {
        get { return _baseTileY; }
        set { _baseTileY = value; }
    }

    public override string Name
    {
        get { return "Walk random"; }
    }
}
