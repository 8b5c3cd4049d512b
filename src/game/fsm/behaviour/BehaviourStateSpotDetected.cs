/*
 * Handles a foe that has detected a being. It targets the watch's spotted being and, on each
 * update, hands over to tracking once the target is within the detect radius, visible and
 * reachable. Until then it keeps the watch updating and walks toward the target through the base
 * spot state. A periodic three-second check and a nine-second overall limit both end the state
 * with TIMEOUT, and on the way into tracking it passes the radius in pixels.
 */
using System;
using Microsoft.Xna.Framework;
using game.action;
using game.actor;
using game.expression;
using game.fsm.core;
using game.logger;

namespace game.fsm.behaviour;

public class BehaviourStateSpotDetected : BehaviourStateSpotBase
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateSpotDetected ) );

    private readonly Predicate<BehaviourStateSpotDetected> _testVisiblePredicate;
    private readonly Predicate<BehaviourStateSpotDetected> _testReachablePredicate;

    private int _totalTimeSpent;
    private int _timeSpent;
    /// <summary>
    /// Overall limit in milliseconds; at 16 ms per update it is reached on the 563rd update.
    /// </summary>
    private readonly int _maxTotalTimeSpent = 9000;
    /// <summary>
    /// Interval in milliseconds between checks that the target can still be seen or reached.
    /// </summary>
    private readonly int _maxTimeCheck = 3000;

    public BehaviourStateSpotDetected( BehaviourStateMachine parentStateMachine ) : base( parentStateMachine )
    {
        _testVisiblePredicate = detected => detected.TestVisible();
        _testReachablePredicate = detected => detected.TestReachable();
    }

    public override bool OnEntry( IState previousState )
    {
        Logger.Debug( "On Entry from {0}", previousState );

        _totalTimeSpent = 0;
        _timeSpent = 0;

        // If the watch has nothing spotted, the target already set is kept.
        if( StateMachine.Watch.SpottedBeing != null )
        {
            TargetBeing = StateMachine.Watch.SpottedBeing;
        }

        if( Game.Debug )
        {
            Parent.Expression.ExpressionType = ExpressionType.EYE;
            component.TileLayerComponent.Instance.SetSpriteTileGridNeedClippingUpdate( Parent, true );
        }

        return base.OnEntry( previousState );
    }

    public override bool OnUpdate( int elapsedMilliseconds )
    {
        // Without a target there is nothing to chase, so the state times out at once.
        if( TargetBeing == null )
        {
            StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
            return false;
        }

        if( Game.DrawDebug )
        {
            component.VisualDebugComponent.Instance.DrawCircleOutline(
                Parent.Zones[0].CenterX,
                Parent.Zones[0].CenterY,
                StateMachine.Watch.DetectArea * 32,
                StateMachine.Watch.DetectArea * 32,
                Color.Red
            );
        }

        // Pixel distance between zone centres, truncated to int and compared with DetectArea tiles
        // of 32 pixels: DetectArea 5 gives 160, and offsets of 96 and 128 give exactly 160, which
        // is still in range. The checks short-circuit, so visibility is only tested in range and
        // reachability only when visible.
        int distance = ( int )Math.Sqrt( Math.Pow( Parent.Zones[0].CenterX - TargetBeing.Zones[0].CenterX, 2 ) + Math.Pow( Parent.Zones[0].CenterY - TargetBeing.Zones[0].CenterY, 2 ) );
        if( distance > StateMachine.Watch.DetectArea * 32 || !_testVisiblePredicate( this )
                                                          || !_testReachablePredicate( this ) )
        {
            StateMachine.Watch.Update( elapsedMilliseconds );
        }
        else
        {
            StateMachine.TriggerTransition( BehaviourTransitions.TRACK );
            return false;
        }

        _timeSpent += elapsedMilliseconds;
        if( _timeSpent >= _maxTimeCheck )
        {
            // Only a target that is both unseen and unreachable fails; the counter restarts only
            // when this check passes.
            if( !_testVisiblePredicate( this ) && !_testReachablePredicate( this ) )
            {
                // Being detected is no more visible and no more reachable
                // let's go back to checking state

                Logger.Debug( "Periodic reachable check failed - timeout" );
                StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
                return false;
            }

            _timeSpent = 0;
        }

        _totalTimeSpent += elapsedMilliseconds;
        if( _totalTimeSpent >= _maxTotalTimeSpent )
        {
            // Spent too much time in Detected State
            Logger.Debug( "Spent too long in detect mode - timeout" );
            StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
            return false;
        }

        // The base walk toward the target runs only on updates where no transition was triggered.
        base.OnUpdate( elapsedMilliseconds );

        return false;
    }

    public override bool OnExit( IState nextState )
    {
        // Tracking measures distance in pixels, so the tile radius is converted here.
        if( nextState is BehaviourStateTracking tracking )
        {
            tracking.DetectArea = StateMachine.Watch.DetectArea * 32;
        }

        return base.OnExit( nextState );
    }

    protected override void OnTileChange()
    {
        // Do not do anything ont tile change for that state
    }

    /// <summary>
    /// A sneaking target is never visible; otherwise sight means a clear line between the two zone
    /// centres.
    /// </summary>
    protected bool TestVisible()
    {
        if( TargetBeing.IsSneaking() )
        {
            return false;
        }

        return component.InteractivesComponent.Instance.IsLineClearBetweenActors(
                Parent,
                Parent.Zones[0].CenterX,
                Parent.Zones[0].CenterY,
                TargetBeing,
                TargetBeing.Zones[0].CenterX,
                TargetBeing.Zones[0].CenterY,
                3,
                true
            );
    }


    /// <summary>
    /// Reachable means a clear way between the zones or the target already being in the parent's
    /// reach.
    /// </summary>
    protected bool TestReachable()
    {
        return component.InteractivesComponent.Instance.TestIfWayClearBetweenActors( Parent, Parent.Zones[0], TargetBeing, TargetBeing.Zones[0] ) ||
               Parent.IsBeingInReach( TargetBeing );
    }

    public override string Name => "Detected";
}
