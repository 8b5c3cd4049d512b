/*
 * Holds the timing, direction, loop-counting and callback state shared by looping actor effects.
 * Its Update removes the effect from the actor once the loop count is reached and RemoveOnLoopEnd
 * is set. It also fires the start callback once, on the first update that finds the effect on.
 */
using System;
using game.actor;
using game.logger;
using Logger = game.logger.Logger;

namespace game.fx;

public abstract class LoopActorFx : ActorFx
{
    protected float speed;
    protected bool smooth;
    protected bool backAndForth;
    /// <summary>
    /// Number of passes before the effect stops; -1 means unlimited.
    /// </summary>
    protected int loop;
    /// <summary>
    /// False heads toward the second endpoint, and true heads back toward the first.
    /// </summary>
    protected bool direction;

    protected long timeBetweenFrame;
    protected long elapsedTime;
    protected int loopCount;
    protected bool targetReached;

    protected bool removeOnLoopEnd;
    protected bool firstRun;
    
    protected Action onLoopStartCallback;
    protected Action onLoopCallback;
    protected Action onLoopEndCallback;

    protected LoopActorFx(ActorFxType actorFxType, Actor actor) : base(actorFxType, actor)
    {
    }

    public override void Update(int elapsedMilliseconds)
    {
        // The -1 check keeps unlimited effects from ever being removed.
        if (loop != -1 && loopCount == loop && removeOnLoopEnd)
        {
            Actor.Fxs.Remove(this);
        }

        if (On && !firstRun)
        {
            firstRun = true;
            onLoopStartCallback?.Invoke();
        }
    }

    #region Properties

    public bool RemoveOnLoopEnd
    {
        get => removeOnLoopEnd;
        set => removeOnLoopEnd = value;
    }
    
    public Action OnLoopStartCallback
    {
        get => onLoopStartCallback;
        set => onLoopStartCallback = value;
    }

    public Action OnLoopCallback
    {
        get => onLoopCallback;
        set => onLoopCallback = value;
    }

    public Action OnLoopEndCallback
    {
        get => onLoopEndCallback;
        set => onLoopEndCallback = value;
    }

    public float Speed
    {
        get => speed;
        set => speed = value;
    }

    public bool Smooth
    {
        get => smooth;
        set => smooth = value;
    }

    public int Loop
    {
        get => loop;
        set => loop = value;
    }

    #endregion
}
