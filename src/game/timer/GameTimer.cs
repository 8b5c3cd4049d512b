/*
 * Turns each frame's MonoGame GameTime into whole-millisecond steps and carries the fraction
 * forward in a buffer, so rounding loses no time across frames. Update must run once per frame
 * before the public fields are read, since they hold only the last frame's values.
 */
using game.logger;
using Microsoft.Xna.Framework;

namespace game.timer
{
    public static class GameTimer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(GameTimer));

        private static double _elapsedMillisecondsBuffer;

        public static int ElapsedMilliseconds;
        public static double ElapsedMillisecondsAccurate;
        public static ulong TotalMilliseconds;
        public static double TotalMillisecondsAccurate;

        public static int Update(GameTime gameTime) {
            ElapsedMillisecondsAccurate = gameTime.ElapsedGameTime.TotalMilliseconds;
            _elapsedMillisecondsBuffer += gameTime.ElapsedGameTime.TotalMilliseconds;
            ElapsedMilliseconds = (int)_elapsedMillisecondsBuffer;
            // Only the fraction below 1 ms stays buffered: frames of 16.67 ms give 16, then 17
            // (17.34), then 17 (17.01), which adds up to 50.
            _elapsedMillisecondsBuffer -= ElapsedMilliseconds;
            TotalMilliseconds += (ulong)ElapsedMilliseconds;
            TotalMillisecondsAccurate = gameTime.TotalGameTime.TotalMilliseconds;
            return ElapsedMilliseconds;
        }
    }
}
