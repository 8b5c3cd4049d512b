/*
 * Runs one timed slide sequence with optional music and a background color. Slide times are end
 * times counted from the start of the show. Start resets state and picks the first slide. Update
 * adds elapsed time and acts on the end and next-slide flags, so a flag set by input or by the
 * timing check takes effect on the following Update.
 */
using game.util;
using Microsoft.Xna.Framework;
using static game.util.MathUtils;
using game.sound;
using game.timer;
using game.ui;
using System;
using System.Collections.Generic;
using System.Linq;

namespace game.video
{
    public class Slideshow
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(Slideshow));

        public string Audio;
        public List<Slide> Slides = new List<Slide>();
        public Color BackgroundColor;

        /// <summary>
        /// Delay in milliseconds between hiding one slide and showing the next.
        /// </summary>
        private static readonly int SLIDE_TIMER = 300;

        private bool _nextSlideFlag;
        private bool _endFlag;
        private bool _running;
        private Slide _currentSlide;
        private int _slideIndex;
        private long _elapsedTime;

        public Slideshow(string audio, Color backgroundColor)
        {
            this.Audio = audio;
            this.BackgroundColor = backgroundColor;

            _currentSlide = null;
            _slideIndex = 0;
            _endFlag = false;
        }

        public void Update(int elapsedMilliseconds)
        {
            if (_running)
            {
                _elapsedTime += elapsedMilliseconds;

                // End is checked before advancing, so an end request wins over a pending skip. The
                // player then restores the game.
                if (_endFlag)
                {
                    _running = false;
                    _endFlag = false;
                    ((SlideshowCutscenePlayer) CutsceneComponent.Instance.CutscenePlayer).EndOfSlideshow();
                    return;
                }

                if (_nextSlideFlag)
                {
                    _nextSlideFlag = false;
                    NextSlide();
                    return;
                }

                // Only sets the flag; the switch happens on the next Update.
                if (_currentSlide.time <= _elapsedTime)
                {
                    _nextSlideFlag = true;
                }
            }
        }

        public void Start()
        {
            _running = true;
            _currentSlide = null;
            _slideIndex = 0;
            _nextSlideFlag = false;
            _endFlag = false;
            _elapsedTime = 0;

            NextSlide();

            UiComponent.Instance.HideCurrentComponent();

            TimerComponent.Instance.AddTimedCallback(SLIDE_TIMER, () => UiComponent.Instance.ShowComponent(_currentSlide));
        }

        private void NextSlide()
        {
            Logger.Debug("Next slide");

            if (_currentSlide == null)
            {
                Logger.Debug("- first slide");
                _slideIndex = 0;
            }
            else
            {
                _slideIndex++;
            }

            Logger.Debug("- slide {0}", _slideIndex);

            // Past the last slide, or with no slides at all, the show ends through the end flag on
            // the next Update.
            if (_slideIndex >= Slides.Count)
            {
                Logger.Debug("- end slide");
                UiComponent.Instance.HideCurrentComponent();
                _endFlag = true;
            }
            else
            {
                // Elapsed time restarts at the previous slide's end time, which keeps the
                // schedule. With ends at 3000 and 6000, a skip at 1000 sets elapsed to 3000, so
                // slide two still ends at 6000.
                _elapsedTime = _currentSlide != null ? _currentSlide.time : 0;
                _currentSlide = Slides[_slideIndex];
                UiComponent.Instance.HideCurrentComponent();
                // The lambda reads _currentSlide when it fires, so a skip within 300 ms shows the
                // newer slide.
                TimerComponent.Instance.AddTimedCallback(SLIDE_TIMER, () => UiComponent.Instance.ShowComponent(_currentSlide));
            }
        }

        public bool EndFlag
        {
            get
            {
                return _endFlag;
            }
            set
            {
                _endFlag = value;
            }
        }

        public bool NextSlideFlag
        {
            get
            {
                return _nextSlideFlag;
            }
            set
            {
                _nextSlideFlag = value;
            }
        }
    }
}
