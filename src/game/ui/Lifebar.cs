/*
 * A hero health bar: a nine-patch container with an opaque gauge inside its insets. Each Update
 * reads the hero's Health, takes it as a fraction of 100, and moves the gauge width toward that
 * target. Below a set health level the container blinks between red and white. InstantLifebar sets
 * the width at once, with no animation.
 */
using game.actor;
using game.component;
using game.ninepatch;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class Lifebar : UiItem
    {
        /// <summary>
        /// Milliseconds between one-pixel width steps.
        /// </summary>
        private static int _lifebarOffsetTime = 30;
        /// <summary>
        /// Milliseconds per half-cycle of the low-health blink.
        /// </summary>
        private static int _lifebarBlinkTime = 300;

        private readonly Ninepatch _container;
        private readonly int _lifeGaugeWidth;
        private readonly Ninepatch _lifebarOpaque;
        private int _lifebarWidth;
        private int _targetLifebarWidth;
        private int _lifebarTimer;
        private int _lifebarBlinkTimer;
        private bool _lifebarBlinking;
        private bool _lifebarBlinkingRed;

        public Lifebar(int lifebarContainerWidth) : 
            base("lifebar", 0, 0, 0, lifebarContainerWidth, 
                TextureManager.Instance.GetTexture("ui_lifebar_container").Height)
        {
            NinepatchData ninepatchContainer =
                NinepatchManager.Instance.GetNinepatchData("ui_lifebar_container");
            _container = new Ninepatch("lifebar-container", ninepatchContainer,
                0, 0, 0, lifebarContainerWidth, TextureManager.Instance.GetTexture("ui_lifebar_container").Height);
            AddChildComponent(_container);
            // The gauge fills the container less its left and right insets.
            _lifeGaugeWidth = lifebarContainerWidth - ninepatchContainer.InsetLeft - ninepatchContainer.InsetRight;
            _lifebarWidth = _lifeGaugeWidth;
            int x = ninepatchContainer.InsetLeft;
            int y = ninepatchContainer.InsetBottom;
            NinepatchData ninepatchLifebar =
                NinepatchManager.Instance.GetNinepatchData("ui_lifebar_gauge");
            _lifebarOpaque = new Ninepatch("lifebar-opaque-gauge", ninepatchLifebar,
                x, y, 0, _lifeGaugeWidth, _container.ContentItem.Height);
            AddChildComponent(_lifebarOpaque);
        }

        public override void Update(int elapsedMilliseconds)
        {
            Hero hero = InteractivesComponent.Instance.GetHero();
            if (hero != null)
            {
                // Health is read as out of 100. With Health 75 and a 180-pixel gauge, the target
                // is 135. Negative health clamps to zero.
                int targetWidth = (int) (((float) hero.Health / 100f) * _lifeGaugeWidth);
                if (targetWidth < 0)
                    targetWidth = 0;
                _targetLifebarWidth = targetWidth;
            }

            if (_targetLifebarWidth != _lifebarWidth)
            {
                // When the timer has run out, one step is taken and the timer is raised by 30 ms.
                // Otherwise the frame's elapsed time is taken off. Growth is one pixel per step,
                // and a shrink jumps straight to the target.
                if (_lifebarTimer <= 0)
                { 
                    while (_lifebarTimer <= 0)
                    {
                        if (_targetLifebarWidth > _lifebarWidth)
                            _lifebarOpaque.Width = _lifebarWidth++;
                        else
                        {
                            _lifebarWidth = _targetLifebarWidth;
                            _lifebarOpaque.Width = _targetLifebarWidth;
                        }
                        _lifebarTimer += _lifebarOffsetTime;
                    }
                }
                else
                {
                    _lifebarTimer -= elapsedMilliseconds;
                }
            }
            if (hero != null)
            {
                // Above 20 health the blink stops and the container goes back to white. At 20 or
                // below the blink starts.
                if (hero.Health > 20)
                {
                    if (_lifebarBlinking)
                    {
                        _container.ColorSet(Color.White, false);
                        _lifebarBlinking = false;
                    }
                }
                else
                {
                    if (!_lifebarBlinking)
                        _lifebarBlinking = true;
                }

                if (_lifebarBlinking)
                {
                    _lifebarBlinkTimer -= elapsedMilliseconds;
                    // Every 300 ms the container colour switches between red and white.
                    if (_lifebarBlinkTimer < 0)
                    {
                        _lifebarBlinkTimer += _lifebarBlinkTime;
                        if (_lifebarBlinkingRed)
                        {
                            _container.ColorSet(Color.White, false);
                            _lifebarBlinkingRed = false;
                        }
                        else
                        {
                            _container.ColorSet(Color.Red, false);
                            _lifebarBlinkingRed = true;
                        }
                    }
                }
            }
            
            base.Update(elapsedMilliseconds);
        }


        /// <summary>
        /// Snaps the gauge and the stored width to the current health, so no animation follows, for
        /// example when the bar is first shown.
        /// </summary>
        public void InstantLifebar()
        {
            Hero hero = InteractivesComponent.Instance.GetHero();
            if (hero != null)
            {
                int targetWidth = (int) (((float) hero.Health / 100f) * _lifeGaugeWidth);
                if (targetWidth < 0)
                    targetWidth = 0;
                _targetLifebarWidth = targetWidth;
                _lifebarWidth = targetWidth;
                _lifebarOpaque.Width = targetWidth;
            }
        }

        public override TextureAtlas TextureAtlas
        {
            get { return _container.TextureAtlas; }
        }
    }
}
