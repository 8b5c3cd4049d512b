/*
 * Lasting callback whose Execute runs a supplied action; a null action makes each run do nothing.
 */
using System;

namespace game.timer
{
    public class LastingCallbackImpl : LastingCallback
    {
        private readonly Action _action;

        public LastingCallbackImpl(int timer, bool local, Action action) : base(timer, local)
        {
            _action = action;
        }

        public override void Execute()
        {
            if (_action != null)
            {
                _action.Invoke();
            }
        }
    }
}
