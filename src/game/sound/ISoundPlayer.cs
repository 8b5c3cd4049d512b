using System;
using System.Collections.Generic;
using game.sprite;

namespace game.sound
{
    public interface ISoundPlayer
    {
        void Initialize();

        void Update(Microsoft.Xna.Framework.GameTime gameTime);

        void Reset();

        void StopAll(bool fadeOut);

        void LoadSounds(ICollection<string> ids);

        void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null);

        void Stop(SoundFx sound, Sprite source);

        void Stop(Sprite source);

        void Pause(Sprite source);

        bool IsSoundPlayingForSprite(SoundFx sound, Sprite source);

        bool IsSoundChannelPlaying(string channel);

        void StopSound(string channel);

        void StopAllSounds();

        void PauseStopAllSounds();

        void PauseStartAllSounds();

        void PreventSoundPlaying(SoundFx sound, string source, bool clear);

        void ClearPreventSounds();

        void ClearUnusedSounds();

        void UpdateSoundVolume();

        void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null);

        void ChainMusic(MusicPlay musicPlay, Action finishedCallback);

        void StopMusic(string channel, int fadeOutTime = 0, Action callback = null);

        void PauseMusic(string channel);

        void ResumeMusic(string channel);

        bool IsMusicChannelPlaying(string channel);

        void UpdateMusicVolume();

        void Play(AmbientPlay ambient, Action finishedCallback);

        void Stop(AmbientPlay ambientPlay, bool fadeout = true);
    }
}
