/*
 * Three timer-driven callbacks poll FMOD channels on each tick to run music fades and
 * end-of-playback notifications for the player. Each one extends TimedCallback with
 * SoundMusicComponent.TIMER_PRECISION, and its Done flag ends it; the player also sets Done from
 * outside to cancel a pending one. The fade-in raises a channel's volume in step with elapsed
 * time. The finished callback waits for a channel to start and then stop before it runs an action.
 * The fade-out lowers a music slot's volume and then asks the player to stop that slot, so it
 * reads the static Instance and needs a constructed FMODPlayer.
 */
using System;
using ChaiFoxes.FMODAudio;
using game.timer;
using Channel = ChaiFoxes.FMODAudio.Channel;

namespace game.sound;

public partial class FMODPlayer
{
    /// <summary>
    /// Raises one music channel from silence to the music's target volume. FadeIn creates it right
    /// after starting the track and stores it per slot, so RemoveMusicCallbacks can cancel it and
    /// the fade-out can check whether it is still running.
    /// </summary>
    private class MusicFadeInCallback : TimedCallback
    {
        /// <summary>
        /// Length of the ramp, compared against ElapsedTime. It is also the divisor of the ratio,
        /// and FadeIn is only reached when this is above zero.
        /// </summary>
        private readonly int _fadeInTime;
        /// <summary>
        /// Read on every tick, so the target volume is always the MusicPlay's current Volume and
        /// not a copy taken at construction.
        /// </summary>
        private readonly MusicPlay _musicPlay;
        /// <summary>
        /// The channel handle returned when this track started. It is not refreshed, so it keeps
        /// pointing at that playback even if the slot later gets a new channel.
        /// </summary>
        private Channel _playingChannel;
        /// <summary>
        /// A channel that has not yet reported playing is not treated as interrupted; only one seen
        /// playing and then not playing ends the fade early.
        /// </summary>
        private bool flagStarted;

        public MusicFadeInCallback(int fadeInTime, MusicPlay musicPlay, Channel playingChannel) : base(SoundMusicComponent.TIMER_PRECISION, -1, false)
        {
            _fadeInTime = fadeInTime;
            _musicPlay = musicPlay;
            _playingChannel = playingChannel;
        }

        public override void Execute()
        {
            try
            {
                // Once finished, interrupted or cancelled by RemoveMusicCallbacks, later ticks
                // leave the channel's volume alone.
                if (Done)
                {
                    return;
                }

                // Test if the fade in has been interruped : i.e. the sound engine hacnged the pistn of the channel
                if (!flagStarted && _playingChannel.IsPlaying)
                {
                    flagStarted = true;
                }

                // The sound engine stopped the channel mid-fade, so the fade is marked done and
                // later ticks return at the top.
                if (flagStarted && !_playingChannel.IsPlaying)
                {
                    Logger.Trace("Fading in music {0} INTERRUPTED : the sound engine is not playing it anymore", _musicPlay);
                    Done = true;
                }

                // test completion
                if (ElapsedTime >= _fadeInTime)
                {
                    Logger.Trace("Fade in sound volume for {0} : done", _musicPlay);
                    // add chunck : it's over
                    _playingChannel.Volume = _musicPlay.Volume * SoundMusicComponent.Instance.MaxMusicVolume;
                    Done = true;
                }
                else
                {
                    // we add the chunck
                    float volume = (ElapsedTime / (float)_fadeInTime) * _musicPlay.Volume * SoundMusicComponent.Instance.MaxMusicVolume;
                    
                    _playingChannel.Volume = volume;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, and Done is left as it was.
                Logger.Error(e, "Error while fading in music : {0}", _musicPlay);
            }
        }
    }

    /**
     * A class that will be able to register the play ended callback by adding the channel as param of the callback
     * Platform dependant
     */
    private class MusicFinishedCallback : TimedCallback
    {
        /// <summary>
        /// The channel polled on every tick; all callers pass the handle returned by the Play call
        /// that started it.
        /// </summary>
        private readonly Channel       _playingChannel;
        /// <summary>
        /// May be null; callers pass user callbacks, the player's cleanup closure, the step that
        /// starts a chained track, or the step that plays the main part after an intro.
        /// </summary>
        private readonly Action        _finishedCallback;
        private bool                   _flagStarted;

        /// <summary>
        /// Every caller in FMODPlayer passes true for local.
        /// </summary>
        public MusicFinishedCallback(Channel playingChannel, Action finishedCallback, bool local) : base(SoundMusicComponent.TIMER_PRECISION, -1, local)
        {
            _playingChannel = playingChannel;
            _finishedCallback = finishedCallback;
        }

        public override void Execute()
        {
            // Two phases: first wait until the channel reports playing, then wait until it stops.
            // If the channel never reports playing, the action never runs.
            if (!_flagStarted)
            {
                // 1st call : we get access to the instance playing
                if (_playingChannel.IsPlaying)
                {
                    _flagStarted = true;
                }
            }
            // following calls : we test it's finished
            if (!Done && _flagStarted)
            {
                if (!_playingChannel.IsPlaying)
                {
                    // Done is set before the action runs, so the action fires at most once, even
                    // if it starts new music that checks or cancels callbacks on this slot.
                    Done = true;
                    // only call it if callback exists
                    if (_finishedCallback != null)
                    {
                        _finishedCallback();
                    }
                }
            }
        }
    }

    /**
     * A class that will be able to handle the music fadeout by callback
     */
    private class MusicFadeoutCallback : TimedCallback
    {
        /// <summary>
        /// Slot name. Any value other than CHANNEL_MUSIC_2 selects slot 1's channel and music when
        /// the volume is adjusted.
        /// </summary>
        private readonly string _channel;
        private readonly Action _fadeoutCallback;
        /// <summary>
        /// Same units as GameTimer.TotalMilliseconds. StopMusic passes its positive fadeOutTime
        /// cast to ulong.
        /// </summary>
        private readonly ulong _fadeOutTime;
        /// <summary>
        /// Taken in the constructor, so the fade runs from the moment StopMusic asked for it, not
        /// from the first tick.
        /// </summary>
        private readonly ulong _fadeOutStartTime;

        public MusicFadeoutCallback(string channel, ulong fadeOutTime, Action fadeoutCallback) : base(SoundMusicComponent.TIMER_PRECISION, -1, false)
        {
            _channel = channel;
            _fadeOutTime = fadeOutTime;
            _fadeoutCallback = fadeoutCallback;
            _fadeOutStartTime = GameTimer.TotalMilliseconds;
        }

        public override void Execute()
        {
            // Remaining share of the volume: with fadeOutTime 1000 and 250 elapsed, the factor is
            // 1 − 0.25 = 0.75; at 1000 or later it is 0 or below and the stop branch runs.
            float factor = 1f - ((float)(GameTimer.TotalMilliseconds - _fadeOutStartTime) / _fadeOutTime);

            if (factor > 0)
            {
                // Still fading fadeout
                Channel channelHandle = SoundMusicComponent.CHANNEL_MUSIC_2 == _channel ? Instance._soundChannelMusicChannel2 : Instance._soundChannelMusicChannel1;
                MusicPlay music = SoundMusicComponent.CHANNEL_MUSIC_2 == _channel ? SoundMusicComponent.Instance.PlayingMusicChannel2 : SoundMusicComponent.Instance.PlayingMusicChannel1;

                channelHandle.Volume = music.Volume * SoundMusicComponent.Instance.MaxMusicVolume * factor;
            }
            else
            {
                Logger.Trace("Fadeout callback timer over on channel {0} : requesting stop", _channel);
                // Done is set first so the stop request is made only once.
                Done = true;

                // But there is a pending fade in callback, canceling stop
                // case of spam up and down keys to play the same music
                if (SoundMusicComponent.CHANNEL_MUSIC_1 == _channel && Instance._fadeInCallbackMusicChannel1 != null && !Instance._fadeInCallbackMusicChannel1.Done)
                {
                    Logger.Trace("- A running fade in of the same music is currently running on the same channel - aborting stop");

                } else if (SoundMusicComponent.CHANNEL_MUSIC_2 == _channel && Instance._fadeInCallbackMusicChannel2 != null && !Instance._fadeInCallbackMusicChannel2.Done)
                {
                    Logger.Trace("- A running fade in of the same music is currently running on the same channel - aborting stop");

                }
                else
                {
                    // A zero-length StopMusic disposes the slot's sound, clears its playing music
                    // and runs the stored callback. StopMusic does all this only if the channel
                    // still reports playing.
                    Instance.StopMusic(_channel, 0, _fadeoutCallback);
                }
            }
        }
    }
}
