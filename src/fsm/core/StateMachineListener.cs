/*
 * Base class for observers of a StateMachine. Every hook is empty, so subclasses override only the
 * ones they need.
 */
namespace game.fsm.core
{
    /// <summary>
    /// Listener to change state and register callbacks
    /// </summary>
    public abstract class StateMachineListener<T> where T : StateMachine
    {
        protected T StateMachine;
        /// <summary>
        /// Starts as false, and StateMachine calls hooks only on active listeners. A listener must
        /// be switched on before it receives anything.
        /// </summary>
        private bool _active;

        public StateMachineListener(T parentMachine)
        {
            StateMachine = parentMachine;
        }

        /// <summary>
        /// During a transition, StateMachine calls OnBeforeStateEnter and then OnBeforeStateExit
        /// before the states switch, and the matching After pair afterwards.
        /// </summary>
        public virtual void OnBeforeStateEnter(IState enteringState, IState previousState)
        {

        }

        public virtual void OnAfterStateEnter(IState enteringState, IState previousState)
        {

        }

        public virtual void OnBeforeStateUpdate(IState currentState)
        {

        }

        public virtual void OnAfterStateUpdate(IState currentState)
        {

        }

        public virtual void OnBeforeStateExit(IState exitingState, IState nextState)
        {

        }

        public virtual void OnAfterStateExit(IState exitingState, IState nextState)
        {

        }

        public virtual bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                _active = value;
            }
        }

    }
}
