/*
 * Builds one row of the achievements list as a ninepatch box holding an icon, a bold name and,
 * optionally, a description, colored pink when unlocked and gray when locked. Hovering the row
 * asks the owning AchievementScreen to select it; a row built without a screen instead opens the
 * achievement screen when clicked. The Selected setter recolors the row and plays a sound, and
 * Unlock relies on it to refresh the row.
 */
using game.font;
using game.input;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.manager;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class AchievementItem : Ninepatch
    {
        static readonly int _contentPadding = 2;
        static readonly int _iconHeight = 32;

        string _name;
        bool _selected;
        bool _unlocked;

        public AchievementItem(AchievementScreen screen, string id, string name, bool unlocked, int contentHeight, int width, bool displayDesc) : base(id, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 1, width, 0, false)
        {
            _name = name;
            // Height wraps the content plus padding on both sides and the ninepatch insets; e.g.
            // contentHeight 30 with insets of 3 gives 30 + 4 + 6 = 40.
            Height = contentHeight + _contentPadding * 2 + base.NinepatchData.InsetBottom + base.NinepatchData.InsetTop;
            _unlocked = unlocked;
            ColorSet(_unlocked ? Pink : Color.Gray, false);

            Image image = new Image("icon-" + _name, TextureManager.Instance.GetTexture($"ui_{_name}{(_unlocked ? "" : "_off")}"), 0, 0, 0, contentHeight, contentHeight);
            AddChildComponent(image);

            // Text width is the row width minus both insets, a 32 px icon allowance and six
            // paddings (12 px).
            int loadTextWidth = Width - (NinepatchData.InsetLeft + _iconHeight + (_contentPadding * 6) + NinepatchData.InsetRight);
            var nameText = new BitmapText("name-" + _name, BitmapFontsManager.Instance.GetBoldFont(), TextManager.Instance.GetText($"{_name}.aname"), 0, 0, 0, loadTextWidth, contentHeight);

            AddChildComponent(nameText);

            // The description is built even when displayDesc is false, but it is only attached
            // when displayDesc is true.
            var desc = new BitmapText("desc-" + _name, BitmapFontsManager.Instance.GetFont(), TextManager.Instance.GetText($"{_name}.desc"), 0, 0, 0, loadTextWidth, contentHeight);
            desc.ColorSet(Color.LightGray, false);
            if (displayDesc)
            {
                AddChildComponent(desc);
            }

            image.X = _contentPadding;
            image.Y = _contentPadding;
            // Y grows upward here, as AchievementScreen stacks rows by subtracting from Y, so
            // placing the description one text height below the name's Y puts it under the name.
            nameText.X = image.X + image.Width + (_contentPadding * 2);
            nameText.Y = contentHeight - BitmapFontsManager.Instance.GetFont().UiHeight + _contentPadding;
            desc.X = nameText.X;
            desc.Y = nameText.Y - nameText.GetTextHeight();

            UpdateGeometry();

            this.MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt =>
                {
                    if (screen != null)
                    {
                        screen.SelectItem(this, false);
                    }
                },
                MouseClickedAction = evnt =>
                {
                    if (screen == null)
                    {
                        UiComponent.Instance.ShowAchievementScreen(delegate
                        {
                            UiComponent.Instance.HideCurrentComponent();
                        });
                    }
                }
            };
        }


        public bool Selected
        {
            get => _selected;
            set
            {
                // Only a real change recolors the row and plays the switch sound, so assigning the
                // same value again is silent.
                if (_selected != value)
                {
                    _selected = value;
                    if (_selected)
                    {
                        ColorSet(Blue2, false);
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
                    }
                    else
                    {
                        ColorSet(_unlocked ? Pink : Color.Gray, false);
                    }
                }
            }
        }

        public void Unlock()
        {
            AchievementManager.Instance.UnlockAchievement(_name);
            _unlocked = true;
            // Toggling false then true forces the setter to run even if the row was already
            // selected, which repaints it and plays the sound; the row ends selected and turns
            // pink once deselected.
            Selected = false;
            Selected = true;
        }
    }
}
