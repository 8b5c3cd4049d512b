/*
 * Shared base for the warned and detected states: a target walk that does no watching of its own,
 * plus handling for short detours into the blocked state.
 */
using game.fsm.core;
using game.logger;

namespace game.fsm.behaviour;

public abstract class BehaviourStateSpotBase : BehaviourStateWalkTarget
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateSpotBase ) );

    /// <summary>
    /// Counts consecutive re-entries from the blocked state; any other entry or exit resets it.
    /// </summary>
    private int _backFromBlocked;
    private game.actor.Being _previousSpottedBeing;

    protected BehaviourStateSpotBase( BehaviourStateMachine parentStateMachine ) : base( parentStateMachine, true )
    {
        IsWatchingState = false;
    }

    public override bool OnEntry( IState previousState )
    {
        // A first return from blocked restores the remembered spotted being into the watch with
        // this state's warned or detected flag. A second return in a row triggers TIMEOUT instead
        // and skips the base entry.
        if( previousState is BehaviourStateWalkBlocked )
        {
            _backFromBlocked++;
            if( _backFromBlocked > 1 )
            {
                Logger.Debug( "Back from Blocked too much time - time out" );
                StateMachine.TriggerTransition( BehaviourTransitions.TIMEOUT );
                _backFromBlocked = 0;
                return true;
            }

            if( _previousSpottedBeing != null )
            {
                StateMachine.Watch.SetSpottedBeing( _previousSpottedBeing, this is BehaviourStateSpotWarned, this is BehaviourStateSpotDetected );
            }
        }
        else
        {
            _backFromBlocked = 0;
        }

        base.OnEntry( previousState );

        return true;
    }

    public override bool OnExit( IState nextState )
    {
        if( nextState is BehaviourStateWalkBlocked )
        {
            _previousSpottedBeing = StateMachine.Watch.SpottedBeing;
        }
        else
        {
            _backFromBlocked = 0;
            _previousSpottedBeing = null;
        }

        return base.OnExit( nextState );
    }
}
