/*
 * Moves a light's color from one color toward another on a fixed frame interval, either in smooth
 * steps that shrink as the color nears the target or in linear steps of fixed size per channel.
 * ImportAttributes or the properties set the two colors, speed, mode, loop count and
 * back-and-forth. Init or a Reset method fixes the source and target and, in linear mode, the step
 * sizes through CalculateLinear. Update advances each channel every interval, snaps it onto the
 * target when it is close enough or a step would pass it, and on arrival counts a pass, then
 * either stops and calls EndCallback or sets up the next leg.
 */
using System;
using Microsoft.Xna.Framework;

using game.xml;
using game.logger;


namespace game.light
{
    /// <summary>
    /// This LightFx permit to do light changing from one color to another one.
    /// Example: a candle going from white to dark.
    /// </summary>
    public class ColorChangingLightFx : LightFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ColorChangingLightFx));

        private bool _targetReached;
        private Color _sourceColor = Color.White;
        private Color _targetColor = Color.White;
        /// <summary>
        /// Per-channel step applied at the end of the frame: recomputed every frame in smooth mode,
        /// and taken from the linear sizes with a sign in linear mode.
        /// </summary>
        private float _currentIncrRed;
        private float _currentIncrGreen;
        private float _currentIncrBlue;
        private float _currentIncrAlpha;
        /// <summary>
        /// Unsigned linear step sizes, set by CalculateLinear for each leg; a channel's size is
        /// zeroed once it snaps, so that channel stays put until the next leg.
        /// </summary>
        private float _linearIncrRed;
        private float _linearIncrGreen;
        private float _linearIncrBlue;
        private float _linearIncrAlpha;
        /// <summary>
        /// Signs toward the target before and after a tentative step; a change of sign marks an
        /// overshoot.
        /// </summary>
        private float _linearRedDirectionBefore;
        private float _linearRedDirectionAfter;
        private float _linearGreenDirectionBefore;
        private float _linearGreenDirectionAfter;
        private float _linearBlueDirectionBefore;
        private float _linearBlueDirectionAfter;
        private float _linearAlphaDirectionBefore;
        private float _linearAlphaDirectionAfter;
        
        private Color _color1;
        private Color _color2;

        /// <summary>
        /// A divisor, not a rate: 100 divided by the speed attribute, so speed 50 gives 2, and a
        /// larger speed means bigger steps.
        /// </summary>
        private float _speed;
        private bool _smooth;
        private bool _backAndForth;
        private int _loop;
        /// <summary>
        /// false runs color 1 to color 2 and true runs back; it only flips when back-and-forth is
        /// on.
        /// </summary>
        private bool _direction;
        private long _timeBetweenFrame;
        private long _elapsedTime;
        private int _loopCount;
        private Action<ColorChangingLightFx> _endCallback;

        public ColorChangingLightFx(Light light) : base(LightFxType.COLOR_CHANGE, light)
        {
        }

        public override void Init()
        {
            _timeBetweenFrame = 1000 / Fps;
            ResetToLightColor();
            _loopCount = 0;
        }

        /// <summary>
        /// This kind of LightFx change a color to another one.
        /// If you call reset, your color back from color 2 to color 1, ifit was at color 2.
        /// <br>
        /// This method changes the source color to light's color and keeps the target color, so you can start your render to the same target.
        /// <br>
        /// Example: the light color if above the destination color, it will render to the destination color from that color.
        /// </summary>
        public void ResetToLightColor()
        {
            // Starts from wherever the light is now, so a fade that was interrupted resumes toward
            // color 2 without a jump.
            _sourceColor = Light.Color;
            _targetColor = _color2;
            Reset();
        }

        /// <summary>
        /// Will reset the render from color 1 to color 2.
        /// </summary>
        public void ResetToOriginalColor()
        {
            _sourceColor = _color1;
            _targetColor = _color2;
            Reset();
        }

        public void Reset()
        {
            // With direction false, the leg after this one heads from color 2 back to color 1 when
            // back-and-forth is on.
            _direction = false;
            _elapsedTime = 0;
            _loopCount = 0;

            // Smooth mode derives its steps from the live color each frame, so only linear mode
            // needs precomputed sizes.
            if (!_smooth)
            {
                CalculateLinear();
            }
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (On)
            {
                _elapsedTime += elapsedMilliseconds;
                if (_elapsedTime >= _timeBetweenFrame)
                {
                    _elapsedTime %= _timeBetweenFrame;
                     
                    if (_smooth)
                    {
                        // Each step is a fraction of the remaining distance, so motion eases out:
                        // with _speed 10, red going from 200 to 0 steps by -20, then -18, and so
                        // on. The lines below raise any fraction between -1 and 1 to a full unit,
                        // since the int cast applied later would truncate it to 0.
                        _currentIncrRed = (_targetColor.R - Light.Color.R) / _speed;
                        _currentIncrGreen = (_targetColor.G - Light.Color.G) / _speed;
                        _currentIncrBlue = (_targetColor.B - Light.Color.B) / _speed;
                        _currentIncrAlpha = (_targetColor.A - Light.Color.A) / _speed;

                        _currentIncrRed = (_currentIncrRed < 0 && _currentIncrRed > -1) ? -1 : _currentIncrRed;
                        _currentIncrRed = (_currentIncrRed > 0 && _currentIncrRed < 1) ? 1 : _currentIncrRed;

                        _currentIncrGreen = (_currentIncrGreen < 0 && _currentIncrGreen > -1) ? -1 : _currentIncrGreen;
                        _currentIncrGreen = (_currentIncrGreen > 0 && _currentIncrGreen < 1) ? 1 : _currentIncrGreen;

                        _currentIncrBlue = (_currentIncrBlue < 0 && _currentIncrBlue > -1) ? -1 : _currentIncrBlue;
                        _currentIncrBlue = (_currentIncrBlue > 0 && _currentIncrBlue < 1) ? 1 : _currentIncrBlue;

                        _currentIncrAlpha = (_currentIncrAlpha < 0 && _currentIncrAlpha > -1) ? -1 : _currentIncrAlpha;
                        _currentIncrAlpha = (_currentIncrAlpha > 0 && _currentIncrAlpha < 1) ? 1 : _currentIncrAlpha;

                        var toColor = Light.Color;
                        // A channel one unit or less away is set straight to the target and its
                        // step cleared, so the approach ends exactly on the target.
                        if (Math.Abs(_targetColor.R - Light.Color.R) <= 1)
                        {
                            toColor.R = _targetColor.R;
                            _currentIncrRed = 0;
                        }
                        if (Math.Abs(_targetColor.G - Light.Color.G) <= 1)
                        {
                            toColor.G = _targetColor.G;
                            _currentIncrGreen = 0;
                        }
                        if (Math.Abs(_targetColor.B - Light.Color.B) <= 1)
                        {
                            toColor.B = _targetColor.B;
                            _currentIncrBlue = 0;
                        }
                        if (Math.Abs(_targetColor.A - Light.Color.A) <= 1)
                        {
                            toColor.A = _targetColor.A;
                            _currentIncrAlpha = 0;
                        }
                        Light.ForceColor(toColor);
                    }
                    else
                    {
                        // The sign is -1 when the channel is above the target and +1 when it is
                        // below or equal. Example: red 10, target 13, step 5 gives 10+5-13 = 2, so
                        // the after-sign is -1 and red snaps to 13.
                        _linearRedDirectionBefore = Light.Color.R - _targetColor.R > 0 ? -1 : 1;
                        _linearGreenDirectionBefore = Light.Color.G - _targetColor.G > 0 ? -1 : 1;
                        _linearBlueDirectionBefore = Light.Color.B - _targetColor.B > 0 ? -1 : 1;
                        _linearAlphaDirectionBefore = Light.Color.A - _targetColor.A > 0 ? -1 : 1;

                        _currentIncrRed = _linearRedDirectionBefore * _linearIncrRed;
                        _currentIncrGreen = _linearGreenDirectionBefore * _linearIncrGreen;
                        _currentIncrBlue = _linearBlueDirectionBefore * _linearIncrBlue;
                        _currentIncrAlpha = _linearAlphaDirectionBefore * _linearIncrAlpha;

                        _linearRedDirectionAfter = Light.Color.R + _currentIncrRed - _targetColor.R > 0 ? -1 : 1;
                        _linearGreenDirectionAfter = Light.Color.G + _currentIncrGreen - _targetColor.G > 0 ? -1 : 1;
                        _linearBlueDirectionAfter = Light.Color.B + _currentIncrBlue - _targetColor.B > 0 ? -1 : 1;
                        _linearAlphaDirectionAfter = Light.Color.A + _currentIncrAlpha - _targetColor.A > 0 ? -1 : 1;

                        var toColor = Light.Color;
                        // Zeroing the linear size as well keeps this channel fixed for the rest of
                        // the leg while other channels keep moving.
                        if (_linearRedDirectionBefore != _linearRedDirectionAfter)
                        {
                            toColor.R = _targetColor.R;
                            _linearIncrRed = 0;
                            _currentIncrRed = 0;
                        }
                        if (_linearGreenDirectionBefore != _linearGreenDirectionAfter)
                        {
                            toColor.G = _targetColor.G;
                            _linearIncrGreen = 0;
                            _currentIncrGreen = 0;
                        }
                        if (_linearBlueDirectionBefore != _linearBlueDirectionAfter)
                        {
                            toColor.B = _targetColor.B;
                            _linearIncrBlue = 0;
                            _currentIncrBlue = 0;
                        }
                        if (_linearAlphaDirectionBefore != _linearAlphaDirectionAfter)
                        {
                            toColor.A = _targetColor.A;
                            _linearIncrAlpha = 0;
                            _currentIncrAlpha = 0;
                        }
                        Light.ForceColor(toColor);
                    }

                    // All four channels must match; until then each frame applies the increments
                    // in the else branch below.
                    _targetReached = Light.Color == _targetColor;
                    if (_targetReached)
                    {
                        _loopCount++;
                        // Loop -1 never stops, and since the count is at least 1 here, a loop of
                        // 0, the import default, also never matches. The callback runs after On
                        // has been cleared.
                        if (_loop != -1 && _loopCount == _loop)
                        {
                            On = false;
                            if (_endCallback != null)
                            {
                                _endCallback(this);
                            }
                        }

                        if (On)
                        {
                            if (_backAndForth)
                            {
                                _direction = !_direction;
                            }

                            _sourceColor = _direction ? _color2 : _color1;
                            _targetColor = _direction ? _color1 : _color2;
                            // A one-way loop jumps the light back to color 1 on each pass;
                            // back-and-forth carries on from where the light stands, which is
                            // already the new source.
                            if (!_backAndForth)
                            {
                                Light.Color = _sourceColor;
                            }

                            if (!_smooth)
                            {
                                CalculateLinear();
                            }
                        }
                    }
                    else
                    {
                        // The int cast truncates each increment toward zero before the sum is cast
                        // to byte: red going from 0 to 255 at _speed 2 steps by 127.5, so it runs
                        // 0, 127, 254 and then snaps to 255.
                        var toColor = Light.Color;
                        toColor.R = (byte) (toColor.R + (int) _currentIncrRed);
                        toColor.G = (byte) (toColor.G + (int) _currentIncrGreen);
                        toColor.B = (byte) (toColor.B + (int) _currentIncrBlue);
                        toColor.A = (byte) (toColor.A + (int) _currentIncrAlpha);
                        Light.ForceColor(toColor);
                        Light.UpdateQuadColor();
                    }
                }
            }
        }
        
        /// <summary>
        /// Retrieve render atributes in given <paramref name="node"/>
        /// </summary>
        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            _color1 = node.GetColorAttribute("color_1", default);
            _color2 = node.GetColorAttribute("color_2", default);
            // Stored as a divisor. A speed of zero gives infinity, so every computed step is 0 and
            // only the snap rules can move a channel.
            _speed = 100f / node.GetFloatAttribute("speed", 0);
            // Any move value other than exactly "smooth" selects linear mode.
            _smooth = "smooth".Equals(node.GetAttribute("move", null));
            _loop = node.GetIntAttribute("loop", 0);
            _backAndForth = node.GetBoolAttribute("backforth", false);
        }

        private void CalculateLinear()
        {
            // Step size is the distance from source to target divided by _speed, made positive. A
            // nonzero size below 1 is raised to 1 so the int cast in Update still moves the
            // channel, and a channel with no distance gets 0.
            _linearIncrRed = Math.Abs((_targetColor.R - _sourceColor.R) / _speed);
            _linearIncrRed = (_linearIncrRed > 0 && _linearIncrRed < 1) ? 1 : _linearIncrRed;

            _linearIncrGreen = Math.Abs((_targetColor.G - _sourceColor.G) / _speed);
            _linearIncrGreen = (_linearIncrGreen > 0 && _linearIncrGreen < 1) ? 1 : _linearIncrGreen;

            _linearIncrBlue = Math.Abs((_targetColor.B - _sourceColor.B) / _speed);
            _linearIncrBlue = (_linearIncrBlue > 0 && _linearIncrBlue < 1) ? 1 : _linearIncrBlue;

            _linearIncrAlpha = Math.Abs((_targetColor.A - _sourceColor.A) / _speed);
            _linearIncrAlpha = (_linearIncrAlpha > 0 && _linearIncrAlpha < 1) ? 1 : _linearIncrAlpha;
        }

        public float Speed
        {
            // Applies the same conversion as the speed attribute, so the getter returns the
            // divisor: setting 20 reads back 5.
            set => _speed = 100 / value;
            get => _speed;
        }

        public bool Smooth
        {
            get => _smooth;
            set => _smooth = value;
        }

        public bool BackAndForth
        {
            get => _backAndForth;
            set => _backAndForth = value;
        }

        public int Loop
        {
            get => _loop;
            set => _loop = value;
        }

        public Color Color1
        {
            get => _color1;
            // A new color takes effect only when a leg is next set up, by a reset or on reaching
            // the target.
            set => _color1 = value;
        }

        public Color Color2
        {
            get => _color2;
            set => _color2 = value;
        }

        public Action<ColorChangingLightFx> EndCallback
        {
            // Called with this effect, once the loop count is reached.
            get => _endCallback;
            set => _endCallback = value;
        }
    }
}
