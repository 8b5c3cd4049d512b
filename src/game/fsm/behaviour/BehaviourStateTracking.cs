/*
 * Chases a detected target directly. Each update it gives up with TIMEOUT if the target sneaks or
 * leaves the pixel radius DetectArea, or, at the start of a step, if the target is not both in
 * line of sight and on a clear way. In reach it attacks, or idles while the cooldown runs.
 * Otherwise it picks a walk direction toward the target, holds it for WaitTime milliseconds in
 * LastAction and queues it on the machine on each update. A blocked sub-state of its own is
 * entered with BLOCKED and returns here on its TIMEOUT.
 */
using System;
using Microsoft.Xna.Framework;
using game.action;
using game.component;
using game.fsm.core;
using game.logger;

namespace game.fsm.behaviour;

public class BehaviourStateTracking : BehaviourStateWalkBase
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateTracking ) );

    protected readonly BehaviourStateWalkBlocked StateBlocked;

    /// <summary>
    /// Chase radius in pixels, set by the detected state when it hands over.
    /// </summary>
    protected internal int DetectArea;
    protected internal GameAction LastAction;
    protected int SpentTime;
    /// <summary>
    /// Milliseconds a chosen direction is held before sight is re-checked and the direction
    /// recomputed.
    /// </summary>
    protected int WaitTime = 150;

    public BehaviourStateTracking( BehaviourStateMachine stateMachine ) : base( stateMachine, false )
    {
        // INIT STATES
        StateBlocked = new BehaviourStateWalkBlocked( this );
        // The blocked sub-state is registered with the machine here, and its TIMEOUT leads back to
        // tracking.
        StateMachine.AddState( StateBlocked );

        SetTransition( BehaviourTransitions.BLOCKED, StateBlocked );
        StateBlocked.SetTransition( BehaviourTransitions.TIMEOUT, this );
    }

    public override bool OnUpdate( int elapsedMilliseconds )
    {
        // The hold timer only runs while a direction is held. At 16 ms per update it expires on
        // the tenth update (160 ≥ 150), and clearing LastAction makes this same update re-check
        // sight and pick a new direction.
        if( LastAction != null && SpentTime < WaitTime )
        {
            SpentTime += elapsedMilliseconds;
            if( SpentTime >= WaitTime )
            {
                SpentTime = 0;
                LastAction = null;
            }
        }

        // Watch if target is sneaking
        if( TargetBeing.IsSneaking() )
        {
            Logger.Debug( "Target is sneaking" );
            StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
            return false;
        }

        // Watch if target is in reach
        if( Parent.IsBeingInReach( TargetBeing ) )
        {
            if( StateMachine.CanAttack )
            {
                Parent.Attack( TargetBeing );
            }
            else
            {
                Parent.Animate = true;
                StateMachine.SendAction( game.action.GameAction.DummyAction, true );
            }
        }
        else
        {
            if( Game.DrawDebug )
            {
                VisualDebugComponent.Instance.DrawCircleOutline(
                    Parent.Zones[0].CenterX,
                    Parent.Zones[0].CenterY,
                    DetectArea,
                    DetectArea,
                    Color.Red
                );
            }

            // Watch distance
            int distance = ( int )Math.Sqrt( Math.Pow( Parent.Zones[0].CenterX - TargetBeing.Zones[0].CenterX, 2 ) + Math.Pow( Parent.Zones[0].CenterY - TargetBeing.Zones[0].CenterY, 2 ) );
            // Leaving the radius times out, which the machine maps back to the detected state.
            if( distance > DetectArea )
            {
                StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
                return false;
            }

            // First time call, check if visible - if not: timeout
            if( LastAction == null )
            {
                // A clear way is only tested when there is a line of sight.
                bool onLineOfSight = InteractivesComponent.Instance.IsLineClearBetweenActors( Parent, Parent.Zones[0].CenterX, Parent.Zones[0].CenterY, TargetBeing, TargetBeing.Zones[0].CenterX, TargetBeing.Zones[0].CenterY, 3, true );
                bool clearWayBetween = false;
                if( onLineOfSight )
                {
                    clearWayBetween = InteractivesComponent.Instance.TestIfWayClearBetweenActors( Parent, Parent.Zones[0], TargetBeing, TargetBeing.Zones[0] );
                }

                if( !onLineOfSight || !clearWayBetween )
                {
                    // lose track, going back to base walk
                    StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
                    return false;
                }
            }

            game.action.GameAction action;
            if( LastAction != null )
            {
                // Check if blocked
                if( IsBlocked )
                {
                    // Blocking is only checked while a direction is held; the held action is still
                    // queued on this update after BLOCKED is triggered.
                    StateMachine.TriggerTransition( BehaviourTransitions.BLOCKED );
                }

                action = LastAction;
            }
            else
            {
                int positionDifferenceX = TargetBeing.Zones[0].CenterX - Parent.Zones[0].CenterX;
                int positionDifferenceY = TargetBeing.Zones[0].CenterY - Parent.Zones[0].CenterY;

                action = GameAction.GetWalkAction( positionDifferenceX, positionDifferenceY );
                // Check if needs to be cleaned-up. Diagonal move should be used only when the 2 move point are close (not with one 4 time more than the other)
                if( action.IsDiagonal )
                {
                    int absX = Math.Abs( positionDifferenceX );
                    int absY = Math.Abs( positionDifferenceY );
                    // A diagonal is kept unless one axis is more than four times the other:
                    // offsets 100 and 20 give a ratio of 5 and a purely horizontal move, while 60
                    // and 20 give 3 and stay diagonal.
                    if( absX != absY )
                    {
                        float r;
                        if( absX > absY )
                        {
                            r = absX / ( float )absY;
                            if( r > 4 )
                            {
                                action = GameAction.GetWalkAction( positionDifferenceX, 0 );
                            }
                        }
                        else
                        {
                            r = absY / ( float )absX;
                            if( r > 4 )
                            {
                                action = GameAction.GetWalkAction( 0, positionDifferenceY );
                            }
                        }
                    }
                }

                LastAction = action;
            }

            Parent.Animate = true;
            // Queued rather than immediate, so the machine delivers it when its current action
            // window has ended.
            StateMachine.SendAction( action, false );
        }

        return base.OnUpdate( elapsedMilliseconds );
    }

    protected override bool UpdateWalk( int elapsedMilliseconds )
    {
        // Walking is handled in onUpdate
        return true;
    }

    public override string Name => "Tracking";
}
