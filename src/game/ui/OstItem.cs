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

        public void Play()
        {
            _playing = true;
            _playLabel.Visible = true;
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
