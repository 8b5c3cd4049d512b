/*
 * Plays slideshow cutscenes by id. Initialize fills a table keyed by lowercase name from the media
 * descriptor. PlayCutscene marks the id as watched, freezes the game, hides the HUD, loads the
 * slides' textures, and starts the slideshow and its music. The slideshow calls EndOfSlideshow
 * when it finishes, which reverses those steps and runs the caller's callback. Unknown ids still
 * get the callback after a short delay.
 */
using game.common;
using game.logger;
using game.sound;
using game.storage;
using game.texture;
using game.timer;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using xml = game.xml;
using static game.util.MathUtils;

namespace game.video
{
    public class SlideshowCutscenePlayer : CutscenePlayer
    {
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(SlideshowCutscenePlayer));

        /// <summary>
        /// Keyed by lowercase slideshow name; lookups lowercase the requested id the same way.
        /// </summary>
        private Dictionary<string, Slideshow> _slideshows;
        private Action _slideshowCallback;
        private Slideshow _slideshow;

        public SlideshowCutscenePlayer()
        {
            _slideshows = new Dictionary<string, Slideshow>();
        }

        public override void Initialize()
        {
            base.Initialize();
            new SlideshowParser().Parse(_slideshows);
        }

        /// <summary>
        /// Only logs a warning.
        /// </summary>
        public override void Resize(Microsoft.Xna.Framework.Rectangle windowRectangle)
        {
            Logger.Warn("Not Implemented");
        }

        public override void Reset()
        {
            Logger.Warn("Not Implemented");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if(_slideshow != null)
            {
                // Driven by the game timer rather than the passed gameTime. After the show ends
                // this reference stays set, but Slideshow.Update does nothing once the show has
                // stopped running.
                _slideshow.Update(GameTimer.ElapsedMilliseconds);
            }
        }

        public override bool PlayCutscene(string id, Action callback)
        {
            try
            {
                Slideshow slideshow = GetSlideshow(id);

                if (slideshow != null)
                {
                    CutsceneComponent.Instance.SetVideoWatched(id);
                    PlaySlideshow(slideshow, callback); // plays asynchronous
                    return true;
                }

                Logger.Warn("No slideshow found with id {0}", id);

            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play slideshow");
            }

            // Reached when the id is unknown or playback threw. The caller still sees playing,
            // EndOfSlideshow runs after 500 ms and invokes the callback, and the false return
            // reports the failure.
            IsPlaying = true;
            _slideshowCallback = callback;

            // simulate a successful playing
            TimerComponent.Instance.AddTimedCallback(500, () => EndOfSlideshow());
            return false;
        }

        public Slideshow GetSlideshow(string name)
        {
            // A null name returns null instead of throwing.
            if (name != null && _slideshows.TryGetValue(name.ToLowerInvariant(), out Slideshow slideShow))
            {
                return slideShow;
            }
            else return null;
        }

        private void PlaySlideshow(Slideshow slideshow, Action callback)
        {
            _slideshow = slideshow;
            _slideshowCallback = callback;
            IsPlaying = true;

            // freeze game
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_DIALOG);

            // hide HUD
            UiComponent.Instance.HideHud();

            Logger.Debug("Loading slideshow atlases textures ...");

            // Distinct loads an atlas shared by several slides only once. The loaded texture is
            // stored on the atlas itself.
            slideshow.Slides.Select(slide => slide.TextureAtlas).Where(atlas => atlas != null).Distinct().ToList().ForEach(atlas => atlas.Texture = TextureManager.Instance.LoadTexture(atlas));

            // UVs are computed after the atlases are loaded, once per distinct texture.
            slideshow.Slides.Select(slide => slide.Texture).Where(texture => texture != null).Distinct().ToList().ForEach(texture => texture.ComputeUVs());

            Logger.Debug("Loaded slideshow atlases textures");

            Logger.Debug("displaying slideshow");

            slideshow.Start();

            // Audio
            if (SoundMusicComponent.Instance.PlayMusic)
            {
                MusicPlay musicPlay = new MusicPlay();
                musicPlay.Music = new Music(slideshow.Audio, null, slideshow.Audio, CutsceneComponent.FOLDER_SLIDESHOW);
                musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
                musicPlay.Loop = true;
                musicPlay.Volume = 1;
                musicPlay.Paused = false;
                SoundMusicComponent.Instance.StopAll(false);
                SoundMusicComponent.Instance.Play(musicPlay);
            }

        }

        public override bool Abort()
        {
            // Only sets the flag, so the slideshow ends on its next Update. A slideshow must have
            // been played before this is called.
            _slideshow.EndFlag = true;
            return true;
        }

        public void EndOfSlideshow()
        {
            // cancel audio
            SoundMusicComponent.Instance.StopAll(false);

            Logger.Debug("Removing slideshow atlases textures ...");
            Logger.Debug("Removed slideshow atlases textures");

            IsPlaying = false;

            // remove slideshow
            UiComponent.Instance.HideCurrentComponent();

            // unfreeze game
            UiComponent.Instance.UnfreezeGame();

            // show HUD
            UiComponent.Instance.ShowHud();

            // Clears the timer's OnlyImportant mode before the callback runs.
            TimerComponent.Instance.OnlyImportant = false;

            // The callback runs last, after the game is unfrozen and the HUD is back.
            if (_slideshowCallback != null)
            {
                _slideshowCallback();
            }
        }
    }
}
