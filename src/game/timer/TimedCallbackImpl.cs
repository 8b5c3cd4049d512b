/*
 * Timed callback that runs a settable action on each firing; by default it is local and has no
 * action, so firing does nothing.
 */
using System;

namespace game.timer
{
	public class TimedCallbackImpl : TimedCallback
	{
		private Action _action;

		public TimedCallbackImpl(int timer, int loopCount, bool local = true, Action action = null) : base(timer, loopCount, local)
		{
			_action = action;
		}

		public override void Execute()
		{
			if (_action != null) {
				_action.Invoke();
			}
		}

		public Action Action { get => _action;
            set => _action = value; }
    }
}
