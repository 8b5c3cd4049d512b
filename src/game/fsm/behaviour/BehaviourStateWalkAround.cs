/*
 * Makes a being patrol around a base tile. After waiting WaitTime milliseconds it picks a random
 * tile within WalkArea of the base and, if the parent can stand there, hands it to its own target
 * walk sub-state through TARGET. A listener on that sub-state sends TIMEOUT back here once
 * WalkTime has passed, and re-entry restarts the wait, with a short fixed wait when no path was
 * found. Area and timings are read from the behaviour on every entry.
 */
using System;
using game.actor;
using game.fsm.core;
using game.logger;
using game.util;

namespace game.fsm.behaviour;

public class BehaviourStateWalkAround : BehaviourStateWalkBase
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateWalkAround ) );

    protected internal BehaviourStateWalkTarget StateWalkTarget;

    protected int WalkArea;
    protected int WalkTime;
    protected int WaitTime;
    public int BaseTileX;
    public int BaseTileY;

    protected int WaitChrono;

    /// <summary>
    /// Wait in milliseconds used instead of WaitTime after the target walk found no path.
    /// </summary>
    protected int WaitTimeWhenPathNotFound = 500;

    protected internal Action ComputeTargetLambda;

    protected IStateListener StateListener;

    public BehaviourStateWalkAround( BehaviourStateMachine stateMachine, bool isWatchingState ) : base( stateMachine, isWatchingState )
    {
        StateWalkTarget = new BehaviourStateWalkTarget( this );
        StateWalkTarget.UseIncompletePath = false;

        stateMachine.AddState( StateWalkTarget );

        StateListener = new InnerStateListener( this );
        StateWalkTarget.StateListeners.Add( StateListener );

        // Each offset is RandomUtil.Random(2 × WalkArea) minus WalkArea, and tiles become pixel
        // centres at 32 per tile plus 16: base tile 10, WalkArea 3 and a draw of 5 give tile 12
        // and x 400. If the position is not possible nothing changes, and since WaitChrono stays
        // at zero the next update tries again.
        ComputeTargetLambda = () =>
        {
            int targetTileX = BaseTileX + RandomUtil.Random( WalkArea * 2 ) - WalkArea;
            int targetTileY = BaseTileY + RandomUtil.Random( WalkArea * 2 ) - WalkArea;
            int x = targetTileX * 32 + 16;
            int y = targetTileY * 32 + 16;

            if( Parent.TestIfPositionPossible( x, y ) )
            {
                // A patrol target is a tile, so any target being is cleared.
                stateMachine.TargetBeing = null;
                StateWalkTarget.SetTargetTile( targetTileX, targetTileY );

                StateMachine.TriggerTransition( BehaviourTransitions.TARGET );
            }
        };
    }

    public override void InitState()
    {
        SetTransition( BehaviourTransitions.TARGET, StateWalkTarget );

        // The target walk falls back here on TIMEOUT and can escalate straight to the machine's
        // warned or detected state.
        StateWalkTarget.SetTransition( BehaviourTransitions.TIMEOUT, this )
            .SetTransition( BehaviourTransitions.WARN, StateMachine.StateWarned ).SetTransition( BehaviourTransitions.DETECT, StateMachine.StateDetected );

        base.InitState();
    }

    public override bool OnEntry( IState previousState )
    {
        // Can't initialize walk area and center in pattern constructor,
        // As some behaviours might be initialized without a world (for walkTo lambdas) and the parent list is not built yet.
        // Read those values on state entry
        var walkAroundWalk = ( game.interaction.behaviour.WalkAround )Parent.Behaviour.Walk;
        WalkArea = walkAroundWalk.WalkArea;
        WalkTime = walkAroundWalk.WalkTime;
        WaitTime = walkAroundWalk.WaitTime;

        // After a failed path search the next target is tried after 500 ms rather than after the
        // full wait.
        if( previousState is BehaviourStateWalkTarget target && target.NoPathFound )
        {
            WaitChrono = WaitTimeWhenPathNotFound;
        }
        else
        {
            WaitChrono = WaitTime;
        }

        return base.OnEntry( previousState );
    }

    public override bool OnUpdate( int elapsedMilliseconds )
    {
        // When a watching update triggers a transition, the walk is skipped for this update.
        if( IsWatchingState )
        {
            // Check if something/somebody should be detected
            if( base.OnUpdate( elapsedMilliseconds ) )
            {
                return false;
            }
        }
        else
        {
            base.OnUpdate( elapsedMilliseconds );
        }

        return UpdateWalk( elapsedMilliseconds );
    }

    protected override bool UpdateWalk( int elapsedMilliseconds )
    {
        // Check if patrol is disabled
        if( Parent.WalkSpeed == 0 )
        {
            return false;
        }

        // A WaitTime of zero or less picks a new target on every update. Otherwise the countdown
        // is clamped at zero and the target is picked on the following update: WaitTime 1000 at 16
        // ms per update reaches zero on the 63rd update and picks on the 64th.
        if( WaitTime <= 0 || WaitChrono <= 0 )
        {
            Logger.Debug( "Calling Compute target lambda" );
            ComputeTargetLambda();
            Logger.Debug( "Compute target lambda done" );
        }
        else
        {
            WaitChrono -= elapsedMilliseconds;
            if( WaitChrono <= 0 )
            {
                WaitChrono = 0;
            }
        }

        return true;
    }

    public override string Name => "Walk Around";

    class InnerStateListener : IStateListener
    {
        private readonly BehaviourStateWalkAround _state;

        public InnerStateListener( BehaviourStateWalkAround state )
        {
            _state = state;
        }

        IState IStateListener.State => _state;

        void IStateListener.OnStateInit()
        {
            // Do nothing
        }

        bool IStateListener.OnStateEntry( IState previousState )
        {
            // Each target walk starts a fresh timer with the WalkTime read on this state's last
            // entry.
            WalkTime = _state.WalkTime;
            WalkChrono = 0;

            return false;
        }

        bool IStateListener.OnStateUpdate( int elapsedMilliseconds )
        {
            WalkChrono += elapsedMilliseconds;
            // Walks are only cut short when a wait is configured; with WaitTime zero or less this
            // listener never ends the walk.
            if( _state.WaitTime > 0 && WalkChrono >= WalkTime )
            {
                _state.StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
                WalkChrono = 0;
            }

            return false;
        }

        bool IStateListener.OnStateExit( IState nextState )
        {
            return true;
        }

        protected int WalkTime;
        protected int WalkChrono;
    }
}
