/*
 * Measures frames per second by counting Draw calls over one-second windows, and logs a warning at
 * most every ten seconds while the rate is below 24.
 */
using Microsoft.Xna.Framework;
using game.common;
using game.logger;
using game.timer;
using System;

namespace game.component
{
    public class FpsComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(FpsComponent));

        private static readonly int LogTime = 10000; // 10s

        private static FpsComponent _singleton;
        private static readonly Lazy<FpsComponent> Lazy = new Lazy<FpsComponent>(() => new FpsComponent());
        public static FpsComponent Instance => Lazy.Value;
        private int _logTimer;

        private int _refreshTime = 1000; // 1s

        // update
        private int _frames = 0;
        private int _milliseconds;

        // inner
        private int _fps;
        private bool _running;

        // --------------------------------------------------
        // Init/Update/Reset/Release
        // --------------------------------------------------
        private FpsComponent()
        {
            _running = true;
        }

        public override void Draw(GameTime gameTime)
        {
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;
            float timeFactor = ((CommonGame)Game).TimeFactor;

            // compute fps
            _frames++;
            // Elapsed time is divided by the game's TimeFactor before it is added up; with a
            // factor of 2, 16 ms counts as 8.
            _milliseconds += (int)(elapsedMilliseconds / timeFactor);
            if (_milliseconds >= _refreshTime)
            {
                // With the 1000 ms window, 60 frames give 60 fps; subtracting the window keeps the
                // overshoot, so 1010 ms leaves 10 for the next window.
                _fps = (int)(_frames * (1000.0f / _refreshTime));
                _frames = 0;
                _milliseconds -= _refreshTime;
            }

            // update timers
            _logTimer += elapsedMilliseconds;

            // check overflow
            if (_logTimer >= 2147473647) {
                // Wraps the log timer back to zero before the int can overflow.
                _logTimer = 0;
            }

            // log if fps < 24
            if (_fps < 24 && _logTimer >= LogTime) {
                // Restarting the timer limits the warning to once per LogTime; this timer uses
                // elapsed time without the TimeFactor scaling.
                _logTimer = 0;
                Logger.Warn("LOW FPS : {0}", _fps);
            }
        }

        // --------------------------------------------------
        // Getters/Setters
        // --------------------------------------------------

        public int GetFps()
        {
            // Returns 0 until the first full window has completed.
            return _fps;
        }

        public override void Reset()
        {
        }
    }
}
