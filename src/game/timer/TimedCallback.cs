/*
 * Base for a callback that fires Execute each time its period elapses: loopCount n above zero
 * fires n times, 0 fires once, and a negative count repeats forever. Time left over carries into
 * the next period.
 */
namespace game.timer
{
    public abstract class TimedCallback : UpdatableCallback
    {
		private readonly int _timer;
        private int _remainingTime;
		private int _loopCount;
		private long _elapsedTime;

        public TimedCallback(int timer, int loopCount, bool local) : base(local)
        {
            _timer = timer;
			_loopCount = loopCount;
            _remainingTime = timer;
        }

        public override void Update(int elapsedMilliseconds)
        {
            _elapsedTime += elapsedMilliseconds;
            _remainingTime -= elapsedMilliseconds;
			// One long update can fire several times: with period 10 and no loop limit, an update
			// of 35 fires three times and leaves 5 ms.
			while (!Done && _remainingTime <= 0) {
				Execute();
				if (_loopCount != 0) {
					_remainingTime += _timer;
					if (_loopCount > 0) {
						_loopCount--;
					}
				}
				if (_loopCount == 0) {
					Done = true;
					return;
				}
			}
		}

        public long ElapsedTime { get => _elapsedTime; }

        public int Timer { get => _timer; }

        public int RemainingTime { get => _remainingTime; }

        public int LoopCount { get => _loopCount; }
    }
}
