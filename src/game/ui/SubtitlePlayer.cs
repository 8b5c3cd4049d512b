/*
 * Turns a parsed subtitle list into timed show and hide callbacks and runs them from the game
 * loop. PrepareSubtitles stores the displayer and fills the list. PlaySubtitles then builds one
 * dialog per entry and queues its callbacks. Update must be called each frame to fire those
 * callbacks.
 */
using System.Collections.Generic;
using game.font;
using game.text;
using game.timer;
using game.logger;
using System;

namespace game.ui
{

	public class SubtitlePlayer {

		List<Subtitle> _subtitles = new List<Subtitle>();
		ISubtitleDisplayer _subtitleDisplayer;
		List<TimedCallback> _subtitleCallbacks = new List<TimedCallback>();
		SubtitleDialog _currentDialog;

		static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitlePlayer));

		int _totalElapsedMilliseconds = 0;

		public bool PrepareSubtitles(ISubtitleDisplayer subtitleDisplayer, string subtitlePath) {
			try
			{
				_subtitleDisplayer = subtitleDisplayer;
				// Clearing first makes a repeat call replace the earlier subtitles; a parse error
				// is only logged.
				_subtitles.Clear();
				(new SubtitleParser()).Parse(_subtitles, subtitlePath);
			} catch (Exception e) {
				Logger.Error(e, "Error while loading subtitles");
			}
			return true;
		}

		public void PlaySubtitles() 
		{
			var uiFont = BitmapFontsManager.Instance.GetFont();
			_subtitleCallbacks.Clear();
			for(int i=0; i<_subtitles.Count; i++) {
				Subtitle currentSubtitle = _subtitles[i];
				Subtitle nextSubtitle = i < _subtitles.Count -1? _subtitles[i+1]: null;
				SubtitleDialog dialog = _subtitleDisplayer.GetSubtitle();
				dialog.Setup(TextManager.Instance.GetText(currentSubtitle.Text, null, false, false), false);

				_subtitleCallbacks.Add(new TimedCallbackImpl(currentSubtitle.TimeStart, 0, true, () => {
					_subtitleDisplayer.ShowSubtitle(dialog);
					_currentDialog = dialog;
				}));

				bool forceAutoHideDisabled = false;
				if(nextSubtitle != null) {
					// The hide step is skipped when the gap before the next subtitle is under 2.5
					// fade times, so this dialog stays up until the next one shows. With a 200 ms
					// fade the limit is 500 ms, so a 300 ms gap skips it. The last entry always
					// gets a hide step.
					forceAutoHideDisabled = (nextSubtitle.TimeStart - currentSubtitle.TimeEnd) < UiComponent.FadeTimer*2.5;
				}
				if(!forceAutoHideDisabled) {
					_subtitleCallbacks.Add(new TimedCallbackImpl(currentSubtitle.TimeEnd, 0, true, () => {
						_subtitleDisplayer.HideSubtitle(dialog);
						_currentDialog = null;
					}));
				}
			}
			_totalElapsedMilliseconds = 0;
		}

		public void StopSubtitles() 
		{
			_subtitleCallbacks.Clear();
			
			if(_currentDialog != null) {
				_currentDialog.Hide();
			}
		}

		public void Update(int elapsedMilliseconds) {
			_totalElapsedMilliseconds += elapsedMilliseconds;
			// Walking backwards lets RemoveAt drop finished callbacks without skipping the entry
			// that follows.
			for(int i = _subtitleCallbacks.Count-1; i >= 0; i--) {
				TimedCallback tc = _subtitleCallbacks[i];
				if(tc == null) {
					continue;
				}
				tc.Update(elapsedMilliseconds);
				if(tc.Done) {
					_subtitleCallbacks.RemoveAt(i);
				}
			}
		}
	}
}
