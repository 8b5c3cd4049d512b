/*
 * Keeps achievement unlock state locally. The list of unlocked codes is loaded lazily from a
 * storage file through StorageManager and PersistenceManager, and the whole list is rewritten
 * after each change. The catalogue of codes comes from AchievementManager.GetAchievementList in
 * Init, and ListAchievements merges the catalogue with the unlock list. Each newly unlocked code
 * is queued and shown one at a time as a popup that Update slides in from above, holds, and slides
 * out. Init must run before ListAchievements, UnlockAllAchievements or LockAchievement, which read
 * _achievements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using game.font;
using game.logger;
using game.persistence;
using game.storage;
using game.ui;

namespace game.manager
{
    public class LocalAchievementManager : IAchievementManager
    {
        static readonly Logger Logger = LogManager.GetLogger(typeof(LocalAchievementManager));

        Dictionary<string, bool> _achievements = null;
        /// <summary>
        /// The capacity of 3 is only the initial size, and the queue grows as needed. A code is
        /// enqueued only on its first unlock through UnlockAchievement.
        /// </summary>
        private Queue<string> _queuedAchievements = new Queue<string>(3);

        /// <summary>
        /// Stays null until the first read of UnlockedAchievements, which loads it from storage.
        /// </summary>
        private List<string> _unlockedAchievements;

        /// <summary>
        /// Duration of each of the show, wait and hide phases, so one popup takes about 6 seconds.
        /// </summary>
        private float _animStepTime = 2000; // 2 sec
        private int _padding = 16;

        /// <summary>
        /// _displayingAchievement is true from dequeue until the hide phase ends. At most one of
        /// the show, wait and hide flags is true at a time, and Update checks them in that order.
        /// </summary>
        bool _displayingAchievement;
        UiItem _dummyContainer;
        AchievementItem _animationItem;
        int _animationTime;
        bool _animationShow;
        bool _animationWait;
        bool _animationHide;

        public bool Init()
        {
            Logger.Info("Initializing Default Achievement Manager");
            _achievements = AchievementManager.GetAchievementList();
            return true;
        }

        /// <summary>
        /// The popup container can only be created once UiComponent.Instance exists. Until then the
        /// animation phases and the dequeue still run from the flags alone.
        /// </summary>
        public void Update(int elapsedMilliseconds)
        {
            // init animation container
            if (_dummyContainer == null)
            {
                if (UiComponent.Instance != null)
                {
                    _dummyContainer = new UiItemImpl("dummy-achievement-container", 0, 0, 0, UiComponent.Instance.ScreenUiWidth, UiComponent.Instance.ScreenUiHeight, UiComponent.UiAtlas);
                }
            }

            // update animation container
            if (_dummyContainer != null)
            {
                // The container is resized every frame so that it keeps matching the current UI
                // screen size.
                _dummyContainer.Width = UiComponent.Instance.ScreenUiWidth;
                _dummyContainer.Height = UiComponent.Instance.ScreenUiHeight;
            }

            // update animation
            if (_animationShow)
            {
                // With _padding 16, the popup moves from Y = -48 to Y = 16. Example: at 1000 of
                // 2000 ms, Y = -48 + 64 × 0.5 = -16.
                float start = -_padding * 3;
                float end = _padding;
                // The first frame of the phase positions the item and shows the container. The
                // timer is incremented afterwards, so interpolation starts on the next frame.
                if (_animationTime == 0)
                {
                    Logger.Debug("Achievement popup appear init");
                    _animationItem.X = _padding;
                    _animationItem.Y = (int)start;
                    UiComponent.Instance.ShowFrontComponent(_dummyContainer);
                }
                else if (_animationTime >= _animStepTime)
                {
                    // The item snaps to its end position to absorb any overshoot and the timer is
                    // reset. Because the += below still runs, the wait phase begins with this
                    // frame's elapsed time, and its zero-time branch runs only when that value is
                    // 0.
                    Logger.Debug("Achievement popup appear done");
                    _animationItem.Y = (int)end;
                    _animationTime = 0;
                    _animationShow = false;
                    _animationWait = true;
                }
                else
                {
                    // The float timer ratio is truncated to an int pixel position, so the movement
                    // proceeds in whole-pixel steps.
                    _animationItem.Y = (int)(start + (end - start) * (_animationTime / _animStepTime));
                }

                _animationTime += elapsedMilliseconds;
            }
            else if (_animationWait)
            {
                if (_animationTime == 0)
                {
                    Logger.Debug("Achievement popup wait init");
                }
                else if (_animationTime >= _animStepTime)
                {
                    Logger.Debug("Achievement popup wait done");
                    _animationTime = 0;
                    _animationWait = false;
                    _animationHide = true;
                }

                _animationTime += elapsedMilliseconds;
            }
            else if (_animationHide)
            {
                // This phase mirrors the show phase in reverse, moving from Y = 16 back to Y =
                // -48.
                float start = _padding;
                float end = -_padding * 3;
                if (_animationTime == 0)
                {
                    Logger.Debug("Achievement popup hide init");
                    _animationItem.Y = (int)start;
                }
                else if (_animationTime >= _animStepTime)
                {
                    Logger.Debug("Achievement popup hide done");
                    _animationTime = 0;
                    _animationHide = false;
                    // Hiding the front component and clearing the flag lets the next queued code
                    // be dequeued on a later idle frame.
                    UiComponent.Instance.HideFrontComponent();
                    _displayingAchievement = false;
                }
                else
                {
                    _animationItem.Y = (int)(start + (end - start) * (_animationTime / _animStepTime));
                }

                _animationTime += elapsedMilliseconds;
            }
            else
            {
                // At most one code is dequeued per frame, and only when no popup phase is running.
                if (_queuedAchievements.Count > 0 && !_displayingAchievement)
                {
                    Logger.Debug("Dequeuing achievement");
                    _displayingAchievement = true;
                    DisplayAchievementPopup(_queuedAchievements.Dequeue());
                }
            }
        }

        /// <summary>
        /// Reports success without showing anything.
        /// </summary>
        public bool DisplayScreen()
        {
            return true;
        }



        // list achievements from code list keys and assign booleans from unlock list
        public Dictionary<string, bool> ListAchievements()
        {
            // update achievements
            foreach (var key in _achievements.Keys.ToList())
            {
                // Refreshes every catalogued key from the unlock list. Unlocked codes that are not
                // in the catalogue do not appear in the result. The returned dictionary is the
                // internal instance itself.
                _achievements[key] = UnlockedAchievements.Contains(key);
            }

            return _achievements;
        }

        // claim an achievement
        public bool UnlockAchievement(string code)
        {
            // Does not check that the code is in the catalogue, and returns true only the first
            // time a code is unlocked.
            Logger.Info("Claiming achievement : {0}", code);

            // unlock it to database
            if (!UnlockedAchievements.Contains(code))
            {
                Logger.Info("> Unlocking achievement");

                UnlockedAchievements.Add(code);
                // Save happens before the popup is queued. A failed save is only logged, so the
                // method still returns true.
                Save();

                _queuedAchievements.Enqueue(code);

                return true;
            }

            Logger.Info("> Achievement already unlocked", code);
            return false;
        }

        // unlock every achievement
        public bool UnlockAllAchievements()
        {
            // unlock it to database
            foreach (var achievement in ListAchievements())
            {
                // Only catalogued codes that are currently locked are added. No popups are queued,
                // and unlocked codes outside the catalogue stay in the list.
                if (!achievement.Value)
                {
                    UnlockedAchievements.Add(achievement.Key);
                }
            }

            Save();

            return true;
        }

        // lock given achievement
        public bool LockAchievement(string code)
        {
            // lock it to database
            UnlockedAchievements.Remove(code);
            // List.Remove drops only the first occurrence. Writing _achievements[code] below
            // inserts an unknown code into the catalogue as a locked entry.
            Save();

            // lock it to collection
            _achievements[code] = false;

            return true;
        }

        /// <summary>
        /// Only the unlock list is cleared. Values in _achievements stay stale until the next
        /// ListAchievements, and any queued popups still play.
        /// </summary>
        public bool ResetAchievements()
        {
            // clear current collection
            UnlockedAchievements.Clear();

            //  clear unlocked achievements
            Save();

            return true;
        }

        /// <summary>
        /// Loads only once. After a failed read the list stays empty but non-null, so the read is
        /// not retried and the next Save writes only what is in memory.
        /// </summary>
        public List<string> UnlockedAchievements
        {
            get
            {
                if (_unlockedAchievements == null)
                {
                    _unlockedAchievements = new List<string>();

                    Tuple<Stream, Action>? lockStream = null;
                    try
                    {
                        // Read returns a stream together with a release action. The finally block
                        // invokes that action on every path, including the early return below.
                        lockStream = StorageManager.Instance.Read(GetRecordManagerPath(), true);
                        using (Stream sr = lockStream.Item1)
                        {
                            if (sr == null)
                            {
                                Logger.Error("Error while reading data");
                                return _unlockedAchievements;
                            }

                            // Data may be null, in which case the unlock list stays empty.
                            ListStringSerializable stringList = PersistenceManager.Deserialize<ListStringSerializable>(sr);
                            var list = stringList.Data;

                            if (list != null)
                            {
                                _unlockedAchievements.AddRange(list);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while loading watched video list");
                    }
                    finally
                    {
                        if (lockStream != null && lockStream.Item2 != null) lockStream.Item2();
                    }
                }

                return _unlockedAchievements;
            }
        }

        /// <summary>
        /// The list is serialized into memory first and then written to storage as one byte array.
        /// Errors are logged and swallowed, so callers never see a failed save.
        /// </summary>
        private void Save()
        {
            try
            {
                using MemoryStream sw = new MemoryStream();
                Logger.Debug("Serializing");
                var list = new ListStringSerializable();
                list.Data.AddRange(UnlockedAchievements);
                PersistenceManager.Serialize(sw, list);
                Logger.Debug("Serializing Done");
                var loadedData = sw.ToArray();
                StorageManager.Instance.WriteBytes(GetRecordManagerPath(), loadedData, true, "ach");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while serializing achievement list");
            }
        }

        private void DisplayAchievementPopup(string code)
        {
            Logger.Debug("Displaying achievement popup");

            // A new item is built for each popup, and the container below is emptied first so that
            // it holds only this item.
            _animationItem = new AchievementItem(null, "ach-popup", code, true, BitmapFontsManager.Instance.GetFont().UiHeight * 2, 160, false);
            _animationItem.ColorSet(UiItem.DarkGray, false);

            _dummyContainer.RemoveAllChildComponent();
            _dummyContainer.AddChildComponent(_animationItem);

            // Resetting the timer and raising the show flag lets Update run the first show frame
            // on its next call.
            _animationTime = 0;
            _animationShow = true;
        }

        public bool Exit()
        {
            // nothing to do
            return false;
        }

        /// <summary>
        /// Load and save both use this fixed name, so they always address the same record.
        /// </summary>
        public string GetRecordManagerPath()
        {
            return "a.dbx";
        }
    }
}
