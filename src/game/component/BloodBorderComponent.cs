/*
 * Draws blood-stain textures in the four screen corners at three stacked levels. These fade in as
 * the hero's health drops below 60, 40 and 20, and fade out when it rises again. Initialize loads
 * one textured quad per level and corner, and Resize pins each quad to its corner in window units
 * divided by the display scale. Update moves each level's alpha towards its maximum or towards
 * zero and refills the batch with the visible levels. Draw blends that batch over the current
 * render target. The three alphas are the only animation state carried from frame to frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.actor;
using game.batch;
using game.common;
using game.effect;
using game.logger;
using game.manager;
using game.sprite;
using game.texture;
using game.timer;
using System;

namespace game.component
{
    public class BloodBorderComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BloodBorderComponent));
        /// <summary>
        /// The single instance is created lazily on first access to Instance.
        /// </summary>
        private static readonly Lazy<BloodBorderComponent> Lazy = new Lazy<BloodBorderComponent>(() => new BloodBorderComponent());
        public static BloodBorderComponent Instance => Lazy.Value;

        /// <summary>
        /// Peak opacity of every level; at ALPHA_SPEED per millisecond a level fades from 0 to 0.2
        /// in 1000 ms and back in the same time.
        /// </summary>
        private readonly float ALPHA_MAX = 0.2f;
        private readonly float ALPHA_SPEED = 0.0002f;

        /// <summary>
        /// The standard effect draws the corner textures with their vertex colours.
        /// </summary>
        private BaseEffect _effect;

        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;

        private Batches _batches;

        /// <summary>
        /// There are three sets of four corner quads; level 1 appears first as health falls, and
        /// each deeper level is added to the batch after it, so it lands on top.
        /// </summary>
        private Quad level1CornerTopLeftQuad;
        private Quad level1CornerTopRightQuad;
        private Quad level1CornerBottomLeftQuad;
        private Quad level1CornerBottomRightQuad;
        private Quad level2CornerTopLeftQuad;
        private Quad level2CornerTopRightQuad;
        private Quad level2CornerBottomLeftQuad;
        private Quad level2CornerBottomRightQuad;
        private Quad level3CornerTopLeftQuad;
        private Quad level3CornerTopRightQuad;
        private Quad level3CornerBottomLeftQuad;
        private Quad level3CornerBottomRightQuad;

        /// <summary>
        /// Current opacity of each level, kept between 0 and ALPHA_MAX by the clamps in Update.
        /// </summary>
        private float alpha1;
        private float alpha2;
        private float alpha3;

        // --------------------------------------------------
        // Init / Update / Draw / Release
        // --------------------------------------------------
        private BloodBorderComponent()
        {
        }

        public override void Initialize()
        {
            _effect = EffectManager.Instance.GetStandardEffect();
            _batches = new Batches("BloodBorderComponent", 4, 512, false, false, false);

            // Each quad takes its size from its texture, and Resize reads that size to align the
            // right and top corners.
            level1CornerBottomLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_left_01"));
            level1CornerBottomRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_right_01"));
            level1CornerTopLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_left_01"));
            level1CornerTopRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_right_01"));

            level2CornerBottomLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_left_02"));
            level2CornerBottomRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_right_02"));
            level2CornerTopLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_left_02"));
            level2CornerTopRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_right_02"));

            level3CornerBottomLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_left_03"));
            level3CornerBottomRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_down_right_03"));
            level3CornerTopLeftQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_left_03"));
            level3CornerTopRightQuad = new Quad(0, 0, 0, TextureManager.Instance.GetTexture("blood_damage_corner_up_right_03"));

            base.Initialize();
        }

        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);

            // Positions are in scaled units: a 1920x1080 window at scale 2 gives a 960x540 space,
            // which the projection below matches.
            var width = DisplayManager.Instance.WindowFrame.Width / DisplayManager.Instance.Scale;
            var height = DisplayManager.Instance.WindowFrame.Height / DisplayManager.Instance.Scale;

            Logger.Debug($"reshape to size {width}x{height}");
            // Y grows upward, so the bottom corners sit at Y 0 and the top corners at height minus
            // the quad height.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, width, 0, height, 0, 100000);

            // The bottom-left corner sits at the origin with no offset.
            level1CornerBottomLeftQuad.X = 0;
            level1CornerBottomLeftQuad.Y = 0;
            level1CornerBottomLeftQuad.ComputeVerticesPosition();
            // Right-side quads end flush with the right edge; in a width of 960, a 128-wide
            // texture starts at X 832.
            level1CornerBottomRightQuad.X = width - level1CornerBottomRightQuad.Width;
            level1CornerBottomRightQuad.Y = 0;
            level1CornerBottomRightQuad.ComputeVerticesPosition();
            level1CornerTopLeftQuad.X = 0;
            // Top-side quads end flush with the top edge in the same way.
            level1CornerTopLeftQuad.Y = height - level1CornerTopLeftQuad.Height;
            level1CornerTopLeftQuad.ComputeVerticesPosition();
            level1CornerTopRightQuad.X = width - level1CornerTopRightQuad.Width;
            level1CornerTopRightQuad.Y = height - level1CornerTopRightQuad.Height;
            level1CornerTopRightQuad.ComputeVerticesPosition();

            // Level 2 uses the same anchoring as level 1, so the layered stains line up in each
            // corner.
            level2CornerBottomLeftQuad.X = 0;
            level2CornerBottomLeftQuad.Y = 0;
            level2CornerBottomLeftQuad.ComputeVerticesPosition();
            level2CornerBottomRightQuad.X = width - level2CornerBottomRightQuad.Width;
            level2CornerBottomRightQuad.Y = 0;
            level2CornerBottomRightQuad.ComputeVerticesPosition();
            level2CornerTopLeftQuad.X = 0;
            level2CornerTopLeftQuad.Y = height - level2CornerTopLeftQuad.Height;
            level2CornerTopLeftQuad.ComputeVerticesPosition();
            level2CornerTopRightQuad.X = width - level2CornerTopRightQuad.Width;
            level2CornerTopRightQuad.Y = height - level2CornerTopRightQuad.Height;
            level2CornerTopRightQuad.ComputeVerticesPosition();

            // Level 3 is anchored the same way.
            level3CornerBottomLeftQuad.X = 0;
            level3CornerBottomLeftQuad.Y = 0;
            level3CornerBottomLeftQuad.ComputeVerticesPosition();
            level3CornerBottomRightQuad.X = width - level3CornerBottomRightQuad.Width;
            level3CornerBottomRightQuad.Y = 0;
            level3CornerBottomRightQuad.ComputeVerticesPosition();
            level3CornerTopLeftQuad.X = 0;
            level3CornerTopLeftQuad.Y = height - level3CornerTopLeftQuad.Height;
            level3CornerTopLeftQuad.ComputeVerticesPosition();
            level3CornerTopRightQuad.X = width - level3CornerTopRightQuad.Width;
            level3CornerTopRightQuad.Y = height - level3CornerTopRightQuad.Height;
            level3CornerTopRightQuad.ComputeVerticesPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Cleared first, so a frame without a hero adds nothing, and the alphas keep their
            // values until a hero is found again.
            _batches.Clear();

            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            Hero hero = InteractivesComponent.Instance.GetHero(false);
            if (hero != null)
            {
                // level 1
                if (hero.Health < 60)
                {
                    // The fade is time-based: at 16 ms per frame alpha grows by 0.0032 and reaches
                    // 0.2 after about 63 frames.
                    alpha1 += elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha1 > ALPHA_MAX)
                    {
                        alpha1 = ALPHA_MAX;
                    }
                }
                else
                {
                    // Fading out uses the same rate and clamps at zero.
                    alpha1 -= elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha1 < 0)
                    {
                        alpha1 = 0;
                    }
                }
                // Invisible levels are left out, so the batch holds no zero-alpha quads.
                if (alpha1 > 0)
                {
                    // A white vertex colour with the level's alpha changes only the opacity.
                    level1CornerBottomLeftQuad.SetVerticesColor(1, 1, 1, alpha1);
                    level1CornerBottomRightQuad.SetVerticesColor(1, 1, 1, alpha1);
                    level1CornerTopLeftQuad.SetVerticesColor(1, 1, 1, alpha1);
                    level1CornerTopRightQuad.SetVerticesColor(1, 1, 1, alpha1);

                    // The four corners of a level are added together, so a level always appears in
                    // full.
                    _batches.AddQuad(level1CornerTopLeftQuad, false);
                    _batches.AddQuad(level1CornerTopRightQuad, false);
                    _batches.AddQuad(level1CornerBottomLeftQuad, false);
                    _batches.AddQuad(level1CornerBottomRightQuad, false);
                }

                // level 2
                if (hero.Health < 40)
                {
                    // Thresholds nest: at health 30, levels 1 and 2 both fade in while level 3
                    // fades out.
                    alpha2 += elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha2 > ALPHA_MAX)
                    {
                        alpha2 = ALPHA_MAX;
                    }
                }
                else
                {
                    alpha2 -= elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha2 < 0)
                    {
                        alpha2 = 0;
                    }
                }
                // Level 2 is added after level 1, so it draws over it.
                if (alpha2 > 0)
                {
                    level2CornerBottomLeftQuad.SetVerticesColor(1, 1, 1, alpha2);
                    level2CornerBottomRightQuad.SetVerticesColor(1, 1, 1, alpha2);
                    level2CornerTopLeftQuad.SetVerticesColor(1, 1, 1, alpha2);
                    level2CornerTopRightQuad.SetVerticesColor(1, 1, 1, alpha2);

                    _batches.AddQuad(level2CornerTopLeftQuad, false);
                    _batches.AddQuad(level2CornerTopRightQuad, false);
                    _batches.AddQuad(level2CornerBottomLeftQuad, false);
                    _batches.AddQuad(level2CornerBottomRightQuad, false);
                }

                // level 3
                if (hero.Health < 20)
                {
                    // Below 20 health, all three levels fade in together.
                    alpha3 += elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha3 > ALPHA_MAX)
                    {
                        alpha3 = ALPHA_MAX;
                    }
                }
                else
                {
                    alpha3 -= elapsedMilliseconds * ALPHA_SPEED;
                    if (alpha3 < 0)
                    {
                        alpha3 = 0;
                    }
                }
                // Level 3 is added last and lies on top.
                if (alpha3 > 0)
                {
                    level3CornerBottomLeftQuad.SetVerticesColor(1, 1, 1, alpha3);
                    level3CornerBottomRightQuad.SetVerticesColor(1, 1, 1, alpha3);
                    level3CornerTopLeftQuad.SetVerticesColor(1, 1, 1, alpha3);
                    level3CornerTopRightQuad.SetVerticesColor(1, 1, 1, alpha3);

                    _batches.AddQuad(level3CornerTopLeftQuad, false);
                    _batches.AddQuad(level3CornerTopRightQuad, false);
                    _batches.AddQuad(level3CornerBottomLeftQuad, false);
                    _batches.AddQuad(level3CornerBottomRightQuad, false);
                }

                // Finish runs only when a hero exists and after all visible levels have been
                // added.
                _batches.Finish();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn and no device state is changed while the batch is empty.
            if (_batches.HasData())
            {
                _effect.WorldMatrix = _worldMatrix;
                _effect.ProjectionMatrix = _projectionMatrix;
                _effect.ViewMatrix = _viewMatrix;
                // With a zero camera position and identity view, the corners stay fixed to the
                // screen.
                _effect.CameraPosition = Vector2.Zero;

                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                // Non-premultiplied blending matches the straight alpha set through
                // SetVerticesColor.
                GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

                // Draws over whatever render target is currently bound, since this component
                // neither sets nor clears one.
                _batches.Draw(GraphicsDevice, _effect);
            }
        }

        public override void Reset()
        {
            // The stains vanish at once instead of fading out.
            alpha1 = 0;
            alpha2 = 0;
            alpha3 = 0;
        }
    }
}
