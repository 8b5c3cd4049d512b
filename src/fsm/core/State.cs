/*
 * Base implementation for the states of a StateMachine. Each state keeps its own map from
 * transition to target state, a list of listeners told of init, entry, update and exit, and an
 * active flag. SetActive is the switch point: it calls OnEntry or OnExit only when the flag
 * actually changes. Subclasses that override those hooks must call the base version for listeners
 * to be notified.
 */
using game.logger;
using System;
using System.Collections.Generic;

namespace game.fsm.core
{
    public abstract class State : IState
    {
        private Logger _logger;
        private readonly string _name;
        private readonly StateMachine _stateMachine;
        /// <summary>
        /// Outgoing transitions of this state. A transition maps to at most one target, and a later
        /// SetTransition with the same key overwrites it.
        /// </summary>
        private readonly Dictionary<ITransition, IState> _transitions = new Dictionary<ITransition, IState>();
        private readonly List<IStateListener> _stateListeners = new List<IStateListener>();
        private bool _active;

        public State(StateMachine stateMachine, Logger logger)
        {
            _stateMachine = stateMachine;
            // Without an explicit name the runtime type name is used, so each subclass gets its
            // own name.
            _name = GetType().Name;
            _logger = logger;
        }

        public State(StateMachine stateMachine, String name, Logger logger)
        {
            _stateMachine = stateMachine;
            _name = name;
            _logger = logger;
        }

        public virtual void InitState()
        {
            foreach (IStateListener stateListener in _stateListeners)
            {
                stateListener.OnStateInit();
            }
        }

        /// <summary>
        /// Here is entering this state
        /// </summary>
        /// <returns>true</returns>
        public virtual bool OnEntry(IState previousState)
        {
            // Listener return values are ignored here and in the other hooks.
            foreach (IStateListener stateListener in _stateListeners)
            {
                stateListener.OnStateEntry(previousState);
            }
            return true;
        }

        /// <summary>
        /// Here is where the state was running
        /// </summary>
        /// <returns>true</returns>
        public virtual bool OnUpdate(int elapsedMilliseconds)
        {
            // Uses an indexed loop rather than foreach. A listener added to the list during a
            // callback does not throw and is reached in the same pass, because Count is re-read on
            // each iteration.
            for (int i = 0; i < _stateListeners.Count; i++)
            {
                _stateListeners[i].OnStateUpdate(elapsedMilliseconds);
            }
            return true;
        }

        /// <summary>
        /// Here is exiting this state
        /// </summary>
        /// <returns>true</returns>
        public virtual bool OnExit(IState nextState)
        {
            foreach (IStateListener stateListener in _stateListeners)
            {
                stateListener.OnStateExit(nextState);
            }
            return true;
        }

        /// <inheritdoc cref="IState.CanTriggerTransition(ITransition)"/>
        public bool CanTriggerTransition(ITransition transition)
        {
            // A missing key and a key mapped to null both report false, so a transition set to
            // null acts as disabled.
            Transitions.TryGetValue(transition, out IState state);
            if (state != null)
            {
                return true;
            }
            return false;
        }

        public IState SetTransition(ITransition transition, IState state)
        {
            // Returns this so calls can be chained while building the transition graph.
            Transitions[transition] = state;
            return this;
        }

        public Dictionary<ITransition, IState> Transitions => _transitions;

        public bool IsActive => _active;

        public bool SetActive(bool active, IState previousOrNextState)
        {
            // Setting the same value again only logs and does not re-run OnEntry or OnExit. The
            // flag changes before the hook runs, so IsActive already reports the new value inside
            // OnEntry and OnExit.
            if (_active != active)
            {
                _logger.Trace("Setting state [{0}] - {1}ACTIVE", ToString(), active ? "" : "IN");
                _active = active;
                if (active)
                {
                    OnEntry(previousOrNextState);
                }
                else
                {
                    OnExit(previousOrNextState);
                }
            }
            else
            {
                _logger.Trace("Setting state [{0}] - was already {1}ACTIVE", ToString(), active ? "" : "IN");
            }
            return _active;
        }

        public string Name => _name;

        public Logger Logger => _logger;

        public virtual StateMachine StateMachine => _stateMachine;

        public List<IStateListener> StateListeners => _stateListeners;

        public override string ToString()
        {
            return _name;
        }
    }
}
