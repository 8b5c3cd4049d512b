/*
 * Defines the base class for light effects and the moving effect. LightFx holds the shared
 * settings (id, on flag, frames per second, target light), reads them from an XML node, and maps a
 * LightFxType to a concrete effect. MovingLightFx shifts its light's offset between two points
 * once per frame interval, either easing toward the target or stepping at a fixed rate. Light
 * calls Init once, then Update with the elapsed milliseconds each frame. ImportAttributes or the
 * setters must run before Init, since Init derives the step sizes from them.
 */
using game.logger;
using game.xml;
using Microsoft.Xna.Framework;
using System;

namespace game.light;

public abstract class LightFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LightFx));

        private readonly LightFxType lightFxType;
        private string _id;
        private Light _light;
        private bool _on;
        private int fps;

        public abstract void Init();
        public abstract void Update(int elapsedMilliseconds);

        public LightFx(LightFxType lightFxType, Light light)
        {
            _light = light;
            this.lightFxType = lightFxType;
        }

        /// <summary>
        /// Returns null for any type not listed in the switch.
        /// </summary>
        public static LightFx GetLightFx(LightFxType lightFxType, Light light)
        {
            switch (lightFxType)
            {
                case LightFxType.PULSE:
                    return new PulsingLightFx(light);
                case LightFxType.MOVE:
                    return new MovingLightFx(light);
                case LightFxType.COLOR_CHANGE:
                    return new ColorChangingLightFx(light);
                case LightFxType.BLINK:
                    return new BlinkingLightFx(light);
            }

            return null;
        }

        /// <summary>
        /// MovingLightFx calls this first, then reads its own attributes.
        /// </summary>
        public virtual void ImportAttributes(Xmlnode node)
        {
            _id = node.GetAttribute("id");
            _on = node.GetBoolAttribute("state");

            fps = node.GetIntAttribute("fps");
        }

        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public bool On
        {
            get
            {
                return _on;
            }

            set
            {
                _on = value;
            }
        }

        public int Fps
        {
            get
            {
                return fps;
            }

            set
            {
                fps = value;
            }
        }

        public Light Light
        {
            get
            {
                return _light;
            }

            set
            {
                _light = value;
            }
        }
    }

    public class MovingLightFx : LightFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MovingLightFx));

        private bool _targetReached;
        private float _currentIncrX;
        private float _currentIncrY;
        private float _totalIncrX;
        private float _totalIncrY;
        private float _linearIncrX;
        private float _linearIncrY;
        private int _linearXDirectionBefore;
        private int _linearXDirectionAfter;
        private int _linearYDirectionBefore;
        private int _linearYDirectionAfter;
        private float _thresholdX;
        private float _thresholdY;

        // Parameters
        private int _offset1X;
        private int _offset1Y;
        private int _offset2X;
        private int _offset2Y;
        private float _speed;
        private bool _smooth;
        private bool _backAndForth;
        private int _loop;
        /// <summary>
        /// Starts false, so the first leg heads toward offset 2.
        /// </summary>
        private bool _direction; //True -> Offset_1 / False -> Offset_2

        private long _timeBetweenFrame;
        private long _elapsedTime;

        // Loop
        private int _loopCount;

        public MovingLightFx(Light light) : base(LightFxType.MOVE, light)
        {
        }

        public override void Init()
        {
            // Turns the configured speed into a divisor: speed 20 becomes 100 / 20 = 5, so each
            // smooth step covers a fifth of the remaining distance. Init therefore expects the raw
            // speed, and each call divides again.
            _speed = 100.0f / _speed;

            // Integer division: 24 fps gives 41 ms between frames. Fps must not be 0, or this
            // throws.
            _timeBetweenFrame = 1000 / Fps;

            _totalIncrX = 0.0f;
            _totalIncrY = 0.0f;

            // Threshold
            _thresholdX = Math.Abs(_offset2X - _offset1X) / 100.0f;
            _thresholdX = (_thresholdX < 1.0f) ? 1.0f : _thresholdX;

            _thresholdY = Math.Abs(_offset2Y - _offset1Y) / 100.0f;
            _thresholdY = (_thresholdY < 1.0f) ? 1.0f : _thresholdY;

            // Linear incr
            if (!_smooth)
            {
                // Linear increment
                _linearIncrX = Math.Abs(_offset2X / _speed);
                _linearIncrY = Math.Abs(_offset2Y / _speed);
            }

            _loopCount = 0;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (On)
            {
                _elapsedTime += elapsedMilliseconds;
                if (_elapsedTime >= _timeBetweenFrame)
                {
                    // Keeps only the remainder, so at most one step runs per Update however much
                    // time has passed. With 41 ms frames, 100 ms elapsed leaves 18 and advances
                    // once.
                    _elapsedTime %= _timeBetweenFrame;

                    // Update offset
                    if (_smooth)
                    {
                        // Easing: each step covers 1/_speed of the remaining distance. With
                        // divisor 5 and a target of 50 from 0, the steps are 10, 8, 6.4 and so on.
                        // Arrival is declared once both axes are within their thresholds.
                        _currentIncrX = (((_direction ? _offset1X : _offset2X) - _totalIncrX) / _speed);
                        _currentIncrY = (((_direction ? _offset1Y : _offset2Y) - _totalIncrY) / _speed);
                        _totalIncrX += _currentIncrX;
                        _totalIncrY += _currentIncrY;

                        _targetReached = Math.Abs((_direction ? _offset1X : _offset2X) - _totalIncrX) <= _thresholdX
                            && Math.Abs((_direction ? _offset1Y : _offset2Y) - _totalIncrY) <= _thresholdY;
                    }
                    else
                    {
                        // The sign is -1 when the accumulated offset is beyond the target on the
                        // positive side, and 1 otherwise.
                        _linearXDirectionBefore = _totalIncrX - (_direction ? _offset1X : _offset2X) > 0.0f ? -1 : 1;
                        _linearYDirectionBefore = _totalIncrY - (_direction ? _offset1Y : _offset2Y) > 0.0f ? -1 : 1;

                        _currentIncrX = _linearXDirectionBefore * _linearIncrX;
                        _currentIncrY = _linearYDirectionBefore * _linearIncrY;
                        _totalIncrX += _currentIncrX;
                        _totalIncrY += _currentIncrY;

                        _linearXDirectionAfter = _totalIncrX - (_direction ? _offset1X : _offset2X) > 0.0f ? -1 : 1;
                        _linearYDirectionAfter = _totalIncrY - (_direction ? _offset1Y : _offset2Y) > 0.0f ? -1 : 1;

                        // In linear mode, arrival means the sign toward the target flipped on
                        // either axis, i.e. this step moved across the target.
                        _targetReached = _linearXDirectionBefore != _linearXDirectionAfter || _linearYDirectionBefore != _linearYDirectionAfter;
                    }

                    // If target position reached, change sens
                    if (_targetReached)
                    {
                        if (_backAndForth)
                        {
                            // The step is redone so the light lands exactly on the target. The
                            // increment becomes the target minus the total before this step, and
                            // the total snaps to the target before the direction flips.
                            _currentIncrX = (_direction ? _offset1X : _offset2X) - (_totalIncrX - _currentIncrX);
                            _currentIncrY = (_direction ? _offset1Y : _offset2Y) - (_totalIncrY - _currentIncrY);
                            _totalIncrX = _direction ? _offset1X : _offset2X;
                            _totalIncrY = _direction ? _offset1Y : _offset2Y;
                            _direction = !(_direction);
                        }
                        else
                        {
                            // Without back-and-forth, the light jumps back to offset 1 and keeps
                            // heading for the same target, so each leg repeats from the start.
                            _currentIncrX = _offset1X - (_totalIncrX - _currentIncrX);
                            _currentIncrY = _offset1Y - (_totalIncrY - _currentIncrY);
                            _totalIncrX = _offset1X;
                            _totalIncrY = _offset1Y;
                        }

                        // Linear increment
                        if (!_smooth)
                        {
                            _linearIncrX = Math.Abs((_offset2X - _offset1X) / _speed);
                            _linearIncrY = Math.Abs((_offset2Y - _offset1Y) / _speed);
                        }

                        // Check if loop parameter specified
                        ++_loopCount;
                        if (_loop != -1 && _loopCount == _loop)
                        {
                            On = false;
                        }
                    }

                    // Update pos
                    Light.OffsetX += _currentIncrX;
                    Light.OffsetY += _currentIncrY;

                    Light.UpdateQuadPosition();
                }
            }
        }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            _offset1X = node.GetIntAttribute("offset_1_x");
            _offset1Y = node.GetIntAttribute("offset_1_y");
            _offset2X = node.GetIntAttribute("offset_2_x");
            _offset2Y = node.GetIntAttribute("offset_2_y");
            _speed = node.GetFloatAttribute("speed");
            // Smooth only when the move attribute is exactly "smooth"; any other value gives
            // linear steps.
            _smooth = ("smooth".Equals(node.GetAttribute("move")));
            _loop = node.GetIntAttribute("loop");
            _backAndForth = node.GetBoolAttribute("backforth");
        }

        public float Speed
        {
            get
            {
                return _speed;
            }

            // A value set here is the raw speed; Init turns it into the divisor.
            set
            {
                _speed = value;
            }
        }

        public bool Smooth
        {
            get
            {
                return _smooth;
            }

            set
            {
                _smooth = value;
            }
        }

        public bool BackAndForth
        {
            get
            {
                return _backAndForth;
            }

            set
            {
                _backAndForth = value;
            }
        }

        public int Loop
        {
            get
            {
                return _loop;
            }

            set
            {
                _loop = value;
            }
        }
    }
