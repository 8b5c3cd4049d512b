using game.callback;
using game.logger;
using System;
using System.Collections.Generic;

namespace game.fsm.core
{
    /// <summary>
    /// Abstract class on which new state machines must extend.
    /// Key methods are :
    /// - TriggerTransition
    /// - TriggerChange
    /// - TriggerChangeEnd
    /// - TriggerAction
    /// - Enabled
    /// </summary>
    public abstract class StateMachine
    {
        /// <summary>
        /// This field is static, so every construction overwrites it and all machines log through
        /// the last logger passed in.
        /// </summary>
        private static Logger _logger;
        protected readonly List<IState> States;
        protected IState defaultState;
        protected IState currentState;
        protected readonly List<StateMachineListener<StateMachine>> Listeners;
        protected Change CurrentChange;

        public StateMachine(Logger logger)
        {
            _logger = logger;
            States = new List<IState>();
            Listeners = new List<StateMachineListener<StateMachine>>();
        }

        /// <summary>
        /// Create the states to initialize this state machine.
        /// </summary>
        /// <returns>true</returns>
        public abstract bool CreateStates();

        /// <summary>
        /// Trigger a transition that was set prior to entering the next state.
        /// This method looks up on the current state for a transition, if any, triggers it, then triggers <code>OnExit(nextState)</code> for the current state and <code>OnEntry(previousState)</code> for the next state.
        /// Return false otherwise.
        /// </summary>
        /// <param name="transition">the transition</param>
        /// <returns>true if the transition could be triggered, false otherwise</returns>
        public bool TriggerTransition(ITransition transition)
        {
            return TriggerTransition(transition, null, true);
        }

        /// <summary>
        /// Trigger a transition that was set prior to entering the next state.
        /// This method looks up on the current state for a transition, if any, triggers it, then triggers <code>OnExit(nextState)</code> for the current state and <code>OnEntry(previousState)</code> for the next state.
        /// Return false otherwise.
        /// </summary>
        /// <param name="transition">the transition</param>
        /// <param name="callback">the callback, may be null</param>
        /// <returns>true if the transition could be triggered, false otherwise</returns>
        public bool TriggerTransition(ITransition transition, SimpleSuccessCallback callback)
        {
            return TriggerTransition(transition, callback, true);
        }

        /// <summary>
        /// Trigger a transition that was set prior to entering the next state.
        /// This method looks up on the current state for a transition, if any, triggers it, then triggers <code>OnExit(nextState)</code> for the current state and <code>OnEntry(previousState)</code> for the next state.
        /// Return false otherwise.
        /// </summary>
        /// <param name="transition">the transition</param>
        /// <returns>true if the transition could be triggered, false otherwise</returns>
        private bool TriggerTransition(ITransition transition, SimpleSuccessCallback callback, bool allowInterrupt)
        {
            // While disabled, nothing happens and neither callback is called; the result is simply
            // false.
            if (_enabled)
            {
                _logger.Debug("Triggering transition [{0}] for state machine [{1}]", transition, this);
                // A null transition counts as success without moving. A running change is still
                // interrupted and OnSuccess still runs. TriggerChange and TriggerChangeEnd rely on
                // this when a change declares no transition.
                if (transition == null || CurrentState.CanTriggerTransition(transition))
                {
                    if (transition != null)
                    {
                        IState previousState = CurrentState;
                        // Indexing is safe here because CanTriggerTransition has just confirmed a
                        // non-null mapping.
                        IState nextState = previousState.Transitions[transition];
                        // The current state is switched before any hook runs, so inside the
                        // listeners and the old state's OnExit, CurrentState already returns the
                        // next state.
                        currentState = nextState;
                        foreach (StateMachineListener<StateMachine> stateMachineListener in Listeners)
                        {
                            if (stateMachineListener.Active)
                            {
                                // For each listener, before-enter is called ahead of before-exit,
                                // although the exit itself happens first.
                                stateMachineListener.OnBeforeStateEnter(nextState, previousState);
                                stateMachineListener.OnBeforeStateExit(previousState, nextState);
                            }
                        }
                        // The old state is exited before the new one is entered. Each hook
                        // receives the other state as its neighbour.
                        previousState.SetActive(false, nextState);
                        nextState.SetActive(true, previousState);
                        foreach (StateMachineListener<StateMachine> stateMachineListener in Listeners)
                        {
                            if (stateMachineListener.Active)
                            {
                                stateMachineListener.OnAfterStateEnter(nextState, previousState);
                                stateMachineListener.OnAfterStateExit(previousState, nextState);
                            }
                        }
                    }
                    // A successful transition ends any running change with OnInterrupt.
                    // TriggerChangeEnd passes false, because it has already cleared the change it
                    // is ending.
                    if (CurrentChange != null & allowInterrupt)
                    {
                        CurrentChange.OnInterrupt();
                        CurrentChange = null;
                    }
                    if (callback != null)
                    {
                        callback.OnSuccess();
                    }
                    return true;
                }
                else
                {
                    // Failure is reported only when the machine is enabled and the current state
                    // does not handle the transition.
                    if (callback != null)
                    {
                        callback.OnFailure();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Trigger a state change on this state machine
        /// </summary>
        /// <param name="stateChange">the state change to trigger</param>
        /// <returns>true if the state change could be triggered, false otherwise</returns>
        public bool TriggerChange(Change stateChange)
        {
            if (_enabled)
            {
                _logger.Debug("Triggering change state [{0}] for state machine [{1}]", stateChange, this);
                // When the change refuses to start, false is returned without calling OnError or
                // any callback.
                if (stateChange.CanBeStarted())
                {
                    if (TriggerTransition(stateChange.InitialTransition, stateChange.InitialTransitionCallback))
                    {
                        // Set only after the initial transition, so the interrupt in
                        // TriggerTransition hits the previous change and not this one.
                        CurrentChange = stateChange;
                        stateChange.OnStart();
                        return true;
                    }
                    else
                    {
                        stateChange.OnError();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Trigger the end of a state change on this state machine
        /// </summary>
        /// <param name="stateChange">the state change to trigger</param>
        /// <returns>true if the state change end could be triggered, false otherwise</returns>
        public bool TriggerChangeEnd(Change stateChange)
        {
            // Unlike the other entry points, this does not check Enabled.
            _logger.Debug("Triggering change state end [{0}] for state machine [{1}]", stateChange, this);
            // A change that is no longer current is interrupted and false is returned. When
            // CanBeEnded is false, the change simply stays current.
            if (CurrentChange == stateChange)
            {
                if (CurrentChange.CanBeEnded())
                {
                    if (stateChange.EndTransition == null || CurrentState.CanTriggerTransition(stateChange.EndTransition))
                    {
                        // Cleared before the end transition so that transition cannot call
                        // OnInterrupt on the change being ended.
                        CurrentChange = null;
                        stateChange.OnEnd();
                        // The result is ignored; true is returned even if the end transition was
                        // not taken.
                        TriggerTransition(stateChange.EndTransition, stateChange.EndTransitionCallback, false);
                        return true;
                    }
                    else
                    {
                        // When the current state cannot take the end transition, the change is
                        // dropped and reported as an error.
                        CurrentChange = null;
                        stateChange.OnError();
                    }
                }
            }
            else
            {
                _logger.Debug("> State change end [{0}] for state machine [{1}] is deprecated", stateChange, this);
                stateChange.OnInterrupt();
            }

            return false;
        }

        /// <summary>
        /// Trigger an action.
        /// If the transition, declared inside the action, is handled by the current state, the callback success method is called, failure otherwise.
        /// </summary>
        /// <param name="action">the action</param>
        /// <returns>true if the action could be processed, false otherwise</returns>
        public bool TriggerAction(StateAction action)
        {
            if (_enabled)
            {
                _logger.Debug("Triggering action [{0}] for state machine [{1}]", action, this);
                // Only checks the transition; the machine stays in its current state whatever the
                // outcome.
                if (CurrentState.CanTriggerTransition(action.Transition))
                {
                    _logger.Debug(" - action [{0}] for state machine [{1}] can be triggered", action, this);
                    action.Callback.OnSuccess();
                    return true;
                }
                else
                {
                    _logger.Debug(" - action [{0}] for state machine [{1}] cannot be triggered", action, this);
                    action.Callback.OnFailure();
                }
            }
            return false;
        }

        /// <inheritdoc cref="AddState(IState,bool)"/>
        public virtual IState AddState(IState state)
        {
            return AddState(state, false);
        }

        /// <summary>
        /// Add a state to this state machine.
        /// </summary>
        /// <param name="state">the state to add</param>
        /// <param name="defaultState">true if the state is the default state, false otherwise</param>
        /// <returns>the added state</returns>
        public virtual IState AddState(IState state, bool defaultState)
        {
            // Duplicates are not checked. Adding a default state makes it current at once and runs
            // its OnEntry with a null previous state.
            States.Add(state);
            if (defaultState)
            {
                this.defaultState = state;
                
                currentState = this.defaultState;
                currentState.SetActive(true, null);
            }
            return state;
        }

        /// <summary>
        /// Remove a state from this state machine.
        /// </summary>
        /// <param name="state">the state to remove</param>
        public bool RemoveState(IState state)
        {
            // Transitions that point to the removed state are left alone, and so are the current
            // and default states.
            return States.Remove(state);
        }

        /// <summary>
        /// Remove all states from this state machine.
        /// </summary>
        public void RemoveAllStates()
        {
            States.Clear();
        }

        /// <summary>
        /// Replaces a state by another, also replacing the transitions.
        /// </summary>
        /// <param name="stateToReplace">The state to replace</param>
        /// <param name="stateToPut">The state replacing</param>
        /// <returns>the state replacing</returns>
        public IState ReplaceState(IState stateToReplace, IState stateToPut)
        {
            // When stateToReplace is not registered, nothing changes, but stateToPut is still
            // returned.
            bool result = RemoveState(stateToReplace);
            if (result)
            {
                // Added as non-default, so it is not activated here; activation is handled below
                // only if the old state was current.
                AddState(stateToPut);
                if (defaultState == stateToReplace)
                {
                    defaultState = stateToPut;
                }
                if (currentState == stateToReplace)
                {
                    stateToReplace.SetActive(false, null);
                    currentState = stateToPut;
                    currentState.SetActive(true, null);
                }
                // Only transitions that point to the old state are redirected. The old state's own
                // outgoing transitions are not copied to the new one.
                foreach (IState state in States)
                {
                    Dictionary<ITransition, IState> transitions = state.Transitions;
                    // The keys are copied so entries can be reassigned while looping.
                    foreach (ITransition transition in new List<ITransition>(transitions.Keys))
                    {
                        if (transitions[transition] == stateToReplace)
                        {
                            _logger.Debug("Replacing state {0} for transition {1} by state {2}", stateToReplace, transition, stateToPut);
                            transitions[transition] = stateToPut;
                        }
                    }
                }
            }
            return stateToPut;
        }

        /// <summary>
        /// Reset to initial state.
        /// </summary>
        public void ResetToDefaultState()
        {
            CurrentChange = null;
            if (currentState != null)
            {
                currentState.SetActive(false, null);
            }
            currentState = defaultState;
            currentState.SetActive(true, null);
        }

        /// <summary>
        /// Reset to initial state, use it after a map is loaded.
        /// </summary>
        public void ResetToDefaultStateAfterMapLoad()
        {
            // Unlike ResetToDefaultState, a running change is ended through OnEnd first.
            if (CurrentChange != null)
            {
                CurrentChange.OnEnd();
            }
            CurrentChange = null;
            // When no state is current, the default state is not activated either.
            if (currentState != null)
            {
                IState savedState = currentState;
                bool result = currentState.OnExit(defaultState);
                if (result)
                {
                    savedState.SetActive(false, null);
                    currentState = defaultState;
                    currentState.SetActive(true, null);
                }
                else
                {
                    savedState.SetActive(false, null);
                    currentState = defaultState;
                    currentState.SetActive(true, null);
                }
            }
        }

        public IState CurrentState => currentState;

        public IState DefaultState => defaultState;

        /// <summary>
        /// Checked by TriggerTransition, TriggerChange, TriggerAction and Update.
        /// </summary>
        protected bool _enabled = true;

        /// <summary>
        /// Change the enabled state, all state machine methods will simply return false if this is not enabled.
        /// </summary>
        /// <value>the enabled state, default is true</value>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        /// <summary>
        /// Process initialization of states.
        /// </summary>
        public virtual bool InitStates()
        {
            // Must be called explicitly; AddState does not run InitState.
            foreach (IState state in States)
            {
                state.InitState();
            }
            return true;
        }

        /// <summary>
        /// Update the current state of this state machine.
        /// </summary>
        /// <param name="elapsedMilliseconds">the elapsed milliseconds since previous update</param>
        public virtual void Update(int elapsedMilliseconds)
        {
            // This base version calls only the running change and the listeners, not the current
            // state's OnUpdate.
            if (_enabled)
            {
                StateMachineListener<StateMachine> listener;
                // The index loop reads Count on every pass, so listeners added during a callback
                // are called in the same update.
                for (int i = 0; i < Listeners.Count; i++)
                {
                    listener = Listeners[i];
                    if (listener != null && listener.Active)
                    {
                        listener.OnBeforeStateUpdate(currentState);
                    }
                }

                if (CurrentChange != null)
                {
                    CurrentChange.Update(elapsedMilliseconds);
                }

                for (int i = 0; i < Listeners.Count; i++)
                {
                    listener = Listeners[i];
                    if (listener != null && listener.Active)
                    {
                        listener.OnAfterStateUpdate(currentState);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a state machine listener to this state machine.
        /// </summary>
        /// <param name="machineListener">the listener to add</param>
        public void AddStateMachineListener(StateMachineListener<StateMachine> machineListener)
        {
            // Adding the same listener twice has no effect.
            if (!Listeners.Contains(machineListener))
            {
                Listeners.Add(machineListener);
            }
        }

        /// <summary>
        /// Remove a state machine listener to this state machine.
        /// </summary>
        /// <param name="machineListener">the listener to remove</param>
        /// <returns>true if the listener was removed</returns>
        public bool RemoveStateMachineListener(StateMachineListener<StateMachine> machineListener)
        {
            return Listeners.Remove(machineListener);
        }

        public List<StateMachineListener<StateMachine>> StateMachineListeners => Listeners;
    }
}
