/*
 * Shows a logo image centered on its parent for a fixed time and then moves on. The logo texture
 * is loaded from the content atlas folder and wrapped in a texture atlas of its own. Display
 * forces the UI scale to 1 and Hide restores the default scale. Update fills the parent, centers
 * the image and counts time. After more than 2000 ms it runs CloseCallback, or opens the in-game
 * menu when none is set.
 */
using System;
using game.common;
using game.texture;
using Microsoft.Xna.Framework.Graphics;

namespace game.ui
{

    public class SplashScreen : UiItem
    {
        private static readonly int DefaultZ = 1;

        private readonly Image _image;

        private Action _closeCallback;

        private int _timeDisplayed;

        private String _logoFile = "logos";

        /** Time to be displayed : 2 seconds */
        private readonly int _timer = 2000;

        public SplashScreen() : base("splash-container", 0, 0, DefaultZ, 1000, 1000)
        {
            Visible = false;
            var texture2D = UiComponent.Instance.Game.Content.Load<Texture2D>(string.Format("{0}/atlas/{1}", SettingsGlobal.ContentDirectory , _logoFile));
            var textureAtlas = new game.texture.TextureAtlas("logos", "logos", texture2D);
            var texture = new game.texture.Texture("logos", textureAtlas);

            _image = new Image("logos", texture, 0, 0, 0);
            AddChildComponent(_image);
        }

        public override void Display()
        {
            UiComponent.Instance.ForceScale(1);
            _image.Scale = 1;
            // Update(0) lays out the container and the image before the base display runs, without
            // advancing the timer.
            Update(0);
            base.Display();
            Inputable = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;

            _image.X = (Width - _image.Width) / 2;
            _image.Y = (Height - _image.Height) / 2;

            _timeDisplayed += elapsedMilliseconds;
            if (_timeDisplayed > _timer)
            {
                // The counter resets, so while the splash stays shown the close action repeats
                // each time another 2000 ms are exceeded.
                _timeDisplayed = 0;
                if (_closeCallback != null)
                {
                    _closeCallback();
                }
                else
                {
                    UiComponent.Instance.ShowInGameMenu();
                }
            }

            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            Inputable = false;
            base.Hide();
            UiComponent.Instance.SetDefaultScale();
        }

        public Action CloseCallback { get => _closeCallback; set => _closeCallback = value; }
        public override game.texture.TextureAtlas TextureAtlas => _image.TextureAtlas;
    }
}
