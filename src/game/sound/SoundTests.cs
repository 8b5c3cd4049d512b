/*
 * Manual routines that drive SoundMusicComponent with named assets: play one track once with an
 * optional 5 s fade-in, play a looping track and stop it 5 s later with an optional 3 s fade-out,
 * and chain a second track onto the first after 15 s. They need Initialize and LoadContent to have
 * run, because the music calls fail without a player. Mixed-case names work because lookups
 * lower-case them.
 */
using game.logger;
using game.timer;

namespace game.sound
{
    public class SoundTests
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundTests));

        public static void Test()
        {
        }

        public static void Test3Dsound()
        {

            // Only fetches the sound; nothing is played.
            SoundFx sound = SoundMusicComponent.Instance.GetSound("mine beep");
        }

        public static void TestSimpleMusicPlay(bool fadeIn = false)
        {
            Logger.Info("START");
            Music music = SoundMusicComponent.Instance.GetMusic("Elevator Loop 01");
            MusicPlay musicPlay = new MusicPlay();
            musicPlay.Music = music;
            musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
            musicPlay.Loop = false;
            musicPlay.Volume = 0.3f;
            musicPlay.Paused = false;

            // A fade-in of 5000 ms is requested only when fadeIn is true; the finish callback just
            // logs.
            SoundMusicComponent.Instance.Play(musicPlay, fadeIn ? 5000 : 0, () =>
            {
                Logger.Debug("finishing");
            });
        }

        public static void TestSimpleMusicStop(bool fadeout = false)
        {
            Logger.Info("START");

            Music nextMusic = SoundMusicComponent.Instance.GetMusic("Malone");
            MusicPlay nextMusicPlay = new MusicPlay();
            nextMusicPlay.Music = nextMusic;
            nextMusicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
            nextMusicPlay.Loop = true;
            nextMusicPlay.Volume = 1f;
            nextMusicPlay.Paused = false;

            SoundMusicComponent.Instance.Play(nextMusicPlay, SoundMusicComponent.DEFAULT_FADE_IN, () =>
            {
                Logger.Debug("Playing callback");    
            });

            // The stop is scheduled through the timer 5000 ms after the play request, with a 3000
            // ms fade-out when fadeout is true.
            TimerComponent.Instance.AddTimedCallback(5000, () =>
            {
                Logger.Debug("Requesting stop now");
                SoundMusicComponent.Instance.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1, fadeout ? 3000 : 0, () =>
                {
                    Logger.Debug("Stopped callback");
                });
            });
        }

        public static void TestChainMusic()
        {
            Logger.Info("START");
            Music music = SoundMusicComponent.Instance.GetMusic("Elevator Loop 01");
            MusicPlay musicPlay = new MusicPlay();
            musicPlay.Music = music;
            musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
            musicPlay.Loop = true;
            musicPlay.Volume = 1f;
            musicPlay.Paused = false;

            SoundMusicComponent.Instance.Play(musicPlay, 0, () =>
            {
                Logger.Debug("finishing first call");
            });
            
            TimerComponent.Instance.AddTimedCallback(15000, () =>
            {
                Logger.Debug("requesting chain");
                // The same MusicPlay instance is reused with only Music swapped, so channel,
                // volume and loop carry over into the chained request.
                musicPlay.Music = SoundMusicComponent.Instance.GetMusic("Elevator Loop 02");
                
                SoundMusicComponent.Instance.ChainMusic(musicPlay, () =>
                {
                    Logger.Debug("finishing first call");
                });
            });
        }
    }
}
