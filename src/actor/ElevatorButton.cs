/*
 * ElevatorButton draws one of six textures chosen from three inputs: whether its interactive
 * object's State is "blocked", and its pressed and selected flags. UpdateState runs every frame
 * and switches texture only when one of these inputs changed. Press ignores repeats within the
 * input delay, plays a click, calls the OnActivate callback and schedules the release of the
 * pressed flag. It also schedules either an error sound, when blocked, or the interactive object's
 * activation, when script activation is allowed.
 */
using game.component;
using game.logger;
using game.sound;
using game.texture;
using game.timer;
using game.zone;
using System;

namespace game.actor
{
    public class ElevatorButton : Actor
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ElevatorButton));

        public static readonly string StateNormal = "normal";
        public static readonly string StateBlocked = "blocked";

        /// <summary>
        /// The texture names come in this order: normal, normal blocked, pressed, pressed blocked,
        /// selected, selected blocked. The constructor needs at least six of them.
        /// </summary>
        private readonly Texture _normalTexture;
        private readonly Texture _normalBlockedTexture;
        private readonly Texture _pressedTexture;
        private readonly Texture _pressedBlockedTexture;

        private readonly Texture _selectedTexture;
        private readonly Texture _selectedBlockedTexture;
        private bool _selected;
        private bool _pressed;

        /// <summary>
        /// Snapshot of the last drawn inputs, used to detect changes. With a null state and
        /// unchanged flags, nothing is redrawn and the constructor's normal texture stays.
        /// </summary>
        private string _previousState = null;
        private bool _previousSelected;
        private bool _previousPressed;
        private Action<ElevatorButton> _onActivate;
        /// <summary>
        /// Time of the last accepted press, used for the input delay in Press.
        /// </summary>
        private ulong _lastPressTime = 0;
        private bool _scriptActivable = true;

        /// <summary>
        /// Millisecond delays: release of the pressed look, the follow-up action, and the minimum
        /// gap between accepted presses.
        /// </summary>
        private readonly int _timePress = 300;
        private readonly int _timeAction = 500;
        private readonly int _timeInput = 700;

        public ElevatorButton(string id, float startX, float startY, float startZ, params string[] textures) : base(id, 0, 0, startZ)
        {
            _normalTexture = TextureManager.Instance.GetTexture(textures[0]);
            _normalBlockedTexture = TextureManager.Instance.GetTexture(textures[1]);
            _pressedTexture = TextureManager.Instance.GetTexture(textures[2]);
            _pressedBlockedTexture = TextureManager.Instance.GetTexture(textures[3]);
            _selectedTexture = TextureManager.Instance.GetTexture(textures[4]);
            _selectedBlockedTexture = TextureManager.Instance.GetTexture(textures[5]);
            UseTexture(_normalTexture);
        }

        public override void InitZones()
        {
            // The zone matches the normal texture's size, and the button is not solid.
            Zones.Add(new SquareZone(0, 0, _normalTexture.Width, _normalTexture.Height));
            InteractiveObject.SetSolid(false);
            base.InitZones();
        }

        public override void Update(int elapsedMilliseconds)
        {
            UpdateState();
            base.Update(elapsedMilliseconds);
        }

        public void UpdateState()
        {
            string state = InteractiveObject.State;

            if ((_previousState == null && state != null) || ((_previousState != null && _previousState != state)
                    || (_previousPressed != _pressed || _previousSelected != _selected)))
            {
                Logger.Debug("Elevator Button {0} changed from state {1}-{2}pressed-{3}selected to state {4}-{5}pressed-{6}selected", 
                    this.Id, _previousState, (_previousPressed?"":"not "), (_previousSelected?"":"not "), state, (_pressed?"":"not "), (_selected?"":"not "));

                _previousState = state;
                _previousPressed = _pressed;
                _previousSelected = _selected;

                // In both the blocked and unblocked branches, pressed wins over selected, and
                // selected wins over normal.
                if (StateBlocked == _previousState)
                {
                    if (_pressed)
                    {
                        UseTexture(_pressedBlockedTexture);
                    }
                    else if (_selected)
                    {
                        UseTexture(_selectedBlockedTexture);
                    }
                    else
                    {
                        UseTexture(_normalBlockedTexture);
                    }
                }
                else
                {
                    if (_pressed)
                    {
                        UseTexture(_pressedTexture);
                    }
                    else if (_selected)
                    {
                        UseTexture(_selectedTexture);
                    }
                    else
                    {
                        UseTexture(_normalTexture);
                    }
                }
            }
        }

        public void Press()
        {
            // A press is ignored while already pressed or within 700 ms of the last press. If the
            // last press was at 10000 and the time is now 10650, the gap of 650 is too small.
            if (!_pressed && (GameTimer.TotalMilliseconds - _lastPressTime) > (ulong)_timeInput)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("Elevator button"), null, null, 0);
                _pressed = true;
                _lastPressTime = GameTimer.TotalMilliseconds;
                // The callback runs before the blocked check, so it fires even for a blocked
                // button.
                if (_onActivate != null)
                {
                    _onActivate(this);
                }
                if (Blocked)
                {
                    // A blocked press still looks pressed and releases after the press delay, but
                    // its follow-up is only the error sound.
                    TimerComponent.Instance.AddTimedCallback(_timePress, 0, true, false, () => _pressed = false);
                    TimerComponent.Instance.AddTimedCallback(_timeAction, 0, true, false, () =>
                    {
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"), null, null, 0);
                    });
                }
                else
                {
                    TimerComponent.Instance.AddTimedCallback(_timePress, 0, true, false, () => _pressed = false);
                    if (_scriptActivable)
                    {
                        // The interactive object's activation is scheduled only when
                        // ScriptActivable has not been turned off.
                        TimerComponent.Instance.AddTimedCallback(_timeAction, 0, true, false, () => InteractiveObject.OnActivate(null));
                    }
                }
            }
        }

        /// <summary>
        /// The blocked flag lives in the interactive object's State string. Clearing it writes
        /// "normal", not null.
        /// </summary>
        public bool Blocked
        {
            get
            {
                return StateBlocked == InteractiveObject.State;
            }
            set
            {
                InteractiveObject.State = value ? StateBlocked : StateNormal;
            }
        }

        public bool Pressed
        {
            get
            {
                return this._pressed;
            }
            set
            {
                this._pressed = value;
            }
        }

        public bool Selected
        {
            get
            {
                return this._selected;
            }
        }

        public void SetSelected(bool selected, bool playSound)
        {
            // The switch sound plays only on a change from unselected to selected, and only when
            // asked for.
            if (playSound && !_selected && selected)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"), null, null, 0);
            }
            this._selected = selected;
        }

        public Action<ElevatorButton> OnActivate
        {
            // Holds a single callback. Setting a new one replaces the previous one.
            set
            {
                _onActivate = value;
            }
        }

        public bool ScriptActivable
        {
            set
            {
                _scriptActivable = value;
            }
        }
    }
}
