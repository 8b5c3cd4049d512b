/*
 * Drives a light's visibility from an on/off pattern, showing one value per frame interval derived
 * from the base effect's Fps. ImportAttributes reads the pattern, loop count and back-and-forth
 * mode from an XML node. Init resets the cursor and timing. Update then steps the cursor as
 * milliseconds add up and writes the current value to Light.Displayed, switching the effect off
 * after the set number of passes.
 */
using System;

using game.xml;
using game.logger;


namespace game.light
{
    /// <summary>
    /// This LightFx permit to do light blinking
    /// Example: a flickering candle.
    /// At each frame, isDisplayed will change to the next block blink value.
    /// </summary>
    public class BlinkingLightFx : LightFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BlinkingLightFx));
        
        private bool[] _blinks;
        private int _index;
        private bool _backAndForth;
        private int _loop;
        /// <summary>
        /// True while the cursor moves forward through _blinks; it is only flipped in
        /// back-and-forth mode.
        /// </summary>
        private bool _direction;
        private long _timeBetweenFrame;
        private long _elapsedTime;
        /// <summary>
        /// Completed passes; in back-and-forth mode each end reached counts as one.
        /// </summary>
        private int _loopCount;

        public BlinkingLightFx(Light light) : base(LightFxType.BLINK, light)
        {
        }

        public override void Init()
        {
            // Integer milliseconds per step, e.g. Fps 25 gives 40.
            _timeBetweenFrame = 1000 / Fps;
            // Starts before the first value so the first forward step lands on index 0.
            _index = -1;
            _loopCount = 0;
            _direction = true;
        }
        
        public override void Update(int elapsedMilliseconds)
        {
            if (On && _blinks != null)
            {
                _elapsedTime += elapsedMilliseconds;
                if (_elapsedTime >= _timeBetweenFrame)
                {
                    // Carries leftover time forward, e.g. 55 ms at a 40 ms interval keeps 15; only
                    // one step is taken per call.
                    _elapsedTime %= _timeBetweenFrame;

                    if (_direction)
                    {
                        _index++;
                        if (_index >= _blinks.Length)
                        {
                            _loopCount++;
                            if (_backAndForth)
                            {
                                _direction = !_direction;
                                // The end value is shown twice around a reversal; with "1-0-1" and
                                // back-and-forth the indices run 0,1,2,2,1,0,0,1.
                                _index = _blinks.Length - 1;
                            }
                            else
                            {
                                _index = 0;
                            }
                        }
                    }
                    else
                    {
                        _index--;
                        if (_index < 0)
                        {
                            _loopCount++;
                            if (_backAndForth)
                            {
                                _direction = !_direction;
                                _index++;
                            }
                            else
                            {
                                _index = _blinks.Length - 1;
                            }
                        }
                    }

                    // A loop of -1 never stops; the value below is still displayed on the step
                    // that turns the effect off.
                    if (_loop != -1 && _loopCount == _loop)
                    {
                        On = false;
                    }
                    Light.Displayed = _blinks[_index];
                }
            }
        }
      
        /// <summary>
        /// Override parent permit to get blinking behavior attributes from a given node.
        /// </summary>
        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            string stringBlinks = node.GetAttribute("blinks", null);
            if (!string.IsNullOrEmpty(stringBlinks))
            {
                // Dash-separated tokens, e.g. "1-0-1" gives true,false,true; any token other than
                // "1" is false. A missing attribute keeps the previous pattern.
                string[] tmp = stringBlinks.Split('-');
                _blinks = new bool[tmp.Length];
                for (int i = 0; i < tmp.Length; i++)
                {
                    _blinks[i] = "1" == tmp[i];
                }
            }
            _loop = node.GetIntAttribute("loop", 0);
            _backAndForth = node.GetBoolAttribute("backforth", false);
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

        public bool[] Blinks
        {
            get => _blinks;
            set => _blinks = value;
        }
    }
}
