/*
 * Base for a callback that calls Execute on every update until its time budget runs out, tracking
 * elapsed and remaining milliseconds from the values passed to Update.
 */
using game.logger;

namespace game.timer
{
    public abstract class LastingCallback : UpdatableCallback {
        private int _remainingTime;
        private long _elapsedTime;

        public LastingCallback(int timer, bool local) : base(local)
        {
            _remainingTime = timer;
        }

        public override void Update(int elapsedMilliseconds) {
            _elapsedTime += elapsedMilliseconds;
            _remainingTime -= elapsedMilliseconds;
            // Execute also runs on the update that uses up the budget, so 100 ms with 16 ms
            // updates runs seven times.
            if (!Done) {
                Execute();
            }
            if (_remainingTime <= 0) {
                Done = true;
            }
        }

        public long GetElapsedTime() {
            return _elapsedTime;
        }

        public int GetRemainingTime() {
            return _remainingTime;
        }
    }
}
