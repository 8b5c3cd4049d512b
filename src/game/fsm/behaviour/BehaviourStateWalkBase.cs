/*
 * Common update for walking states: it measures how long the parent's movement has been blocked or
 * eased and, in watching states, updates the machine's Watch and triggers DETECT or WARN. OnUpdate
 * reports whether it triggered a transition, so subclasses can skip their own walking. Both timers
 * restart on entry and exit, and a watching state resets the watch on entry.
 */
using game.fsm.core;
using game.interaction.behaviour;
using game.logger;

namespace game.fsm.behaviour;

public abstract class BehaviourStateWalkBase : BehaviourState
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateWalkBase ) );

    /// <summary>
    /// Thresholds in milliseconds shared by all walk states: IsBlocked turns true after 300 ms
    /// blocked or 600 ms eased, so 19 updates of 16 ms blocked give 304 and count as blocked.
    /// </summary>
    private static long _timeBlockEased = 600;
    private static long _timeBlockBlocked = 300;

    protected long TimeMoveEased;
    protected long TimeMoveBlocked;

    private bool _isWatchingState;

    protected abstract bool UpdateWalk( int elapsedMilliseconds );

    public BehaviourStateWalkBase( BehaviourStateMachine stateMachine, bool isWatchingState ) : base( stateMachine )
    {
        IsWatchingState = isWatchingState;
    }

    public override bool OnUpdate( int elapsedMilliseconds )
    {
        bool hasChanged = false;

        if( Parent.IsMoveBlocked )
        {
            TimeMoveBlocked += elapsedMilliseconds;
            if( LogManager.IsTrace )
            {
                Logger.Trace( "Move blocked since {0}", TimeMoveBlocked.ToString() );
            }
        }
        else
        {
            TimeMoveBlocked = 0;
        }

        if( Parent.IsMoveEased )
        {
            TimeMoveEased += elapsedMilliseconds;
            if( LogManager.IsTrace )
            {
                Logger.Trace( "Move eased since {0}", TimeMoveEased.ToString() );
            }
        }
        else
        {
            TimeMoveEased = 0;
        }

        Watch watch = StateMachine.Watch;
        // Friends and objects have no Watch, so they never trigger spot transitions from here.
        if( IsWatchingState && watch != null )
        {
            watch.Update( elapsedMilliseconds );

            if( watch.SpottedBeing != null )
            {
                // Detect takes precedence over warn.
                if( watch.IsInDetectZone )
                {
                    StateMachine.TriggerTransition( BehaviourTransitions.DETECT );
                    hasChanged = true;
                }
                else if( watch.IsInWarnZone )
                {
                    StateMachine.TriggerTransition( BehaviourTransitions.WARN );
                    hasChanged = true;
                }
            }
        }

        base.OnUpdate( elapsedMilliseconds );

        return hasChanged;
    }

    public override bool OnEntry( IState previousState )
    {
        TimeMoveBlocked = 0;
        TimeMoveEased = 0;

        if( IsWatchingState )
        {
            var watch = StateMachine.Watch;
            // Each entry starts from a reset watch.
            watch?.Reset();
        }

        return base.OnEntry( previousState );
    }

    public override bool OnExit( IState nextState )
    {
        TimeMoveBlocked = 0;
        TimeMoveEased = 0;

        return base.OnExit( nextState );
    }

    public override bool IsWatchingState
    {
        get => _isWatchingState;
        set => _isWatchingState = value;
    }

    protected bool IsBlocked
    {
        get
        {
            return TimeMoveBlocked >= _timeBlockBlocked || TimeMoveEased >= _timeBlockEased;
        }
    }
}
