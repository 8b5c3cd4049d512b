/*
 * Polls the XNA keyboard once per Update and turns the difference from the previous frame into
 * press, long-press and release events for registered listeners. A single lazily created instance
 * keeps the currently pressed keys, per-key hold times and the keys past the long-press threshold.
 * These lists persist between calls, so Update must run every frame with that frame's elapsed time
 * for hold durations to be right. IsKeyPressed and IsKeyLongPressed read this state, so they
 * reflect the latest Update. Listeners get events only while Enabled is true, but state is tracked
 * either way.
 */
namespace game.input {
    using System;
    using System.Collections.Generic;
    using game.input;
    using game.logger;
    using game.setting;
    using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;
    using KeyboardState = Microsoft.Xna.Framework.Input.KeyboardState;

    using Keys = Microsoft.Xna.Framework.Input.Keys;

    public class KeyboardManager {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(KeyboardManager));
        public bool Enabled { get; set; }

        /// <summary>
        /// Milliseconds a key must be held, summed from elapsedMilliseconds over Update calls,
        /// before one long-press event fires.
        /// </summary>
        private static readonly int KEYBOARD_LONG_PRESS_TIME = 400;
        private readonly List<IKeyListener> _listeners = new List<IKeyListener>(16);
        private List<Keys> _pressedKeys = new List<Keys>(16);
        private List<Keys> _releasedKeys = new List<Keys>(16);
        /// <summary>
        /// Accumulated hold time per key, reset to 0 on release rather than removed, so TryGetValue
        /// yields 0 for never-held and released keys alike.
        /// </summary>
        private readonly Dictionary<Keys, int> _pressedTimeKeys = new Dictionary<Keys, int>(32);
        private List<Keys> _longPressedKeys = new List<Keys>(16);
        private List<KeyEvent> _pressedEvents = new List<KeyEvent>(16);
        private List<KeyEvent> _longPressedEvents = new List<KeyEvent>(16);
        private List<KeyEvent> _releasedEvents = new List<KeyEvent>(16);
        private static readonly Lazy<KeyboardManager> Lazy = new Lazy<KeyboardManager>(() => new KeyboardManager());

        public static KeyboardManager Instance => Lazy.Value;

        private KeyboardManager() {
            Enabled = true;
        }

        public void Update(int elapsedMilliseconds) {
            // Event lists are rebuilt every call, so listeners see only this frame's transitions.
            _pressedEvents.Clear();
            _longPressedEvents.Clear();
            _releasedEvents.Clear();

            // Start with every key that was down last frame. Each key still down is removed below,
            // so whatever remains was released since the previous Update.
            _releasedKeys.Clear();
            _releasedKeys.AddRange(_pressedKeys);

            // Modifier flags are sampled once and copied into every event built in this call,
            // including release events.
            bool shiftDown = Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift);
            bool ctrlDown = Keyboard.GetState().IsKeyDown(Keys.LeftControl) || Keyboard.GetState().IsKeyDown(Keys.RightControl);
            bool altDown = Keyboard.GetState().IsKeyDown(Keys.LeftAlt) || Keyboard.GetState().IsKeyDown(Keys.RightAlt);

            KeyboardState kState = Keyboard.GetState();
            foreach (Keys key in kState.GetPressedKeys()) {
                _releasedKeys.Remove(key);
                if (_pressedKeys.Contains(key)) { // AutoRepeat
                    if (LogManager.IsTrace) {
                        Logger.Trace("Key {0} was already pressed", key);
                    }

                    // The first frame a key is down adds no time. With 16 ms frames the total
                    // reaches 400 on the 26th consecutive frame, and the strict-then-inclusive
                    // test fires the long press exactly once per hold.
                    int pressedTime = 0;
                    _ = _pressedTimeKeys.TryGetValue(key, out pressedTime);
                    int value = pressedTime + elapsedMilliseconds;
                    _pressedTimeKeys[key] = value;
                    if (pressedTime < KEYBOARD_LONG_PRESS_TIME && value >= KEYBOARD_LONG_PRESS_TIME) {
                        _longPressedKeys.Add(key);
                        _longPressedEvents.Add(new KeyEvent { Key = key, Pressed = true, LongPressed = true, Released = false, AutoRepeat = false, ShiftDown = shiftDown, CtrlDown = ctrlDown, AltDown = altDown });
                    }

                    // Held keys re-emit a press every frame with AutoRepeat set, and LongPressed
                    // stays true on each repeat after the threshold.
                    _pressedEvents.Add(new KeyEvent { Key = key, Pressed = true, LongPressed = value >= KEYBOARD_LONG_PRESS_TIME, Released = false, AutoRepeat = true, ShiftDown = shiftDown, CtrlDown = ctrlDown, AltDown = altDown });
                } else { // newly pressed key
                    if (LogManager.IsTrace) {
                        Logger.Trace("Key {0} is newly pressed", key);
                    }

                    _pressedKeys.Add(key);
                    _pressedEvents.Add(new KeyEvent { Key = key, Pressed = true, LongPressed = false, Released = false, AutoRepeat = false, ShiftDown = shiftDown, CtrlDown = ctrlDown, AltDown = altDown });
                }
            }

            // fire released events
            for (int i = 0; i < _releasedKeys.Count; i++) {
                Keys releasedKey = _releasedKeys[i];

                if (_pressedKeys.Remove(releasedKey)) {
                    if (LogManager.IsTrace) {
                        Logger.Trace("Key {0} is released", releasedKey);
                    }

                    _pressedTimeKeys[releasedKey] = 0;
                    _releasedEvents.Add(new KeyEvent { Key = releasedKey, Pressed = false, LongPressed = false, Released = true, AutoRepeat = false, ShiftDown = shiftDown, CtrlDown = ctrlDown, AltDown = altDown });
                }

                // A key that reached the long-press threshold produces a second release event with
                // LongPressed set, after the plain one.
                if (_longPressedKeys.Remove(releasedKey)) {
                    if (LogManager.IsTrace) {
                        Logger.Trace("Long Key {0} is released", releasedKey);
                    }

                    _ = _longPressedKeys.Remove(releasedKey);
                    _releasedEvents.Add(new KeyEvent { Key = releasedKey, Pressed = false, LongPressed = true, Released = true, AutoRepeat = false, ShiftDown = shiftDown, CtrlDown = ctrlDown, AltDown = altDown });
                }
            }

            // For each listener, all releases are delivered before presses and long presses, and
            // listeners are called in the order they were added.
            if (Enabled) {
                for (int i = 0; i < _listeners.Count; i++) {
                    IKeyListener listener = _listeners[i];
                    for (int j = 0; j < _releasedEvents.Count; j++) {
                        listener.KeyReleased(_releasedEvents[j]);
                    }

                    for (int j = 0; j < _pressedEvents.Count; j++) {
                        listener.KeyPressed(_pressedEvents[j]);
                    }

                    for (int j = 0; j < _longPressedEvents.Count; j++) {
                        listener.KeyLongPressed(_longPressedEvents[j]);
                    }
                }
            }
        }

        public bool IsKeyPressed(Keys key) {
            int count = _pressedKeys.Count;
            for (int i = 0; i < count; i++) {
                if (_pressedKeys[i] == key) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any of the four key codes bound to the input is down.
        /// </summary>
        public bool IsKeyPressed(InputComponent.Key key) {
            return IsKeyPressed(key.KeycodeHardcoded) || IsKeyPressed(key.Keycode1) || IsKeyPressed(key.Keycode2) || IsKeyPressed(key.Keycode3);
        }

        public bool IsKeyLongPressed(Keys key) {
            int count = _longPressedKeys.Count;
            for (int i = 0; i < count; i++) {
                if (_longPressedKeys[i] == key) {
                    return true;
                }
            }
            return false;
        }
        public bool IsKeyLongPressed(InputComponent.Key key) {
            return IsKeyLongPressed(key.KeycodeHardcoded) || IsKeyLongPressed(key.Keycode1) || IsKeyLongPressed(key.Keycode2) || IsKeyLongPressed(key.Keycode3);
        }

        /// <returns>The just added listener <paramref name="listener"/>.</returns>
        public IKeyListener AddListener(IKeyListener listener) {
            // A listener already registered is not added twice, so it never receives duplicate
            // events.
            if (!_listeners.Contains(listener)) {
                _listeners.Add(listener);
            }

            return listener;
        }

        public bool RemoveListener(IKeyListener listener) {
            return _listeners.Remove(listener);
        }

        /// <summary>
        /// Maps an action name to the display text of its first binding. "activate" and "interact"
        /// share one binding, and unknown names yield an empty string.
        /// </summary>
        public string GetKeyBindingText(string input) {
            switch (input) {
                case "activate":
                case "interact":
                    return SettingsKeyboard.KEY_ACTIVATE.InputKey.Keycode1.ToString();
                case "inventory":
                    return SettingsKeyboard.KEY_INVENTORY.InputKey.Keycode1.ToString();
                case "run":
                    return SettingsKeyboard.KEY_RUN.InputKey.Keycode1.ToString();
                case "previous":
                    return SettingsKeyboard.KEY_PREVIOUS.InputKey.Keycode1.ToString();
                case "next":
                    return SettingsKeyboard.KEY_NEXT.InputKey.Keycode1.ToString();
                default:
                    return "";
            }
        }
    }
}
