/*
 * Movement machine for beings. It swaps in being-specific idle and moving states and adds using,
 * attacking, hit and dead states on top of the actor wiring. HIT and DIE are wired from every
 * state except dead, and hit itself has no HIT. USE and ATTACK lead only from idle and moving. It
 * also owns a per-being channel for the walking sound, which the moving state starts on entry and
 * stops on exit.
 */
using game.action;
using game.actor;
using game.logger;
using game.fsm.move.actor;
using game.sound;

namespace game.fsm.move.being;

public class BeingStateMachine : ActorStateMachine
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(BeingStateMachine));

    protected readonly string walkingSoundChannel;

    protected ActorState stateUsing;
    protected ActorState stateAttacking;
    protected ActorState stateHit;
    protected ActorState stateDead;

    public BeingStateMachine(Being parent) : this(parent, Logger)
    {
    }

    public BeingStateMachine(Being parent, Logger logger) : base(parent, logger)
    {
        // Example: Id orc1 gives channel orc1_walk, so one being's walk sound stops without
        // touching others. This is set after the base constructor has already run CreateStates and
        // InitStates.
        walkingSoundChannel = Parent.Id + "_walk";
    }

    public override bool CreateStates()
    {
        // The base creates all actor states first, then idle and moving are replaced; blocked,
        // frozen and play-animation stay as actor states.
        base.CreateStates();

        stateIdle = new BeingStateIdle(this);
        stateMoving = new BeingStateMoving(this);
        stateUsing = new BeingStateUsing(this);
        stateAttacking = new BeingStateAttacking(this);
        stateHit = new BeingStateHit(this);
        stateDead = new BeingStateDead(this);

        return true;
    }

    public override bool InitStates()
    {
        // The fields were swapped before this call, so the base wiring registers the being idle
        // and moving objects.
        base.InitStates();

        AddState(stateHit)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.STOP, stateIdle)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        stateMoving.SetTransition(BeingTransitions.HIT, stateHit);
        stateIdle.SetTransition(BeingTransitions.HIT, stateHit);
        stateBlocked.SetTransition(BeingTransitions.HIT, stateHit);
        stateFrozen.SetTransition(BeingTransitions.HIT, stateHit);
        stateUsing.SetTransition(BeingTransitions.HIT, stateHit);
        stateAttacking.SetTransition(BeingTransitions.HIT, stateHit);
        statePlayAnimation.SetTransition(BeingTransitions.HIT, stateHit);

        // Dead is added with no outgoing transitions, so nothing in this wiring leads out of it.
        AddState(stateDead);
        stateHit.SetTransition(BeingTransitions.DIE, stateDead);
        stateMoving.SetTransition(BeingTransitions.DIE, stateDead);
        stateIdle.SetTransition(BeingTransitions.DIE, stateDead);
        stateBlocked.SetTransition(BeingTransitions.DIE, stateDead);
        stateFrozen.SetTransition(BeingTransitions.DIE, stateDead);
        stateUsing.SetTransition(BeingTransitions.DIE, stateDead);
        stateAttacking.SetTransition(BeingTransitions.DIE, stateDead);
        statePlayAnimation.SetTransition(BeingTransitions.DIE, stateDead);

        // Using and attacking have no MOVE, so walking resumes only after STOP returns to idle.
        AddState(stateUsing)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.STOP, stateIdle)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        stateMoving.SetTransition(BeingTransitions.USE, stateUsing);
        stateIdle.SetTransition(BeingTransitions.USE, stateUsing);

        AddState(stateAttacking)
            .SetTransition(ActorTransitions.BLOCK, stateBlocked)
            .SetTransition(ActorTransitions.FREEZE, stateFrozen)
            .SetTransition(ActorTransitions.STOP, stateIdle)
            .SetTransition(ActorTransitions.PLAY_ANIMATION, statePlayAnimation);

        stateMoving.SetTransition(BeingTransitions.ATTACK, stateAttacking);
        stateIdle.SetTransition(BeingTransitions.ATTACK, stateAttacking);

        return base.InitStates();
    }

    public virtual void PlayWalkingSound()
    {
        // Both play and stop do nothing when the being has no walking sound.
        if (((Being)Parent).WalkingSound != null)
        {
            Logger.Debug("Play walking sound for {0}", Parent);
            SoundMusicComponent.Instance.Play(((Being)Parent).WalkingSound, Parent, walkingSoundChannel, -1, null);
        }
    }

    public virtual void StopWalkingSound()
    {
        if (((Being)Parent).WalkingSound != null)
        {
            Logger.Debug("Stop walking sound for {0}", Parent);
            SoundMusicComponent.Instance.StopSound(walkingSoundChannel);
        }
    }

    public virtual void ChangeWalkingSound()
    {
        Logger.Debug("Changing walking sound for actor {0} ", Parent);
        StopWalkingSound();
        // Because && binds tighter than ||, each action is checked for both null and DummyAction
        // before either side can restart the sound.
        if (Parent.CurrentWalkAction != null && Parent.CurrentWalkAction != GameAction.DummyAction ||
            Parent.NextWalkAction != null && Parent.NextWalkAction != GameAction.DummyAction)
        {
            PlayWalkingSound();
        }
    }
}
