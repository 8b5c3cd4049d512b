/*
 * Base game class that, on each update, runs deferred actions, scales and caps the frame time,
 * then advances the game timer and the registered components. The constructor stores the instance
 * in a static field, so the static GetService works only after an instance exists. QueueAction
 * defers work to the start of the next Update. TimeFactor is clamped to 0..8 and multiplies
 * elapsed time only while TimeFactorAllowed is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.common
{
    public class CommonGame : Microsoft.Xna.Framework.Game
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(CommonGame));
        private static Microsoft.Xna.Framework.Game _GAME;
        protected List<Action> QueuedActions;
        private List<Action> _clonedQueuedActions;

        private float _timeFactor = 1f;

        protected CommonGame() {
            QueuedActions = [];
            _clonedQueuedActions = [];
            _GAME = this;
        }

        protected override void Initialize() {
            Logger.Info("Initializing {0} COMPONENTS : ", Components.Count);
            base.Initialize();
            Logger.Info("Initialized components");
        }

        protected override void Update(GameTime gameTime) {
            // Actions are moved to a second list and the queue is cleared before any runs. An
            // action that queues another therefore defers it to the next update instead of
            // changing the list being enumerated.
            if (QueuedActions.Count > 0) {
                _clonedQueuedActions.AddRange(QueuedActions);
                QueuedActions.Clear();
                foreach (Action action in _clonedQueuedActions) {
                    action.Invoke();
                }

                _clonedQueuedActions.Clear();
            }

            // Example: factor 2 turns a 16 ms frame into 32 ms.
            if (_timeFactor != 1f && TimeFactorAllowed) {
                gameTime.ElapsedGameTime =
                    new TimeSpan((long)(gameTime.ElapsedGameTime.Ticks * _timeFactor));
            }

            // The cap is checked after scaling: factor 8 turns a 16 ms frame into 128 ms, which is
            // then replaced by 30 ms.
            if (gameTime.ElapsedGameTime.TotalMilliseconds > 100) {
                if (TimeFactor == 1f) {
                    Logger.Warn(
                        "Elapsed game time is abnormally too high ({0}), so we force the frame at 30ms - NOT NORMAL - SHOULD HAPPEN ONLY IN DEBUG / TIME FACTOR !=1",
                        gameTime.ElapsedGameTime.TotalSeconds.ToString(CultureInfo.InvariantCulture));
                }
                else {
                    Logger.Warn("SKIPPING FRAME");
                }

                // 300000 ticks of 100 ns each is 30 ms.
                gameTime.ElapsedGameTime = new TimeSpan(300000);
            }

            // The timer advances before base.Update runs the components, so they read this frame's
            // elapsed time.
            timer.GameTimer.Update(gameTime);
            base.Update(gameTime);
        }

        public void QueueAction(Action actionExecutedInNextLoop) {
            QueuedActions.Add(actionExecutedInNextLoop);
        }

        public static T? GetService<T>() where T : class {
            return _GAME.Services.GetService<T>();
        }

        public float TimeFactor {
            get => _timeFactor;
            set {
                _timeFactor = value;
                if (_timeFactor < 0f) {
                    _timeFactor = 0f;
                }
                else if (_timeFactor > 8f) {
                    _timeFactor = 8f;
                }
            }
        }

        public bool TimeFactorAllowed { get; set; }
    }
}
