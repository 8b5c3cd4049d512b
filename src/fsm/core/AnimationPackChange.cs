/*
 * Runs a state-machine change that plays an animation texture pack on a sprite once the initial
 * transition succeeds. The sprite is handed a callback that ends this change through the state
 * machine. The constructor gives the base null callbacks and then installs two wrapper callbacks.
 * Those wrappers read the protected-internal delegates on this object only when they fire, so
 * subclasses can assign the delegates after base construction and still have them run. Each
 * wrapper calls the user hook first and then does the change's own work.
 */
using System;
using game.logger;
using game.sprite;
using game.texture;

namespace game.fsm.core;

public class AnimationPackChange : Change
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(AnimationPackChange));

    internal readonly AnimatedOrientedSprite _targetSprite;
    internal readonly bool _restoreTextureAfterwards;

    /// <summary>
    /// These hooks are optional and are skipped when null, except getAnimationTexturesCallback,
    /// which must be set before the initial transition succeeds because it is invoked without a
    /// check.
    /// </summary>
    protected internal Action innerInitialTransitionCallback;
    protected internal Func<TexturePack> getAnimationTexturesCallback;
    protected internal Action innerBreakTransitionCallback;
    protected internal Action innerEndTransitionCallback;

    public AnimationPackChange(StateMachine parentStateMachine, AnimatedOrientedSprite targetSprite,
        Func<TexturePack> getAnimationTexturesCallback, bool restoreTextureAfterwards,
        ITransition initialTransition, Action initialTransitionCallback,
        ITransition endTransition, Action endTransitionCallback, Action breakTransitionCallback = null) :
        base(parentStateMachine, initialTransition, null, endTransition, null)
    {
        _targetSprite = targetSprite;
        this.getAnimationTexturesCallback = getAnimationTexturesCallback;
        _restoreTextureAfterwards = restoreTextureAfterwards;

        innerInitialTransitionCallback = initialTransitionCallback;
        innerEndTransitionCallback = endTransitionCallback;
        innerBreakTransitionCallback = breakTransitionCallback;
        // These wrappers replace the null callbacks given to the base, so they are what the state
        // machine gets from InitialTransitionCallback and EndTransitionCallback.
        this.initialTransitionCallback = new InnerInitialTransitionCallback(this);
        this.endTransitionCallback = new InnerEndTransitionCallback(this);
    }

    public void Update(int elapsedMilliseconds)
    {
    }
}

/// <summary>
/// Handles success of the initial transition: it runs the user hook, then starts the animation.
/// </summary>
internal class InnerInitialTransitionCallback : ChangeCallback
{
    private AnimationPackChange _change;

    public InnerInitialTransitionCallback(AnimationPackChange change)
    {
        _change = change;
    }

    public override void OnSuccess()
    {
        base.OnSuccess();
        if (_change.innerInitialTransitionCallback != null)
        {
            _change.innerInitialTransitionCallback();
        }

        // The pack provider is asked at this moment rather than at construction, so it can reflect
        // current state. The lambda passed last routes back through TriggerEndTransition, letting
        // the parent machine end this change.
        _change._targetSprite.PlayAnimation(_change.getAnimationTexturesCallback(), _change._restoreTextureAfterwards,
            () => { _change.TriggerEndTransition(); });
    }
}

internal class InnerEndTransitionCallback : ChangeCallback
{
    private AnimationPackChange _change;

    public InnerEndTransitionCallback(AnimationPackChange change)
    {
        _change = change;
    }

    public override void OnSuccess()
    {
        base.OnSuccess();
        if (_change.innerEndTransitionCallback != null)
        {
            _change.innerEndTransitionCallback();
        }
    }

    /// <summary>
    /// This is reached from Change.OnInterrupt, which calls it only when CanBeInterrupted allows.
    /// It runs the break hook rather than the end hook.
    /// </summary>
    public override void OnInterrupt()
    {
        base.OnInterrupt();
        if (_change.innerBreakTransitionCallback != null)
        {
            _change.innerBreakTransitionCallback();
        }
    }
}
