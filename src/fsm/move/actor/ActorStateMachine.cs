/*
 * Movement state machine for one actor. It builds five states, wires the allowed transitions
 * between them and, when enabled, forwards each update to the current state. Construction calls
 * CreateStates and then InitStates; both are virtual, so a subclass can replace state objects
 * before they are wired, and BeingStateMachine relies on this. PLAY_ANIMATION is wired from every
 * other state, while the animation state's only exit is STOP to idle.
 */
using game.actor;
using game.fsm.core;
using game.logger;

namespace game.fsm.move.actor;

public class ActorStateMachine : StateMachine
{
    private readonly Actor parent;

    protected ActorState stateIdle;
    protected ActorState stateBlocked;
    protected ActorState stateFrozen;
    protected ActorState stateMoving;
    protected ActorState statePlayAnimation;

    public ActorStateMachine(Actor parent) : this(parent, Logger)
    {
    }

    public ActorStateMachine(Actor parent, Logger logger) : base(logger)
    {
        this.parent = parent;
        // CreateStates must run before InitStates because wiring reads the state fields. Overrides
        // run before the subclass constructor body, so they must not depend on fields that body
        // sets.
        CreateStates();
        InitStates();
    }

    public override bool CreateStates()
    {
        stateIdle = new ActorStateIdle(this);
        stateBlocked = new ActorStateBlocked(this);
        stateFrozen = new ActorStateFrozen(this);
        stateMoving = new ActorStateMoving(this);
        statePlayAnimation = new ActorStatePlayAnimation(this);

        return true;
    }

    public override bool InitStates()
    {
        // Idle is the only state added here with the flag set.
        AddState(stateIdle, true)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.MOVE, stateMoving)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        AddState(stateBlocked)
            .SetTransition(ActorTransitions.UNBLOCK, stateIdle)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        AddState(stateFrozen)
            .SetTransition(ActorTransitions.UNFREEZE, stateIdle)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        AddState(stateMoving)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.STOP, stateIdle)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        // Only STOP leaves the animation state in this wiring, so the MOVE that
        // ActorStatePlayAnimation tries succeeds only if a subclass adds that transition.
        AddState(statePlayAnimation)
            .SetTransition(ActorTransitions.STOP, stateIdle);

        // StateMachine.InitStates runs after every state has been added.
        return base.InitStates();
    }

    public override void Update(int elapsedMilliseconds)
    {
        base.Update(elapsedMilliseconds);
        // The enabled flag is checked after base.Update, so state updates are skipped while the
        // machine is disabled.
        if (_enabled)
        {
            CurrentState.OnUpdate(elapsedMilliseconds);
        }
    }

    public Actor Parent => parent;

    private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorStateMachine));
}
