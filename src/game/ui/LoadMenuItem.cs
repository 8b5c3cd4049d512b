/*
 * Builds one selectable row of the load menu from a saved-game record: a bordered box with two
 * text lines, the map name with its list position and the save time. Hovering asks the owning menu
 * to select the row, and the Selected property recolours it. Clicking runs Load, which fades the
 * screen, disables menu input and restores the named save once the game has quit.
 */
using game.component;
using game.input;
using game.sprite;
using game.ninepatch;
using game.persistence;
using game.persistence.pojo;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.util;

using MonoGame.Framework.Utilities;

using System;

using Microsoft.Xna.Framework;

namespace game.ui
{
    public class LoadMenuItem : Ninepatch
    {
        private static readonly int ContentPadding = 2;
        
        private readonly LoadMenu _loadMenu;
        private readonly Label _nameLabel;
        private readonly Label _timeLabel;

        private string _stateName;
        private string _mapName;
        private DateTime _date;
        private bool _selected;

        public LoadMenuItem(LoadMenu loadMenu, SavePojo savepojo, int index) : base("load-item-" + savepojo.Name, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 0, loadMenu.LoadNinepatch.ContentItem.Width, 20, false)
        {
            _loadMenu = loadMenu;

            _stateName = savepojo.Name;
            _mapName = savepojo.Map;
            _date = TimeUtil.FromUnixTimeMilliseconds(savepojo.Date);

            // Two text lines, each one font line plus padding: a UiHeight of 8 gives (8 + 2) * 2 =
            // 20. Set after the base call, so it replaces the 20 passed there.
            Height = (_loadMenu.SimpleFont.UiHeight + ContentPadding) * 2;

            ColorSet(UiItem.Pink, false);

            // Create the name label
            string displayName = string.Format("{0}. {1}", index, TextManager.Instance.GetText(_mapName));
            // The leading spaces shift the time text right. The date comes from the save's Unix
            // milliseconds and uses the default DateTime format.
            string timeName = string.Format("     {0}", _date.ToString());

            _timeLabel = new(_stateName + "-time-text", _loadMenu.SimpleFont, timeName, ContentPadding, 0, 0);
            _timeLabel.ColorSet(Color.Black);
            AddChildComponent(_timeLabel);

            // Placed one font line past the time label's Y so the two lines do not overlap; an
            // index of 3 shows as "3. " followed by the map's text.
            _nameLabel = new(_stateName + "-item-text", _loadMenu.SimpleFont, displayName, ContentPadding, _timeLabel.Y + _loadMenu.SimpleFont.UiHeight, 0);
            AddChildComponent(_nameLabel);

            // Update
            UpdateGeometry(0);

            // Define the mouse listener for the whole object
            MouseListener = new MouseAdapter()
            {
                MouseEnteredAction = delegate (MouseEvent evnt)
                {
                    // Set the item selected on the whole screen
                    _loadMenu.SelectItem(this, false);
                },

                MouseClickedAction = delegate (MouseEvent evnt)
                {
                    // Load is virtual, so a subclass override runs here instead.
                    Load();
                }
            };
        }

        /// <summary>
        /// Order matters: menu input is disabled before the fade timer fires, so no further clicks
        /// reach the menu. The save named by _stateName is restored only inside QuitGame's
        /// completion callback, which runs after the fade timer elapses.
        /// </summary>
        public virtual void Load()
        {
            LoadMenu.Logger.Info("Selected save item : {0}", _stateName);
            LoadMenu.Logger.Info("- Map : {0}", _mapName);
            LoadMenu.Logger.Info("- Time  : {0}", _date.ToString("F"));

            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_accept"));

            // Fade out the screen
            ScreenFaderComponent.Instance.StartFadeIn(1);

            // Remove the listener
            _loadMenu.Inputable = false;

            // Add a callback to execute the main action after the fade in completion
            TimerComponent.Instance.AddTimedCallback(UiComponent.FadeTimer, 1, true, true,
            delegate ()
            {
                UiComponent.Instance.QuitGame(null, delegate ()
                    {
                        // Restore the state
                        PersistenceManager.Instance.RestoreState(_stateName);
                    });
            });

            // Then freeze the game
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);

            // Hide the current component, so we won't have event on the item
            UiComponent.Instance.HideCurrentComponent();
        }
        
        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                // Only a real change recolours the box and plays the switch sound, so assigning
                // the same value again stays silent. Pink matches the colour set in the
                // constructor.
                if (_selected != value)
                {
                    _selected = value;

                    if (_selected)
                    {
                        ColorSet(UiItem.Blue2, false);

                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
                    }
                    else
                    {
                        ColorSet(UiItem.Pink, false);
                    }
                }
            }
        }

        public LoadMenu LoadMenu => _loadMenu;

        public string StateName => _stateName;
    }
}
