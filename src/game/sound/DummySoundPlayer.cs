/*
 * An ISoundPlayer that plays nothing; SoundMusicComponent creates it instead of the FMOD player
 * when DISABLED is set. Every query returns false and most methods do nothing. Each method that
 * takes a completion callback still schedules it on TimerComponent after a fixed delay: 500 ms for
 * sound effects, 2000 ms for playing or chaining music, and 100 ms for stopping music and playing
 * ambients. Callers that wait for a finish callback therefore keep going without audio.
 */
using System;
using System.Collections.Generic;
using game.sprite;
using game.timer;

namespace game.sound
{
    public class DummySoundPlayer : ISoundPlayer
    {
        public void Initialize()
        {
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
        }

        public void Reset()
        {
        }

        public void StopAll(bool fadeOut)
        {
        }

        public void LoadSounds(ICollection<string> ids)
        {
        }

        public void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
        {
            // The callback fires after 500 ms whatever loopCount is; with no callback, nothing is
            // scheduled.
            if (finishedCallback != null)
            {
                TimerComponent.Instance.AddTimedCallback(500, finishedCallback);
            }
        }

        public void Stop(SoundFx sound, Sprite source)
        {
        }

        public void Stop(Sprite source)
        {
        }

        public void Pause(Sprite source)
        {
        }

        public bool IsSoundPlayingForSprite(SoundFx sound, Sprite source)
        {
            // Always false, so callers never see a sound as playing.
            return false;
        }

        public bool IsSoundChannelPlaying(string channel)
        {
            return false;
        }

        public void StopSound(string channel)
        {
        }

        public void StopAllSounds()
        {
        }

        public void PauseStopAllSounds()
        {
        }

        public void PauseStartAllSounds()
        {
        }

        public void PreventSoundPlaying(SoundFx sound, string source, bool clear)
        {
        }

        public void ClearPreventSounds()
        {
        }

        public void ClearUnusedSounds()
        {
        }

        public void UpdateSoundVolume()
        {
        }

        public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
        {
            if (finishedCallback != null)
            {
                // The callback fires after a fixed 2000 ms; fadeInTime is ignored.
                TimerComponent.Instance.AddTimedCallback(2000, finishedCallback);
            }
        }

        public void ChainMusic(MusicPlay musicPlay, Action finishedCallback)
        {
            if (finishedCallback != null)
            {
                TimerComponent.Instance.AddTimedCallback(2000, finishedCallback);
            }
        }

        public void StopMusic(string channel, int fadeOutTime = 0, Action callback = null)
        {
            if (callback != null)
            {
                // The stop callback fires after 100 ms; fadeOutTime is ignored.
                TimerComponent.Instance.AddTimedCallback(100, callback);
            }
        }

        public void PauseMusic(string channel)
        {
        }

        public void ResumeMusic(string channel)
        {
        }

        public bool IsMusicChannelPlaying(string channel)
        {
            // Always false, so no music channel ever reads as busy.
            return false;
        }

        public void UpdateMusicVolume()
        {
        }

        public void Play(AmbientPlay ambient, Action finishedCallback)
        {
            if (finishedCallback != null)
            {
                // The ambient finish callback fires after 100 ms.
                TimerComponent.Instance.AddTimedCallback(100, finishedCallback);
            }
        }

        public void Stop(AmbientPlay ambientPlay, bool fadeout = true)
        {
        }
    }
}
