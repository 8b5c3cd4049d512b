/*
 * Abstract pair of success and failure hooks for subclasses.
 */
namespace game.callback
{
    public abstract class SimpleSuccessCallback
    {
        public abstract void OnSuccess();
        public abstract void OnFailure();
    }
}
