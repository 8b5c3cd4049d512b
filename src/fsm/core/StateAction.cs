using System;
using game.callback;
using game.logger;

namespace game.fsm.core
{
    /// <summary>
    /// Action to transition immediately in a state, the action declares a transition on which the state machine will trigger a transition.
    /// If the transition is handled by the current state, the callback success method is called, failure otherwise.
    /// </summary> 
    public class StateAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StateAction));

        protected StateMachine parentStateMachine;
        protected ITransition transition;
        protected SimpleSuccessCallback callback;

        /// <summary>
        /// Create a new action.
        /// </summary>
        /// <param name="parentStateMachine">the state machine on which to process the action</param>
        /// <param name="transition"></param>
        /// <param name="callback"></param>
        public StateAction(StateMachine parentStateMachine, ITransition transition, SimpleSuccessCallback callback)
        {
            // An action never changes state by itself. TriggerAction only checks whether the
            // current state handles the transition and then reports through the callback.
            this.parentStateMachine = parentStateMachine;
            this.transition = transition;
            this.callback = callback;
        }

        /// <returns>the name of the action and transition and the string of the super class</returns>
        public override string ToString()
        {
            // The base part is object's default text, the full type name.
            return string.Format("{0} with transition [{1}] - {2}", GetType().Name, transition, base.ToString());
        }

        public ITransition Transition
        {
            get
            {
                return transition;
            }
            set
            {
                transition = value;
            }
        }

        /// <summary>
        /// Must be non-null before the action is passed to TriggerAction, which calls it without a
        /// null check.
        /// </summary>
        public SimpleSuccessCallback Callback
        {
            get
            {
                return callback;
            }
            set
            {
                callback = value;
            }
        }
    }
}
