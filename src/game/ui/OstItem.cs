/*
 * Shows one clickable row of the soundtrack list: a tinted box with the one-based track number and
 * name, plus a ">" marker that is visible while the track plays. The owning OstScreen supplies the
 * font and the row width, and the row calls back into it on hover and on click. The colour follows
 * two flags: a selected row is Blue2, otherwise a playing row is Gray and an idle row is Pink, and
 * Play, Stop and the Selected setter each re-apply that rule.
 */
using game.input;
using game.ninepatch;
using game.sound;
using game.sprite;
using System;

namespace game.ui
{
    public class OstItem : Ninepatch
    {
        private static readonly int CONTENT_PADDING = 2;

        private string _musicName;
        private int _index;
        private Label _playLabel;
        private bool _selected;
        private bool _playing;

        /// <summary>
        /// Needs screen.ContentNinepatch and screen.SimpleFont to be built already, because the
        /// width comes from the content area and the height from the font.
        /// </summary>
        public OstItem(OstScreen screen, string musicName, int index)
            : base("ost-" + musicName, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 1, screen.ContentNinepatch.ContentItem.Width, 0)
        {
            _musicName = musicName;
            _index = index;
            // One text line, padding above and below, and the box's top and bottom insets; for
            // example a 10-pixel font with 3-pixel insets gives 10 + 4 + 6 = 20.
            Height = screen.SimpleFont.UiHeight + CONTENT_PADDING * 2 + NinepatchData.InsetBottom + NinepatchData.InsetTop;
            ColorSet(Pink);

            var label = new Label("label-" + musicName, screen.SimpleFont, (index + 1) + ". " + musicName);
            label.X = CONTENT_PADDING;
            label.Y = CONTENT_PADDING;
            AddChildComponent(label);

            _playLabel = new Label("play-" + musicName, screen.SimpleFont, ">");
            // Right-aligns the marker in the inner area: full width minus both side insets, minus
            // the marker's width and the padding.
            _playLabel.X = Width - NinepatchData.InsetLeft - NinepatchData.InsetRight - _playLabel.Width - CONTENT_PADDING;
            _playLabel.Y = CONTENT_PADDING;
            _playLabel.Visible = false;
            AddChildComponent(_playLabel);
            UpdateGeometry();

            // Hover selects with autoScroll false, so the list does not move under the pointer; a
            // click goes through PlayItem, which stops this track if it is already playing.
            MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt => screen.SelectItem(this, false),
                MouseClickedAction = evnt => screen.PlayItem(this, false)
            };
        }


        public void Play()
        {
            _playing = true;
            _playLabel.Visible = true;
            // A selected row keeps its Blue2 highlight, so the playing colour is applied only to
            // unselected rows; the Selected setter restores it on deselect.
            if (!_selected)
            {
                ColorSet(_playing ? Gray : Pink);
            }
        }

        public void Stop()
        {
            _playing = false;
            _playLabel.Visible = false;
            if (!_selected)
            {
                ColorSet(_playing ? Gray : Pink);
            }
        }

        public string MusicName
        {
            get
            {
                return _musicName;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
        }
        public bool Playing
        {
            get
            {
                return _playing;
            }
        }
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set 
            {
                // Reacting only to a real change keeps the switch sound from replaying when the
                // screen assigns the same value to every row.
                if (_selected != value)
                {
                    _selected = value;
                    if (_selected)
                    {
                        ColorSet(Blue2);
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound(SoundConstants.FX_UI_SWITCH_OPTIONS), null);
                    }
                    else
                    {
                        ColorSet(_playing ? Gray : Pink);
                    }
                }
            }
        }

    }
}
