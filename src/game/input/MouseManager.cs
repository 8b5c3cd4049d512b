/*
 * Polls the XNA mouse once per Update, compares the result with the state stored from the previous
 * call, and turns the differences into press, release, click, double-click, long-press, move and
 * scroll callbacks on registered listeners. The single lazily created instance keeps per-button
 * press and click timestamps from GameTimer.TotalMilliseconds, so Update must run every frame for
 * the timing windows to work. One MouseEvent is built per call and shared by every callback in
 * that call, with flags marking which buttons, movement or scroll changed. While Enabled is false
 * listeners get nothing, but the stored state still advances.
 */
namespace game.input {
    using System;
    using System.Collections.Generic;
    using game.logger;
    using game.manager;
    using game.timer;

    using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;
    using Keys = Microsoft.Xna.Framework.Input.Keys;
    using Mouse = Microsoft.Xna.Framework.Input.Mouse;
    using MouseCursor = Microsoft.Xna.Framework.Input.MouseCursor;
    using MouseState = Microsoft.Xna.Framework.Input.MouseState;
    using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

    public class MouseManager {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MouseManager));
        public static MouseManager Instance => Lazy.Value;
        public bool Enabled { get; set; }

        private readonly List<IMouseListener> _listeners = new List<IMouseListener>(16);
        private MouseCursor _cursor;
        private MouseState _previousMouseState;
        /// <summary>
        /// Milliseconds without pointer movement, summed from elapsedMilliseconds and cleared by
        /// any move.
        /// </summary>
        private ulong _mouseFreezeTime;

        /// <summary>
        /// Windows in milliseconds. A release within TIME_CLICK of its press is a click, a click
        /// within TIME_DOUBLECLICK of the previous click is a double click, and holding the left
        /// button past TIME_LONG_PRESS is a long press.
        /// </summary>
        private ulong TIME_CLICK = 250ul;
        private ulong TIME_DOUBLECLICK = 400ul;
        private ulong TIME_LONG_PRESS = 1000ul;

        private ulong _lastPressedTimeLeft;
        private ulong _lastPressedTimeRight;
        private ulong _lastPressedTimeMiddle;

        private ulong _lastClickTimeLeft;
        private ulong _lastClickTimeRight;
        private ulong _lastClickTimeMiddle;

        private bool _longPressedLeft;
        private bool _longPressedRight;
        private bool _longPressedMiddle;

        private MouseState _touchState;

        private bool _simulateMove;
        private static readonly Lazy<MouseManager> Lazy = new Lazy<MouseManager>(() => new MouseManager());

        private MouseManager() {
            // Taking the current state here means the first Update reports only changes made after
            // construction, not buttons or a position already present.
            UpdateGamepadTouch(false, false, false, int.MinValue, int.MinValue);
            _previousMouseState = GetMgMouseState();
        }

        public void LoadCursors() {
        }

        private MouseState GetMgMouseState() {
            return Mouse.GetState();
        }

        public void Update(int elapsedMilliseconds) {
            MouseState currentMouseState = GetMgMouseState();
            MouseEvent me = new MouseEvent { MouseState = currentMouseState };

            // left button
            if (currentMouseState.LeftButton != _previousMouseState.LeftButton) {
                me.LeftButtonEvent = true;

                if (currentMouseState.LeftButton == ButtonState.Pressed) {
                    _lastPressedTimeLeft = GameTimer.TotalMilliseconds;

                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MousePressed(me);
                        }
                    }
                } else {
                    me.LongPress = _longPressedLeft;
                    _longPressedLeft = false;

                    // Press at 1000 and release at 1100 is a click, since 1100 < 1250. A second
                    // press at 1200 released at 1300 is a double click, since 1300 < 1100 + 400. A
                    // release after a long press is never a click, because more than 1000 ms have
                    // passed.
                    bool fireSingleClick = GameTimer.TotalMilliseconds < _lastPressedTimeLeft + TIME_CLICK;
                    bool fireDoubleClick = fireSingleClick && GameTimer.TotalMilliseconds < _lastClickTimeLeft + TIME_DOUBLECLICK;
                    _lastPressedTimeLeft = 0;
                    // The click time is cleared first and set again only when a single click is
                    // dispatched. So a third quick click after a double click counts as single,
                    // and with no listeners or Enabled false no click time is kept.
                    _lastClickTimeLeft = 0;
                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MouseReleased(me);
                            if (fireDoubleClick) {
                                _listeners[i].MouseDoubleClicked(me);
                            } else if (fireSingleClick) {
                                _lastClickTimeLeft = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(me);
                            }
                        }
                    }
                }
            } else if (!_longPressedLeft && currentMouseState.LeftButton == ButtonState.Pressed && GameTimer.TotalMilliseconds > _lastPressedTimeLeft + TIME_LONG_PRESS) {
                // Only the left button has long-press tracking. The flag makes the callback fire
                // once per hold, and the release after it carries LongPress true.
                _longPressedLeft = true;
                me.LongPress = true;
                me.LeftButtonEvent = true;
                if (Enabled) {
                    for (int i = 0; i < _listeners.Count; i++) {
                        _listeners[i].MouseLongPressed(me);
                    }
                }
            }


            // right button
            if (currentMouseState.RightButton != _previousMouseState.RightButton) {
                me.RightButtonEvent = true;

                if (currentMouseState.RightButton == ButtonState.Pressed) {
                    _lastPressedTimeRight = GameTimer.TotalMilliseconds;
                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MousePressed(me);
                        }
                    }
                } else {
                    bool fireSingleClick = GameTimer.TotalMilliseconds < _lastPressedTimeRight + TIME_CLICK;
                    bool fireDoubleClick = fireSingleClick && GameTimer.TotalMilliseconds < _lastClickTimeRight + TIME_DOUBLECLICK;
                    _lastPressedTimeRight = 0;
                    _lastClickTimeRight = 0;
                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MouseReleased(me);
                            if (fireDoubleClick) {
                                _listeners[i].MouseDoubleClicked(me);
                            } else if (fireSingleClick) {
                                _lastClickTimeRight = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(me);
                            }
                        }
                    }
                }
            }

            // middle button
            if (currentMouseState.MiddleButton != _previousMouseState.MiddleButton) {
                me.MiddleButtonEvent = true;
                if (currentMouseState.MiddleButton == ButtonState.Pressed) {
                    _lastPressedTimeMiddle = GameTimer.TotalMilliseconds;

                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MousePressed(me);
                        }
                    }
                } else {
                    bool fireSingleClick = GameTimer.TotalMilliseconds < _lastPressedTimeMiddle + TIME_CLICK;
                    bool fireDoubleClick = fireSingleClick && GameTimer.TotalMilliseconds < _lastClickTimeMiddle + TIME_DOUBLECLICK;
                    _lastPressedTimeMiddle = 0;
                    _lastClickTimeMiddle = 0;
                    if (Enabled) {
                        for (int i = 0; i < _listeners.Count; i++) {
                            _listeners[i].MouseReleased(me);
                            if (fireDoubleClick) {
                                _listeners[i].MouseDoubleClicked(me);
                            } else if (fireSingleClick) {
                                _lastClickTimeMiddle = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(me);
                            }
                        }
                    }
                }
            }

            // _simulateMove forces one move event even when the position is unchanged, and is
            // consumed here.
            if (_simulateMove || currentMouseState.X != _previousMouseState.X || currentMouseState.Y != _previousMouseState.Y) {
                _simulateMove = false;
                _mouseFreezeTime = 0;
                me.MoveEvent = true;
                // Diffs are previous minus current, so moving right or down gives negative values.
                me.MoveXDiff = _previousMouseState.X - currentMouseState.X;
                me.MoveYDiff = _previousMouseState.Y - currentMouseState.Y;
                me.InputX = currentMouseState.X;
                // Y is flipped against the window height so InputY grows upward. At height 600, a
                // raw Y of 100 gives 500.
                me.InputY = DisplayManager.Instance.WindowFrame.Height - currentMouseState.Y;
                if (Enabled) {
                    for (int i = 0; i < _listeners.Count; i++) {
                        _listeners[i].MouseMoved(me);
                    }
                }
            } else {
                _mouseFreezeTime += (ulong)elapsedMilliseconds;
            }

            if (currentMouseState.ScrollWheelValue != _previousMouseState.ScrollWheelValue) {
                me.ScrollEvent = true;
                // Previous minus current, so scrolling that raises ScrollWheelValue gives a
                // negative diff.
                me.ScrollVDiff = _previousMouseState.ScrollWheelValue - currentMouseState.ScrollWheelValue;

                if (Enabled) {
                    for (int i = 0; i < _listeners.Count; i++) {
                        _listeners[i].MouseScrolled(me);
                    }
                }
            }
            // Stored only after all comparisons, so MouseState returns this frame's state once
            // Update finishes.
            _previousMouseState = currentMouseState;
        }

        /// <summary>
        /// Makes the next Update send a move event at the current position even if the mouse has
        /// not moved.
        /// </summary>
        public void SimulateMove() {
            _simulateMove = true;
        }

        /// <returns>The just added listener <paramref name="listener"/>.</returns>
        public IMouseListener AddListener(IMouseListener listener) {
            // A listener already registered is not added twice, so it never receives duplicate
            // callbacks.
            if (!_listeners.Contains(listener)) {
                _listeners.Add(listener);
            }

            return listener;
        }

        public bool RemoveListener(IMouseListener listener) {
            return _listeners.Remove(listener);
        }

        public MouseState MouseState => _previousMouseState;

        public ulong MouseFreezeTime => _mouseFreezeTime;

        /// <summary>
        /// Stores a mouse state at the given position, with the left button set from pressed and
        /// the other buttons released. The constructor calls it with int.MinValue coordinates.
        /// </summary>
        public void UpdateGamepadTouch(bool moved, bool pressed, bool released, int screenPositionX, int screenPositionY) {
            _touchState = new MouseState(screenPositionX, screenPositionY, 0, pressed ? ButtonState.Pressed : ButtonState.Released
                    , ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }
    }
}
