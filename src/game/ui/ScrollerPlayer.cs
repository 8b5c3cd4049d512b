/*
 * Schedules scroller texts against elapsed time and shows or hides them through an
 * IScrollerDisplayer. PrepareScrolls must run first to store the displayer and load the Scroll
 * list. PlayScrolls then turns each entry into a Scroller plus two callbacks: show at TimeStart
 * and hide at TimeEnd. Update advances those callbacks every frame, and StopScrolls drops the
 * pending callbacks and hides the scroller currently shown.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.timer;

namespace game.ui
{
    public class ScrollerPlayer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScrollerPlayer));

        List<Scroll> _scrolls = new List<Scroll>();

        List<UpdatableCallback> _scrollCallbacks = new List<UpdatableCallback>();

        private IScrollerDisplayer _scrollerDisplayer;

        private Scroller _currentScroller;

        public bool PrepareScrolls(IScrollerDisplayer scrollerDisplayer, string subtitlePath)
        {
            try
            {
                _scrollerDisplayer = scrollerDisplayer;
                _scrolls.Clear();

                new ScrollerParser().Parse(_scrolls, subtitlePath);

            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading scrolls");
            }

            // Returns true even when loading failed, since failures are only logged.
            return true;

        }

        public void PlayScrolls()
        {
            _scrollCallbacks.Clear();
            foreach (var scroll in _scrolls)
            {
                // Each Scroller and its text lines are built here, before any show callback fires.
                var scroller = new Scroller(scroll.Text);
                _scrollCallbacks.Add(new TimedCallbackImpl(scroll.TimeStart, 0, true, () =>
                {
                    _scrollerDisplayer.ShowScroller(scroller);
                    // Only the most recently shown scroller is tracked, so StopScrolls hides that
                    // one alone.
                    _currentScroller = scroller;
                }));
                _scrollCallbacks.Add(new TimedCallbackImpl(scroll.TimeEnd, 0, true, () =>
                {
                    _scrollerDisplayer.HideScroller(scroller);
                    _currentScroller = null;
                }));
            }
        }

        public void StopScrolls()
        {
            _scrollCallbacks.Clear();
            _currentScroller?.Hide();
        }

        public void Update(int elapsedMilliseconds)
        {
            // Finished callbacks are removed both before and after their update. i steps back
            // after each removal so that the following callback is not skipped.
            for (var i = 0; i < _scrollCallbacks.Count; i++)
            {
                var scrollCallback = _scrollCallbacks[i];
                if (scrollCallback != null)
                {
                    if (scrollCallback.Done)
                    {
                        _scrollCallbacks.RemoveAt(i);
                        i--;
                        continue;
                    }
                    scrollCallback.Update(elapsedMilliseconds);
                    if (scrollCallback.Done)
                    {
                        _scrollCallbacks.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}
