namespace game.fsm.core
{
    public interface IStateListener
    {
        IState State { get; }

        void OnStateInit();

        bool OnStateEntry(IState previousState);

        bool OnStateUpdate(int elapsedMilliseconds);

        bool OnStateExit(IState nextState);
    }
}
