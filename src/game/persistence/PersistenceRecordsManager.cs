/*
 * Captures and restores a save snapshot. SaveState reads the story counters, the current map's
 * settings and up to two music and two ambient channels into a SavePojo subtype, and RestoreState
 * writes them back. PrepareRestoreState silences sound, resets interactive objects and clears the
 * persistence manager's current state. RestoreState reloads the map by name before applying its
 * settings and restarting audio on top of it. Music and ambient entries use fixed slots 1 and 2 in
 * the same order on both sides.
 */
using Microsoft.Xna.Framework;
using game.actor;
using game.component;
using game.level;
using game.persistence.pojo;
using game.sound;
using game.story;
using game.util;
using LogManager = game.logger.LogManager;

namespace game.persistence
{
    internal static class PersistenceRecordsManager
    {
        private static readonly game.logger.Logger Logger =
            LogManager.GetLogger(typeof(PersistenceRecordsManager));

        internal static void PrepareRestoreState(IPersistenceManager persistenceManager)
        {
            Logger.Debug("Preparing restore state");

            SoundMusicComponent.Instance.StopAll(false); // Don't see the "snapback" when loading sounds
            InteractivesComponent.Instance.Reset();

            persistenceManager.ResetCurrentState();
        }

        internal static void RestoreState(SavePojo pojo)
        {
            Logger.Debug("Restoring state : {0}", pojo.Name);

            game.ui.LoadMenu.Logger.Info("Requesting loading of save item : {0}", pojo.Name);
            game.ui.LoadMenu.Logger.Info("- Map : {0}", pojo.Map);
            game.ui.LoadMenu.Logger.Info("- Time  : {0}", TimeUtil.FromUnixTimeMilliseconds(pojo.Date).ToString("F"));

            // Copied straight from the save; StoryId is null when SaveState ran with no current
            // story.
            StoryManager.Instance.CurrentStoryId = pojo.StoryId;
            StoryManager.Instance.GameId = pojo.GameId;
            StoryManager.Instance.TimePlayed = pojo.TimePlayed;

            LevelComponent.Instance.ResetCurrentMap();

            // Fade to black and restore
            ScreenFaderComponent.Instance.SetToBlack();
            LevelComponent.Instance.LoadLevel(pojo.Map, 0, 0, 0, 0, false, true); // No fade

            // Restore map
            Logger.Debug("Restoring map state");

            // A save without a MapPojo skips settings and audio, leaving the map as LoadLevel
            // produced it.
            if (pojo.MapPojo != null)
            {
                Map map = LevelComponent.Instance.CurrentMap;
                MapPojo mapPojo = pojo.MapPojo;

                // Settings are applied in one try block. An error is logged as a warning and the
                // rest of the restore, including audio, still runs; settings assigned before the
                // failing line stay applied.
                try
                {
                    Logger.Debug("Restoring map settings");

                    map.BackgroundColor = ColorUtil.ImportColor(mapPojo.BackgroundColor);

                    map.GlobalLightColor = ColorUtil.ImportColor(mapPojo.GlobalLightColor);
                    map.GlobalLightOn = mapPojo.GlobalLightOn;

                    // MapPojo stores edges, but Rectangle needs a size. Left 100, top 50, right
                    // 900 and bottom 650 build Rectangle(100, 50, 800, 600), whose Right and
                    // Bottom give back the saved 900 and 650.
                    map.CameraBoundaries = new Rectangle(mapPojo.CameraBoundariesLeft, mapPojo.CameraBoundariesTop,
                        mapPojo.CameraBoundariesRight - mapPojo.CameraBoundariesLeft,
                        mapPojo.CameraBoundariesBottom - mapPojo.CameraBoundariesTop);
                }
                catch (System.Exception e)
                {
                    Logger.Warn(e, "Error while reading map pojo : {0}", pojo.Map);
                }

                Logger.Debug("Restoring map music");

                // Slot 1 is played before slot 2, each in its own try, so an exception for one
                // entry only loses that track.
                foreach (var musicPojo in new[] {mapPojo.MusicPojo1, mapPojo.MusicPojo2})
                {
                    try
                    {
                        if (musicPojo != null)
                        {
                            var musicPlay = new MusicPlay
                            {
                                Music = SoundMusicComponent.Instance.GetMusic(musicPojo.Name),
                                Channel = musicPojo.Channel,
                                Loop = musicPojo.Loop,
                                Volume = musicPojo.Volume
                            };
                            SoundMusicComponent.Instance.Play(musicPlay);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.Warn(e, "Error while reading map pojo music : {0}", pojo.Map);
                    }
                }

                Logger.Debug("Restoring map ambient");

                foreach (var ambientPojo in new[] {mapPojo.AmbientPojo1, mapPojo.AmbientPojo2})
                {
                    try
                    {
                        if (ambientPojo != null)
                        {
                            var varAmbientPlay = new AmbientPlay
                            {
                                Ambient = SoundMusicComponent.Instance.GetAmbient(ambientPojo.Name),
                                Channel = ambientPojo.Channel,
                                Loop = ambientPojo.Loop,
                                MaxRadius = ambientPojo.MaxRadius,
                                MaxVolume = ambientPojo.MaxVolume,
                                MinRadius = ambientPojo.MinRadius
                            };
                            // The source id is looked up after LoadLevel. If no interactive object
                            // has that id, the ambient plays with no Source instead of failing.
                            if (ambientPojo.Source != null)
                            {
                                var interactiveObject =
                                    InteractivesComponent.Instance.GetInteractiveObject(ambientPojo.Source);
                                if (interactiveObject != null)
                                {
                                    varAmbientPlay.Source = interactiveObject.Actor;
                                }
                            }

                            SoundMusicComponent.Instance.Play(varAmbientPlay);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.Warn(e, "Error while reading map pojo ambients : {0}", pojo.Map);
                    }
                }
            }

            Logger.Debug("Restoring state done with data from {0}", pojo.Name);
        }

        /// <summary>
        /// T lets callers get their own SavePojo subtype back; only the SavePojo fields are filled
        /// here.
        /// </summary>
        internal static T SaveState<T>(string stateName) where T : SavePojo, new()
        {
            Logger.Info("Saving state : {0} ", stateName);
            Logger.Info("- Map : {0}", LevelComponent.Instance.CurrentMap.Name);
            Logger.Info("- Time : {0}", TimeUtil.FromUnixTimeMilliseconds(TimeUtil.ToUnixTimeMilliseconds()).ToString("F"));

            var savePojo = new T();
            savePojo.Name = stateName;
            // Unix time in milliseconds, read separately from the logged time; RestoreState turns
            // it back into a date with TimeUtil.FromUnixTimeMilliseconds for its log.
            savePojo.Date = TimeUtil.ToUnixTimeMilliseconds();

            savePojo.StoryId = StoryManager.Instance.CurrentStory?.Id;
            savePojo.GameId = StoryManager.Instance.GameId;
            savePojo.TimePlayed = StoryManager.Instance.TimePlayed;

            var currentMap = LevelComponent.Instance.CurrentMap;
            savePojo.Map = currentMap.Name;

            // Save map
            var mapPojo = new MapPojo();
            savePojo.MapPojo = mapPojo;
            mapPojo.Name = currentMap.Name;
            mapPojo.BackgroundColor = ColorUtil.ExportColor(currentMap.BackgroundColor);
            // The four edges are stored instead of position and size; RestoreState rebuilds width
            // and height from them.
            mapPojo.CameraBoundariesBottom = currentMap.CameraBoundaries.Bottom;
            mapPojo.CameraBoundariesLeft = currentMap.CameraBoundaries.Left;
            mapPojo.CameraBoundariesRight = currentMap.CameraBoundaries.Right;
            mapPojo.CameraBoundariesTop = currentMap.CameraBoundaries.Top;
            mapPojo.GlobalLightColor = ColorUtil.ExportColor(currentMap.GlobalLightColor);
            mapPojo.GlobalLightOn = currentMap.GlobalLightOn;

            // Music
            bool first = true;

            // first picks the slot: element 0 of this array goes to MusicPojo1 and element 1 to
            // MusicPojo2.
            foreach (var playingMusicPojo in new[]
                         {SoundMusicComponent.Instance.PlayingMusicChannel1, SoundMusicComponent.Instance.PlayingMusicChannel2})
            {
                if (playingMusicPojo != null)
                {
                    var musicPojo = new MusicPojo();
                    musicPojo.Name = playingMusicPojo.Music.Name;
                    musicPojo.Channel = playingMusicPojo.Channel;
                    musicPojo.Volume = playingMusicPojo.Volume;
                    musicPojo.Loop = playingMusicPojo.Loop;
                    if (first)
                    {
                        mapPojo.MusicPojo1 = musicPojo;
                    }
                    else
                    {
                        mapPojo.MusicPojo2 = musicPojo;
                    }
                }

                // Cleared after every element, even an empty channel, so channel 2 music always
                // lands in MusicPojo2. With only channel 2 playing, MusicPojo1 stays null and
                // restore plays just that one track.
                first = false;
            }

            // Ambients
            first = true;

            foreach (var playingAmbient in new[]
                         {SoundMusicComponent.Instance.PlayingAmbientChannel1, SoundMusicComponent.Instance.PlayingAmbientChannel2})
            {
                if (playingAmbient != null)
                {
                    // Don't sneak ambiants that don't loop since they stop anyway'
                    if (playingAmbient.Loop == -1)
                    {
                        var ambientPojo = new AmbientPojo();
                        ambientPojo.Channel = playingAmbient.Channel;
                        ambientPojo.Loop = playingAmbient.Loop;
                        ambientPojo.MaxRadius = playingAmbient.MaxRadius;
                        ambientPojo.MaxVolume = playingAmbient.MaxVolume;
                        ambientPojo.MinRadius = playingAmbient.MinRadius;

                        ambientPojo.Name = playingAmbient.Ambient.Name;
                        // The source is saved by its Id, or null when there is none, and
                        // RestoreState resolves it back through InteractivesComponent.
                        ambientPojo.Source = playingAmbient.Source?.Id;
                        if (first)
                        {
                            mapPojo.AmbientPojo1 = ambientPojo;
                        }
                        else
                        {
                            mapPojo.AmbientPojo2 = ambientPojo;
                        }
                    }
                }

                // Same slot rule as music: channel 2 goes to AmbientPojo2 even when channel 1 was
                // skipped.
                first = false;
            }

            return savePojo;
        }
    }
}
