/*
 * Base for a two-phase change driven by a state machine: an initial transition with its callback,
 * then an end transition with its callback. State moves from INIT to RUNNING and then to DONE,
 * INTERRUPTED or ERROR through OnStart, OnEnd, OnInterrupt and OnError. Only OnInterrupt checks
 * its own precondition; the others set the state unconditionally, so callers consult CanBeStarted
 * and CanBeEnded first. TriggerEndTransition hands control back to the parent machine to finish
 * the change.
 */
using System;
using game.logger;
using game.util;

namespace game.fsm.core;

public abstract class Change
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Change));

    public int TESTID;

    protected readonly StateMachine parentStateMachine;
    protected readonly ITransition initialTransition;
    protected readonly ITransition endTransition;

    protected ChangeCallback initialTransitionCallback;
    protected ChangeCallback endTransitionCallback;
    
    protected ChangeState state;

    public Change(StateMachine parentStateMachine, ITransition initialTransition,
        ChangeCallback initialTransitionCallback,
        ITransition endTransition, ChangeCallback endTransitionCallback)
    {
        TESTID = RandomUtil.Random(1000);
        state = ChangeState.INIT;
        this.parentStateMachine = parentStateMachine;
        this.initialTransition = initialTransition;
        this.initialTransitionCallback = initialTransitionCallback;
        // Callbacks are optional; when present they are linked back so their log lines name this
        // change.
        if (this.initialTransitionCallback != null)
        {
            this.initialTransitionCallback.ParentChange = this;
        }

        this.endTransition = endTransition;
        this.endTransitionCallback = endTransitionCallback;
        if (this.endTransitionCallback != null)
        {
            this.endTransitionCallback.ParentChange = this;
        }
    }

    public virtual void Update(int elapsedMilliseconds)
    {
    }

    public virtual bool IsAllowed()
    {
        return true;
    }

    /// <summary>
    /// Moves to RUNNING whatever the current state and always reports true.
    /// </summary>
    public bool OnStart()
    {
        Logger.Debug("Start on Change {0}", this);
        SetState(ChangeState.RUNNING);
        return true;
    }

    public bool OnEnd()
    {
        Logger.Debug("End on Change {0}", this);
        SetState(ChangeState.DONE);
        return true;
    }

    /// <summary>
    /// Only a RUNNING change passes the default check, and subclasses can refuse outright
    /// (PlayTextureChange does). The end callback's OnInterrupt runs before the state becomes
    /// INTERRUPTED, so it still sees IsRunning true.
    /// </summary>
    public bool OnInterrupt()
    {
        if (CanBeInterrupted())
        {
            Logger.Debug("Interrupting Change {0}", this);
            if (endTransitionCallback != null)
            {
                endTransitionCallback.OnInterrupt();
            }

            SetState(ChangeState.INTERRUPTED);
            return true;
        }
        else
        {
            Logger.Debug("Interrupting Change {0} won't be done, not valid", this);
            return false;
        }
    }

    public ITransition InitialTransition
    {
        get { return initialTransition; }
    }

    public ChangeCallback InitialTransitionCallback
    {
        get { return initialTransitionCallback; }
    }

    public ITransition EndTransition
    {
        get { return endTransition; }
    }

    public ChangeCallback EndTransitionCallback
    {
        get { return endTransitionCallback; }
    }

    public bool OnError()
    {
        Logger.Debug("Error on Change {0}", this);
        SetState(ChangeState.ERROR);
        return true;
    }

    /// <summary>
    /// The parent machine decides whether the end is accepted; its answer is returned unchanged.
    /// </summary>
    public bool TriggerEndTransition()
    {
        Logger.Debug("Triggering end transition for Change {0}", this);
        return parentStateMachine.TriggerChangeEnd(this);
    }

    /// <summary>
    /// Requiring INIT means a change can start only once; subclasses add conditions through
    /// IsAllowed.
    /// </summary>
    public bool CanBeStarted()
    {
        return IsAllowed() && state == ChangeState.INIT;
    }

    public bool IsError()
    {
        return state == ChangeState.ERROR;
    }

    public bool IsRunning()
    {
        return state == ChangeState.RUNNING;
    }

    public bool IsDone()
    {
        return state == ChangeState.DONE;
    }

    public bool IsInterrupted()
    {
        return state == ChangeState.INTERRUPTED;
    }

    /// <summary>
    /// Virtual so subclasses can forbid interruption entirely.
    /// </summary>
    public virtual bool CanBeInterrupted()
    {
        return state == ChangeState.RUNNING;
    }

    public bool CanBeEnded()
    {
        return state == ChangeState.RUNNING;
    }

    /// <summary>
    /// Logs before assigning so the message shows both the new and the old state.
    /// </summary>
    private void SetState(ChangeState state)
    {
        Logger.Debug("Changing state to {0} from {1} for {2}", state, this.state, this);
        this.state = state;
    }

    public override string ToString()
    {
        return String.Format("{0} with state {1} - {2}", GetType().Name, state.ToString(), base.ToString());
    }
}
