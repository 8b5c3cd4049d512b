using System.Collections.Generic;

namespace game.fsm.core
{
    public interface IState
    {
        void InitState();

        bool OnEntry(IState previousState);

        bool OnUpdate(int elapsedMilliseconds);

        bool OnExit(IState nextState);

        /// <summary>
        /// Tells whether this state holds a transition for the given trigger
        /// </summary>
        bool CanTriggerTransition(ITransition transition);

        IState SetTransition(ITransition transition, IState state);

        Dictionary<ITransition, IState> Transitions { get; }

        bool SetActive(bool active, IState previousOrNextState);
    }
}
