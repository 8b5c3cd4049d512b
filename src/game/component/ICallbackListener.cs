namespace game.component
{
    public interface ICallbackListener
    {
        void OnStart();

        void OnChange();

        void OnFinish();
    }
}
