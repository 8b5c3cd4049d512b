/*
 * Polls one chosen gamepad through the XNA input API and turns its state into release, press and
 * long-press events for registered listeners, while also keeping queryable pressed sets, stick
 * strength and rumble. Update drives each frame: it calls UpdateState, which picks a gamepad the
 * first time a listed one has a button down and fills the reused GamepadState, then compares that
 * snapshot with the buttons held last frame. ListGamepads has to run first, because automatic
 * selection only starts once it has set the detected flag. The brand flags set when a gamepad is
 * picked choose the textures, binding keys and UI legends.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.input
{
    public class GamepadManager
    {
        // =========================================================================================
        // CONSTANTS
        // =========================================================================================
        private static readonly Logger Logger = LogManager.GetLogger(typeof(GamepadManager));
        /// <summary>
        /// Analog cut-off: triggers count as pressed at 0.2 or more, and stick axes only beyond
        /// ±0.2.
        /// </summary>
        private static readonly float GAMEPAD_DEADZONE = 0.2f;
        /// <summary>
        /// Stick deflection of 0.7 or more makes IsDirectionStrong return true.
        /// </summary>
        private static readonly float GAMEPAD_RUNZONE = 0.7f;
        /// <summary>
        /// Milliseconds a button must stay held, summed from Update's elapsed time, before the
        /// long-press event fires.
        /// </summary>
        private static readonly int GAMEPAD_LONG_PRESS_TIME = 400;

        // =========================================================================================
        // "Singleton" instance
        // =========================================================================================
        private static readonly Lazy<GamepadManager> Lazy = new Lazy<GamepadManager>(() => new GamepadManager());
        /// <summary>
        /// Created lazily on first access; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        public static GamepadManager Instance
        {
            get { return Lazy.Value; }
        }

        // =========================================================================================
        // PROPERTIES
        // =========================================================================================

        public bool Enabled { get; set; }

        // =========================================================================================
        // INTERNAL STATE
        // =========================================================================================
        private int _gamepadIndex = -1;
        /// <summary>
        /// Reused every frame; UpdateState resets it to all released and then marks what is down.
        /// _gamepadIndex stays -1 until a gamepad is picked, and goes back to -1 when that gamepad
        /// disconnects.
        /// </summary>
        private GamepadState _gamepadState = new GamepadState();
        /// <summary>
        /// Largest absolute left-stick axis value seen this frame; Update clears it to 0 before
        /// polling.
        /// </summary>
        private float _directionStrength;
        /// <summary>
        /// Applied to both motors on every Update while a gamepad is connected; it is cleared once
        /// the countdown ends.
        /// </summary>
        private float _rumbleStrength;

        private GamepadManager()
        {
            Enabled = true;

            // Every GamepadButton value gets a zero entry here, so the dictionary lookup in Update
            // never misses a key.
            _pressedTimeButtons = new Dictionary<GamepadButton, int>();
            foreach (GamepadButton b in Enum.GetValues(typeof(GamepadButton)))
            {
                _pressedTimeButtons[b] = 0;
            }
        }

        public void ListGamepads()
        {
            Logger.Info("Listing Gamepads : ");

            // Probes sixteen indices, which is more than the PlayerIndex range that UpdateState
            // later scans.
            for (int i = 0; i < 16; i++)
            {
                GamePadCapabilities capabilities = Microsoft.Xna.Framework.Input.GamePad.GetCapabilities(i);

                if (capabilities.IsConnected || !string.IsNullOrWhiteSpace(capabilities.Identifier))
                {
                    Logger.Info("#{0} {1} ({2}) as {3}", i, capabilities.DisplayName, capabilities.Identifier, capabilities.GamePadType);
                    // This flag is what allows UpdateState to start looking for a gamepad to pick.
                    _gamepadDetected = true;
                }
            }
            Logger.Info("Listing Gamepads done");
            if (!_gamepadDetected)
            {
                Logger.Info("No Gamepad detected");
            }
            else
            {
                // The brand flags are only set when UpdateState picks a gamepad, so if no gamepad
                // has been picked yet, this logs an empty mode and the legends below keep the Xbox
                // default.
                Logger.Info("Gamepad mode : {0}{1}{2}", IsXbox ? "Xbox" : "", IsSwitch ? "Switch" : "", IsPS ? "PS" : "");
            }

            // gamepad buttons under UI
            InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_xboxone_a";
            // Xbox names are the default; the Switch check comes before PS, so Switch wins when
            // both flags are true.
            InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_xboxone_b";

            if (IsSwitch)
            {
                InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_switch_a";
                InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_switch_b";
            }
            else if (IsPS)
            {
                InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_ps4_x";
                InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_ps4_circle";
            }
        }

        // =========================================================================================
        // MAIN UPDATE LOOP
        // =========================================================================================

        public void Update(int elapsedMilliseconds)
        {
            // Cleared first so that IsDirectionStrong only reflects stick input polled in this
            // frame.
            _directionStrength = 0;

            int previousGamepadIndex = _gamepadIndex;
            UpdateState();

            // Nothing happens while no gamepad is picked, including the rumble countdown. When the
            // gamepad was lost during this frame, the index is now -1 but the previous one was
            // not, so processing goes on with an all-released state and every held button gets a
            // release event.
            if (_gamepadIndex == -1 && previousGamepadIndex == -1)
            {
                return;
            }

            // prepare events to "new"
            _pressedEvents.Clear();
            _longPressedEvents.Clear();
            _releasedEvents.Clear();

            // prepare for release
            _releasedButtons.Clear();
            // Starts by assuming every held button was let go; each button still down is removed
            // in the loop below, and the ones left over are the releases.
            _releasedButtons.AddRange(_pressedButtons);

            // The array holds the same objects as the named fields of GamepadState, so the states
            // set in UpdateState are read here.
            for (int s = 0; s < _gamepadState.GamepadButtonStates.Length; s++)
            {

                var state = _gamepadState.GamepadButtonStates[s];

                if (state.State == ButtonState.Pressed)
                {
                    GamepadButton button = state.Button;

                    // remove from the release list, so it is not released
                    _releasedButtons.Remove(button);

                    if (_pressedButtons.Contains(button))
                    {
                        Logger.Trace("Button {0} was already pressed", button);

                        // Time only builds up from the second frame a button is held. At 16 ms per
                        // frame it goes 0, 16, 32 and so on, crossing from 384 to 400 on the 26th
                        // frame, which is when the long-press event fires.
                        int pressedTime = _pressedTimeButtons[button];
                        int pressedTimeNow = pressedTime + elapsedMilliseconds;
                        _pressedTimeButtons[button] = pressedTimeNow;

                        // Requiring the previous total to be under the threshold makes the long
                        // press fire only once per hold.
                        if (pressedTime < GAMEPAD_LONG_PRESS_TIME && pressedTimeNow >= GAMEPAD_LONG_PRESS_TIME)
                        {
                            // detect long press event
                            _longPressedButtons.Add(button);
                            _longPressedEvents.Add(new GamepadEvent
                            {
                                GamepadIndex = _gamepadIndex,
                                Button = button,
                                Pressed = true,
                                LongPressed = true,
                                Released = false,
                                AutoRepeat = false
                            });
                        }

                        // A held button emits a repeat press event every frame, flagged as
                        // long-pressed once the threshold is reached.
                        _pressedEvents.Add(new GamepadEvent
                        {
                            GamepadIndex = _gamepadIndex,
                            Button = button,
                            Pressed = true,
                            LongPressed = pressedTimeNow >= GAMEPAD_LONG_PRESS_TIME,
                            Released = false,
                            AutoRepeat = true
                        });
                    }
                    else
                    {
                        Logger.Trace("Button {0} is newly pressed", button);

                        // A fresh press keeps its timer at 0; the release path put it back to zero
                        // last time.
                        _pressedButtons.Add(button);
                        _pressedEvents.Add(
                            new GamepadEvent
                            {
                                GamepadIndex = _gamepadIndex,
                                Button = button,
                                Pressed = true,
                                LongPressed = false,
                                Released = false,
                                AutoRepeat = false
                            });
                    }
                }
            }

            // now there are buttons which were not repeated, remove them and throw a release event
            for (int r = 0; r < _releasedButtons.Count; r++)
            {
                // Removing from a list being looped over by index is safe here because the loop
                // walks _releasedButtons, while the removals are made on the other lists.
                GamepadButton button = _releasedButtons[r];

                // remove of the pressed buttons
                if (_pressedButtons.Remove(button))
                {
                    Logger.Trace("Button {0} is released", button);
                    // also remove press time hold
                    _pressedTimeButtons[button] = 0;

                    _releasedEvents.Add(new GamepadEvent
                    {
                        GamepadIndex = _gamepadIndex,
                        Button = button,
                        Pressed = false,
                        LongPressed = false,
                        Released = true,
                        AutoRepeat = false
                    });
                }

                // remove of the long pressed buttons
                if (_longPressedButtons.Remove(button))
                {
                    Logger.Trace("Long Button {0} is released", button);
                    _releasedEvents.Add(new GamepadEvent
                    {
                        GamepadIndex = _gamepadIndex,
                        Button = button,
                        Pressed = false,
                        LongPressed = true,
                        Released = true,
                        AutoRepeat = false
                    });
                }
            }

            // dispatch events in the right order, first releases then pressed, finally  long-pressed
            if (Enabled)
            {
                for (int l = 0; l < _listeners.Count; l++)
                {
                    IGamepadListener listener = _listeners[l];
                    for (int e = 0; e < _releasedEvents.Count; e++)
                    {
                        listener.ButtonReleased(_releasedEvents[e]);
                    }
                    for (int e = 0; e < _pressedEvents.Count; e++)
                    {
                        listener.ButtonPressed(_pressedEvents[e]);
                    }
                    for (int e = 0; e < _longPressedEvents.Count; e++)
                    {
                        listener.ButtonLongPressed(_longPressedEvents[e]);
                    }
                }
            }

            // Rumble remaining time management
            if (_rumbleRemainingTime > 0 && _rumbleStrength > 0)
            {
                _rumbleRemainingTime -= elapsedMilliseconds;
            }
            else
            {
                _rumbleRemainingTime = 0;
                _rumbleStrength = 0;
            }

            // Reached after a disconnect so that the release events are still sent, then stops
            // before touching a gamepad that is gone.
            if (_gamepadIndex == -1)
            {
                return;
            }

            GamePadCapabilities capabilities = Microsoft.Xna.Framework.Input.GamePad.GetCapabilities(_gamepadIndex);
            // set gamepad Rumble
            if (capabilities.IsConnected)
            {
                // Called every frame, which is also how a zeroed strength stops the motors.
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(_gamepadIndex, _rumbleStrength, _rumbleStrength);
            }
        }

        // =========================================================================================
        // PRIVATE
        // =========================================================================================

        private void UpdateState()
        {
            // All released first, so a frame with no gamepad, or a disconnect, reads as nothing
            // pressed.
            _gamepadState.Reset();

            // Looks for a gamepad only after ListGamepads found one and while none is picked. The
            // first connected or identified index with one of the listed buttons currently down is
            // picked, so selection waits for the player to press something.
            if (_gamepadDetected && _gamepadIndex == -1)
            {
                // automatically detect gamepad
                int playerIndexCount = Enum.GetNames(typeof(PlayerIndex)).Length;
                for (int i = 0; i < playerIndexCount; i++)
                {
                    GamePadCapabilities capabilities = Microsoft.Xna.Framework.Input.GamePad.GetCapabilities(i);

                    if (capabilities.IsConnected || !string.IsNullOrWhiteSpace(capabilities.Identifier))
                    {
                        // check first if there are any button pressed
                        GamePadState gamePadState = Microsoft.Xna.Framework.Input.GamePad.GetState(i);

                        if (gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.B) ||
                            gamePadState.IsButtonDown(Buttons.X) || gamePadState.IsButtonDown(Buttons.Y) ||
                            gamePadState.IsButtonDown(Buttons.LeftShoulder) ||
                            gamePadState.IsButtonDown(Buttons.RightShoulder) ||
                            gamePadState.IsButtonDown(Buttons.LeftTrigger) ||
                            gamePadState.IsButtonDown(Buttons.RightTrigger) ||
                            gamePadState.IsButtonDown(Buttons.LeftStick) ||
                            gamePadState.IsButtonDown(Buttons.RightStick) ||
                            gamePadState.IsButtonDown(Buttons.Back) ||
                            gamePadState.IsButtonDown(Buttons.Start) ||
                            gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.IsButtonDown(Buttons.DPadDown) ||
                            gamePadState.IsButtonDown(Buttons.DPadLeft) ||
                            gamePadState.IsButtonDown(Buttons.DPadRight) ||
                            gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) ||
                            gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                            gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                            gamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                        {
                            Logger.Info("Initialized Gamepad index to {0} : {1}", i, capabilities.DisplayName);
                            // The flags are only overwritten when a name is present. Each one
                            // tests two lowercase substrings, so more than one flag can be true at
                            // once.
                            if (!string.IsNullOrWhiteSpace(capabilities.DisplayName))
                            {
                                _xbox = capabilities.DisplayName.ToLowerInvariant().Contains("microsoft") ||
                                                 capabilities.DisplayName.ToLowerInvariant().Contains("box");
                                _ps = capabilities.DisplayName.ToLowerInvariant().Contains("sony") ||
                                                 capabilities.DisplayName.ToLowerInvariant().Contains("station");
                                _switch = capabilities.DisplayName.ToLowerInvariant().Contains("nintendo") ||
                                                 capabilities.DisplayName.ToLowerInvariant().Contains("switch");
                            }
                            // This log checks Xbox first, while texture and binding choices check
                            // Switch first.
                            if (_xbox)
                            {
                                Logger.Info("> identified as Xbox gamepad");
                            }
                            else if (_ps)
                            {
                                Logger.Info("> identified as PS gamepad");
                            }
                            else if (_switch)
                            {
                                Logger.Info("> identified as Switch gamepad");
                            }
                            else
                            {
                                Logger.Info("> gamepad type not identified");
                            }
                            _gamepadIndex = i;
                            break;
                        }
                    }
                }
            }

            if (_gamepadIndex == -1)
            {
                return;
            }

            // Always checks for disconnection, which can set _gamepadIndex back to -1 during this
            // call.
            UpdateState(_gamepadIndex, _gamepadState, true);
        }

        /// <summary>
        /// Writes into stateToUpdate only the controls the gamepad reports having, leaving the rest
        /// as they are. On a disconnect it clears the picked index field itself, not the parameter,
        /// and returns with the state untouched.
        /// </summary>
        private void UpdateState(int gamepadIndex, GamepadState stateToUpdate, bool checkDisconnection = true)
        {
            GamePadCapabilities capabilities = Microsoft.Xna.Framework.Input.GamePad.GetCapabilities(gamepadIndex);

            if (checkDisconnection && !capabilities.IsConnected)
            {
                Logger.Info("Gamepad with index {0} has been disconnected", gamepadIndex);
                _gamepadIndex = -1;
                // see if there is a meny open
                UiComponent.Instance.ShowInGameMenuIfIngame();
                return;
            }

            GamePadState gamePad = Microsoft.Xna.Framework.Input.GamePad.GetState(gamepadIndex);

            if (capabilities.HasAButton)
            {
                if (gamePad.Buttons.A == ButtonState.Pressed)
                {
                    stateToUpdate.A.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasBButton)
            {
                if (gamePad.Buttons.B == ButtonState.Pressed)
                {
                    stateToUpdate.B.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasXButton)
            {
                if (gamePad.Buttons.X == ButtonState.Pressed)
                {
                    stateToUpdate.X.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasYButton)
            {
                if (gamePad.Buttons.Y == ButtonState.Pressed)
                {
                    stateToUpdate.Y.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasLeftShoulderButton)
            {
                if (gamePad.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    stateToUpdate.LB.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasRightShoulderButton)
            {
                if (gamePad.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    stateToUpdate.RB.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasLeftTrigger)
            {
                // Triggers are analog, so each becomes a button once pressed to at least the
                // dead-zone value.
                if (gamePad.Triggers.Left >= GAMEPAD_DEADZONE)
                {
                    stateToUpdate.LT.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasRightTrigger)
            {
                if (gamePad.Triggers.Right >= GAMEPAD_DEADZONE)
                {
                    stateToUpdate.RT.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasLeftStickButton)
            {
                if (gamePad.Buttons.LeftStick == ButtonState.Pressed)
                {
                    stateToUpdate.LeftStick.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasRightStickButton)
            {
                if (gamePad.Buttons.RightStick == ButtonState.Pressed)
                {
                    stateToUpdate.RightStick.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasBackButton)
            {
                // The Back button is stored as Select.
                if (gamePad.Buttons.Back == ButtonState.Pressed)
                {
                    stateToUpdate.Select.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasStartButton)
            {
                if (gamePad.Buttons.Start == ButtonState.Pressed)
                {
                    stateToUpdate.Start.State = ButtonState.Pressed;
                }
            }

            // is there a d-pad
            if (capabilities.HasDPadUpButton)
            {
                if (gamePad.DPad.Up == ButtonState.Pressed)
                {
                    stateToUpdate.Up.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasDPadDownButton)
            {
                if (gamePad.DPad.Down == ButtonState.Pressed)
                {
                    stateToUpdate.Down.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasDPadLeftButton)
            {
                if (gamePad.DPad.Left == ButtonState.Pressed)
                {
                    stateToUpdate.Left.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasDPadRightButton)
            {
                if (gamePad.DPad.Right == ButtonState.Pressed)
                {
                    stateToUpdate.Right.State = ButtonState.Pressed;
                }
            }

            if (capabilities.HasLeftYThumbStick)
            {
                // The left stick drives the same Up, Down, Left and Right states as the d-pad.
                // Example: X at -0.85 and Y at 0.1 press only Left and set the strength to 0.85,
                // since 0.1 is inside the dead zone.
                if (gamePad.ThumbSticks.Left.Y < -GAMEPAD_DEADZONE)
                {
                    stateToUpdate.Down.State = ButtonState.Pressed;
                    UpdateDirectionStrength(gamePad.ThumbSticks.Left.Y);
                }
                if (gamePad.ThumbSticks.Left.Y > GAMEPAD_DEADZONE)
                {
                    stateToUpdate.Up.State = ButtonState.Pressed;
                    UpdateDirectionStrength(gamePad.ThumbSticks.Left.Y);
                }
            }

            if (capabilities.HasLeftXThumbStick)
            {
                if (gamePad.ThumbSticks.Left.X < -GAMEPAD_DEADZONE)
                {
                    stateToUpdate.Left.State = ButtonState.Pressed;
                    UpdateDirectionStrength(gamePad.ThumbSticks.Left.X);
                }
                if (gamePad.ThumbSticks.Left.X > GAMEPAD_DEADZONE)
                {
                    stateToUpdate.Right.State = ButtonState.Pressed;
                    UpdateDirectionStrength(gamePad.ThumbSticks.Left.X);
                }
            }

            // Precompute if at least one button or direction is pressed
            stateToUpdate.HasPressedButton = (int)stateToUpdate.A.State + (int)stateToUpdate.B.State + (int)stateToUpdate.X.State +
                                                (int)stateToUpdate.Y.State +
                                                (int)stateToUpdate.LeftStick.State + (int)stateToUpdate.RightStick.State +
                                                (int)stateToUpdate.Select.State +
                                                (int)stateToUpdate.Start.State + (int)stateToUpdate.LB.State + (int)stateToUpdate.RB.State + (int)stateToUpdate.LT.State + (int)stateToUpdate.RT.State >=
                                              1;

            // The d-pad and the stick are combined here because both set the same four direction
            // states.
            stateToUpdate.HasPressedDirection = (int)stateToUpdate.Up.State + (int)stateToUpdate.Down.State +
                                                   (int)stateToUpdate.Left.State + (int)stateToUpdate.Right.State >=
                                                 1;
        }

        /// <summary>
        /// Keeps the largest absolute value over every axis reported this frame, whatever its sign
        /// or axis.
        /// </summary>
        private void UpdateDirectionStrength(float strength)
        {
            strength = Math.Abs(strength);
            if (strength > _directionStrength)
            {
                _directionStrength = strength;
            }
        }

        // =========================================================================================
        // LISTENER
        // =========================================================================================
        private readonly List<IGamepadListener> _listeners = new List<IGamepadListener>(16);

        /// <summary>
        /// Adding the same listener twice has no effect. The listener passed in is returned so that
        /// the caller can keep a reference to it.
        /// </summary>
        public IGamepadListener AddListener(IGamepadListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }

            return listener;
        }

        public bool RemoveListener(IGamepadListener listener)
        {
            // Returns false when the listener was not registered.
            return _listeners.Remove(listener);
        }

        // =========================================================================================
        // Usage methods
        // =========================================================================================
        private readonly Dictionary<GamepadButton, int> _pressedTimeButtons;

        /// <summary>
        /// Buttons currently held, as of the last Update; these drive both the release diff and
        /// IsButtonPressed. _pressedTimeButtons, declared above, holds the held time per button.
        /// </summary>
        private List<GamepadButton> _pressedButtons = new List<GamepadButton>(16);
        private List<GamepadButton> _releasedButtons = new List<GamepadButton>(16);
        /// <summary>
        /// Buttons that crossed the long-press threshold and have not been released yet.
        /// </summary>
        private List<GamepadButton> _longPressedButtons = new List<GamepadButton>(16);

        /// <summary>
        /// These three event lists are cleared and refilled on every Update that has a gamepad, so
        /// they only hold the current frame's events.
        /// </summary>
        private List<GamepadEvent> _pressedEvents = new List<GamepadEvent>(16);
        private List<GamepadEvent> _releasedEvents = new List<GamepadEvent>(16);
        private List<GamepadEvent> _longPressedEvents = new List<GamepadEvent>(16);

        /// <summary>
        /// Reflects the last Update, including buttons held while Enabled is false.
        /// </summary>
        public bool IsButtonPressed(GamepadButton button)
        {
            for (int i = 0; i < _pressedButtons.Count; i++)
            {
                if (_pressedButtons[i] == button)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any of the three buttons bound to the input is held.
        /// </summary>
        public bool IsButtonPressed(InputComponent.Button button)
        {
            return IsButtonPressed(button.Button1) || IsButtonPressed(button.Button2) ||
                   IsButtonPressed(button.Button3);
        }

        public bool IsButtonLongPressed(GamepadButton button)
        {
            for (int i = 0; i < _longPressedButtons.Count; i++)
            {
                if (_longPressedButtons[i] == button)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any of the three bound buttons has passed the long-press threshold.
        /// </summary>
        public bool IsButtonLongPressed(InputComponent.Button button)
        {
            return IsButtonLongPressed(button.Button1) || IsButtonLongPressed(button.Button2) ||
                   IsButtonLongPressed(button.Button3);
        }

        /// <summary>
        /// Only stick input sets the strength, so d-pad presses alone never count as strong.
        /// </summary>
        public bool IsDirectionStrong()
        {
            return _directionStrength >= GAMEPAD_RUNZONE;
        }
        
        /// <summary>
        /// Reports whether ListGamepads found any gamepad, not whether one has been picked or is
        /// still connected.
        /// </summary>
        public bool HasGamepad { get { return _gamepadDetected; } }
        private int _rumbleRemainingTime;

        /// <summary>
        /// Nothing is applied until the next Update; a duration or strength of zero or less is
        /// cleared there without vibrating.
        /// </summary>
        public void Rumble(int duration, float strength)
        {
            _rumbleRemainingTime = duration;
            _rumbleStrength = strength;
        }

        public void ForceStopRumble()
        {
            // The next Update then sends a zero vibration to the connected gamepad.
            _rumbleRemainingTime = 0;
            _rumbleStrength = 0;
        }

        /// <summary>
        /// Builds a lookup key, for example "input.gamepad.jump.ps" for a PS gamepad. Xbox and
        /// unidentified gamepads both use "default", and Switch takes priority over PS.
        /// </summary>
        public string GetButtonBindingText(string input)
        {
            string device = "default";
            if (IsSwitch)
            {
                device = "switch";
            }
            else if (IsPS)
            {
                device = "ps";
            }

            return $"input.gamepad.{input}.{device}";
        }

        // =========================================================================================
        // Detection
        // =========================================================================================

        private bool _gamepadDetected;
        /// <summary>
        /// The brand flags are set together from the display name when a gamepad is picked, and
        /// more than one can be true.
        /// </summary>
        private bool _xbox;
        private bool _ps;
        private bool _switch;

        public Texture GetGamepadTexture()
        {
            // Same priority as the binding text: Switch, then PS, with the Xbox image used
            // otherwise.
            string textureName = "ui_gamepad_xbone";
            if (IsSwitch)
            {
                textureName = "ui_gamepad_switch_console";
            }
            else if (IsPS)
            {
                textureName = "ui_gamepad_ps4";
            }

            return TextureManager.Instance.GetTexture(textureName);
        }
        
        public bool IsXbox
        {
            get { return _xbox; }
        }

        public bool IsPS
        {
            get { return _ps; }
        }
        public bool IsSwitch
        {
            get { return _switch; }
        }
    }
    public class GamepadState
    {
        public GamepadButtonState A;
        public GamepadButtonState B;
        public GamepadButtonState X;
        public GamepadButtonState Y;

        public GamepadButtonState LB;
        public GamepadButtonState RB;
        public GamepadButtonState LT;
        public GamepadButtonState RT;

        public GamepadButtonState LeftStick;
        public GamepadButtonState RightStick;

        public GamepadButtonState Select;
        public GamepadButtonState Start;

        public GamepadButtonState Up;
        public GamepadButtonState Down;
        public GamepadButtonState Left;
        public GamepadButtonState Right;

        /// <summary>
        /// Holds the same sixteen objects as the named fields, so Update can loop over them while
        /// UpdateState writes through the names.
        /// </summary>
        public GamepadButtonState[] GamepadButtonStates;

        public bool HasPressedButton;
        public bool HasPressedDirection;

        /// <summary>
        /// Passing false leaves the object in the same state, since each button starts Released and
        /// both flags start false.
        /// </summary>
        public GamepadState(bool reset = true)
        {
            A = new GamepadButtonState(GamepadButton.A);
            B = new GamepadButtonState(GamepadButton.B);
            X = new GamepadButtonState(GamepadButton.X);
            Y = new GamepadButtonState(GamepadButton.Y);
            LB = new GamepadButtonState(GamepadButton.LB);
            RB = new GamepadButtonState(GamepadButton.RB);
            LT = new GamepadButtonState(GamepadButton.LT);
            RT = new GamepadButtonState(GamepadButton.RT);
            LeftStick = new GamepadButtonState(GamepadButton.LeftStick);
            RightStick = new GamepadButtonState(GamepadButton.RightStick);
            Select = new GamepadButtonState(GamepadButton.Select);
            Start = new GamepadButtonState(GamepadButton.Start);
            Up = new GamepadButtonState(GamepadButton.Up);
            Down = new GamepadButtonState(GamepadButton.Down);
            Left = new GamepadButtonState(GamepadButton.Left);
            Right = new GamepadButtonState(GamepadButton.Right);

            GamepadButtonStates = new[]
            {
                A, B, X, Y, LB, RB, LT, RT,
                LeftStick, RightStick, Select, Start,
                Up, Down, Left, Right
            };

            if (reset)
            {
                Reset();
            }
        }

        /// <summary>
        /// Puts every button back to Released and clears both summary flags; UpdateState calls this
        /// at the start of each poll.
        /// </summary>
        public void Reset()
        {
            A.State = ButtonState.Released;
            B.State = ButtonState.Released;
            X.State = ButtonState.Released;
            Y.State = ButtonState.Released;
            LB.State = ButtonState.Released;
            RB.State = ButtonState.Released;
            LT.State = ButtonState.Released;
            LeftStick.State = ButtonState.Released;
            RightStick.State = ButtonState.Released;
            RT.State = ButtonState.Released;
            Select.State = ButtonState.Released;
            Start.State = ButtonState.Released;
            Up.State = ButtonState.Released;
            Down.State = ButtonState.Released;
            Left.State = ButtonState.Released;
            Right.State = ButtonState.Released;
            HasPressedButton = false;
            HasPressedDirection = false;
        }
    }

    /// <summary>
    /// Pairs a fixed button identity with a state that changes, so the same object can be marked
    /// pressed or released on every frame.
    /// </summary>
    public class GamepadButtonState
    {
        public readonly GamepadButton Button;
        public ButtonState State;

        public GamepadButtonState(GamepadButton button)
        {
            Button = button;
            State = ButtonState.Released;
        }
    }
}
