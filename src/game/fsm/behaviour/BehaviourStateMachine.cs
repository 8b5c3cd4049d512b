/*
 * Drives an actor's AI as a finite state machine built from its behaviour settings. The
 * constructor records the walk and mood types, creates a Watch only for foes, then builds the
 * state objects and wires their transitions; ChangeMood rewires them later. Each Update first
 * advances the base machine. Then, while enabled, it counts down the attack cooldown, replays or
 * dequeues the action sent to the parent being, and updates the current state. States drive
 * movement and attacks back through SendAction, TargetBeing and CanAttack, so this class holds the
 * data the behaviour states share.
 */
using game.actor;
using game.fsm.core;
using game.interaction.behaviour;
using game.logger;

namespace game.fsm.behaviour;

public class BehaviourStateMachine : StateMachine
{
    private static readonly Logger Logger = LogManager.GetLogger( typeof( BehaviourStateMachine ) );

    protected readonly Being parent;
    protected Watch watch;

    protected Being targetBeing;

    protected WalkType walkType;
    protected MoodType moodType;

    protected BehaviourState stateBaseWalk;
    protected BehaviourState stateChecking;
    protected BehaviourState stateWarned;
    protected BehaviourState stateDetected;
    protected BehaviourState stateAttacking;
    protected BehaviourState stateTracking;
    protected BehaviourState stateDead;

    /// <summary>
    /// Attack cooldown in milliseconds, counted down in Update only while canAttack is false.
    /// </summary>
    protected int attackTimeout;

    protected bool canAttack;

    /// <summary>
    /// Milliseconds left in which lastingAction is resent on each Update; it is zero or below once
    /// the window has ended.
    /// </summary>
    protected int remainingActionTime;
    protected game.action.GameAction lastingAction;
    /// <summary>
    /// Holds at most one pending action: SendAction without immediate overwrites it, and Update
    /// moves it into lastingAction once remainingActionTime has run out.
    /// </summary>
    protected game.action.GameAction queuedAction;
    /// <summary>
    /// Length of each action window in milliseconds. At 16 ms per update an action is delivered on
    /// two updates (20, then 4 left) before the next queued one is taken.
    /// </summary>
    protected int lastingActionTime = 20;

    public BehaviourStateMachine( Being parent, Behaviour behaviour ) : base( Logger )
    {
        this.parent = parent;

        this.walkType = behaviour.WalkType;
        this.moodType = behaviour.MoodType;

        // Only foes get a Watch; for friends and objects it stays null, which the walk states
        // check before using it.
        if( moodType == MoodType.FOE )
        {
            watch = new Watch( parent, behaviour.SightType );
        }

        this.CreateStates();
        this.InitStates();

        canAttack = true;
    }

    public override bool CreateStates()
    {
        // BASE WALK STATE
        if( walkType == WalkType.STILL )
        {
            // Each walk variant watches for other beings only when the mood is FOE; Walk Around
            // and Walk Random are anchored to the tile the parent stands on at this moment.
            stateBaseWalk = new BehaviourStateWalkStill( this, moodType == MoodType.FOE );
        }
        else if( walkType == WalkType.WALK_AROUND )
        {
            stateBaseWalk = new BehaviourStateWalkAround( this, moodType == MoodType.FOE ) { BaseTileX = parent.TileX, BaseTileY = parent.TileY };
        }
        else if( walkType == WalkType.WALK_RANDOM )
        {
            stateBaseWalk = new BehaviourStateWalkRandom( this, moodType == MoodType.FOE ) { BaseTileX = parent.TileX, BaseTileY = parent.TileY };
        }
        else if( walkType == WalkType.WALK_PATH )
        {
            stateBaseWalk = new BehaviourStateWalkPath( this, moodType == MoodType.FOE );
        }
        else if( walkType == WalkType.INPUT )
        {
            stateBaseWalk = new BehaviourStateWalkInput( this, moodType == MoodType.FOE );
        }
        else if( walkType == WalkType.LOOK )
        {
            stateBaseWalk = new BehaviourStateWalkLook( this, moodType == MoodType.FOE );
        }

        // OTHER STATES
        stateChecking = new BehaviourStateCheckAround( this );
        // The spot, tracking, attack and dead states are created for every mood, but only foes get
        // transitions into them.
        stateWarned = new BehaviourStateSpotWarned( this );
        stateDetected = new BehaviourStateSpotDetected( this );
        stateAttacking = new BehaviourStateAttacking( this );
        stateTracking = new BehaviourStateTracking( this );
        stateDead = new BehaviourStateDead( this );

        return true;
    }

    /// <summary>
    /// Rebuilds the transition table from scratch, so it can run again after a mood change. Foes
    /// get the chain base walk to warned or detected, warned to checking, checking back to base
    /// walk, detected to tracking, tracking to attacking, with tracking and attacking timeouts
    /// falling back to detected. Every state can go to dead; other moods only walk and die.
    /// </summary>
    public override bool InitStates()
    {
        RemoveAllStates();
        // INIT TRANSITIONS
        if( moodType == MoodType.FOE )
        {
            this.AddState( stateBaseWalk, true ).SetTransition( BehaviourTransitions.WARN, stateWarned )
                .SetTransition( BehaviourTransitions.DETECT, stateDetected ).SetTransition( BehaviourTransitions.DIE, stateDead );

            // Check around
            this.AddState( stateChecking ).SetTransition( BehaviourTransitions.TIMEOUT, stateBaseWalk ).SetTransition( BehaviourTransitions.WARN, stateWarned )
                .SetTransition( BehaviourTransitions.DETECT, stateDetected ).SetTransition( BehaviourTransitions.DIE, stateDead );

            this.AddState( stateWarned ).SetTransition( BehaviourTransitions.TIMEOUT, stateChecking )
                .SetTransition( BehaviourTransitions.DETECT, stateDetected ).SetTransition( BehaviourTransitions.DIE, stateDead );

            this.AddState( stateDetected ).SetTransition( BehaviourTransitions.TIMEOUT, stateChecking ).SetTransition( BehaviourTransitions.TRACK, stateTracking )
                .SetTransition( BehaviourTransitions.DIE, stateDead );
            this.AddState( stateTracking ).SetTransition( BehaviourTransitions.TIMEOUT, stateDetected ).SetTransition( BehaviourTransitions.ATTACK, stateAttacking )
                .SetTransition( BehaviourTransitions.DIE, stateDead );
            this.AddState( stateAttacking ).SetTransition( BehaviourTransitions.TIMEOUT, stateDetected ).SetTransition( BehaviourTransitions.DIE, stateDead );
        }
        else
        {
            this.AddState( stateBaseWalk, true ).SetTransition( BehaviourTransitions.DIE, stateDead );
        }

        this.AddState( stateDead );

        return base.InitStates();
    }

    public override void Update( int elapsedMilliseconds )
    {
        base.Update( elapsedMilliseconds );

        if( _enabled )
        {
            // Assigning through AttackTimeout also recomputes canAttack: 500 ms left and 16 ms
            // elapsed gives 484, and attacks stay off until the value reaches zero or below.
            if( !canAttack && attackTimeout > 0 )
            {
                AttackTimeout = attackTimeout - elapsedMilliseconds;
                canAttack = attackTimeout <= 0;
            }

            // While the window is open the lasting action is resent on every update; once it
            // closes, a queued action, if any, starts a new window, otherwise nothing is sent.
            remainingActionTime -= elapsedMilliseconds;
            if( remainingActionTime > 0 )
            {
                Parent.ReceiveAction( lastingAction );
            }
            else
            {
                if( queuedAction != null )
                {
                    lastingAction = queuedAction;
                    queuedAction = null;
                    remainingActionTime = lastingActionTime;
                    Parent.ReceiveAction( lastingAction );
                }
            }

            // The current state runs after action delivery, so an action it queues is delivered on
            // a later update, while an immediate SendAction reaches the parent at once.
            CurrentState.OnUpdate( elapsedMilliseconds );
        }
    }

    public Being Parent => parent;

    public BehaviourState StateBaseWalk => stateBaseWalk;

    public BehaviourState StateChecking
    {
        get => stateChecking;
        set => stateChecking = value;
    }

    public BehaviourState StateWarned => stateWarned;

    public BehaviourState StateDetected => stateDetected;

    public BehaviourState StateAttacking => stateAttacking;

    public Being TargetBeing
    {
        get => targetBeing;
        set
        {
            if( targetBeing == value )
            {
                return;
            }

            Logger.Debug( "Setting target being to {0} ( current state is {1} )", value, CurrentState );
            targetBeing = value;
        }
    }

    public bool IsFriend() => MoodType.FRIEND == moodType;
    public bool IsFoe() => MoodType.FOE == moodType;
    public bool IsObject() => MoodType.OBJECT == moodType;


    public Watch Watch
    {
        get => watch;
        set => watch = value;
    }

    /// <summary>
    /// A positive value blocks attacks until Update counts it down; zero or a negative value
    /// re-enables them at once.
    /// </summary>
    public int AttackTimeout
    {
        get => attackTimeout;
        set
        {
            attackTimeout = value;
            canAttack = attackTimeout <= 0;
        }
    }

    /// <summary>
    /// Immediate actions cancel any lasting and queued action and reach the parent now; otherwise
    /// the action replaces the queued one and waits for the current window to end. Always returns
    /// true.
    /// </summary>
    public bool SendAction( game.action.GameAction action, bool immediate )
    {
        if( immediate )
        {
            lastingAction = null;
            queuedAction = null;
            remainingActionTime = 0;
            Parent.ReceiveAction( action );
        }
        else
        {
            queuedAction = action;
        }

        return true;
    }

    public bool CanAttack
    {
        get => canAttack;
        set => canAttack = value;
    }

    /// <summary>
    /// Keeps the existing state objects but flips the base walk's watching flag, gives foes a fresh
    /// Watch, clears the target and rebuilds transitions. Leaving FOE keeps the old Watch object.
    /// </summary>
    public void ChangeMood( MoodType moodType )
    {
        if( this.moodType == moodType )
        {
            return;
        }

        this.moodType = moodType;

        if( this.StateBaseWalk is BehaviourStateWalkBase baseWalk )
        {
            baseWalk.IsWatchingState = this.moodType == MoodType.FOE;
        }

        if( this.moodType == MoodType.FOE )
        {
            watch = new Watch( parent, Parent.Behaviour.SightType );
        }

        TargetBeing = null;

        InitStates();
    }

    /// <summary>
    /// The cast holds because CreateStates builds stateTracking as a BehaviourStateTracking.
    /// </summary>
    public BehaviourStateTracking StateTracking => ( BehaviourStateTracking )stateTracking;
}
