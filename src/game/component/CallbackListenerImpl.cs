using System;

namespace game.component
{
    /// <summary>
    /// A callback listener running the actions it is given; the pause, resume and cancel actions are kept for the callers that hand them
    /// </summary>
    public class CallbackListenerImpl : ICallbackListener
    {
        private Action _onStart;
        private Action _onChange;
        private Action _onPause;
        private Action _onResume;
        private Action _onFinish;
        private Action _onCancel;

        public CallbackListenerImpl(Action onStart = null, Action onChange = null, Action onPause = null, Action onResume = null, Action onFinish = null, Action onCancel = null)
        {
            Set(onStart, onChange, onPause, onResume, onFinish, onCancel);
        }

        public void Set(Action onStart = null, Action onChange = null, Action onPause = null, Action onResume = null, Action onFinish = null, Action onCancel = null)
        {
            _onStart = onStart;
            _onChange = onChange;
            _onPause = onPause;
            _onResume = onResume;
            _onFinish = onFinish;
            _onCancel = onCancel;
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
