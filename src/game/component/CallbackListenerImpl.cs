using System;

namespace game.component
{
    /// <summary>
    /// A callback listener running the start, change and finish actions it is given (ICallbackListener has no pause, resume or cancel)
    /// </summary>
    public class CallbackListenerImpl : ICallbackListener
    {
        private Action _onStart;
        private Action _onChange;
        private Action _onFinish;

        public CallbackListenerImpl(Action onStart = null, Action onChange = null, Action onPause = null, Action onResume = null, Action onFinish = null, Action onCancel = null)
        {
            Set(onStart, onChange, onPause, onResume, onFinish, onCancel);
        }

        public void Set(Action onStart = null, Action onChange = null, Action onPause = null, Action onResume = null, Action onFinish = null, Action onCancel = null)
        {
            _onStart = onStart;
            _onChange = onChange;
            _onFinish = onFinish;
        }

        public virtual void OnStart()
        {
            _onStart?.Invoke();
        }

        public virtual void OnChange()
        {
            _onChange?.Invoke();
        }

        public virtual void OnFinish()
        {
            _onFinish?.Invoke();
        }
    }
}
