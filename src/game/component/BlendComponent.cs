/*
 * Composites the scene and light render targets onto the back buffer through one full-window quad
 * drawn with a colour-grading effect, and animates that quad and effect. Callers start a shake, a
 * relative shift or a timed fade into black-and-white, black-white-red or sepia through the public
 * methods, which only set fields. Update then advances those animations by the timer's elapsed
 * milliseconds, rebuilds the single-quad batch and copies the tile layer's background colour. Draw
 * binds the effect's matrices, render targets and gamma before drawing. Initialize and Resize must
 * both run before the first Update, because Resize creates the quad that Update moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.batch;
using game.common;
using game.effect;
using game.light;
using game.logger;
using game.manager;
using game.setting;
using game.sprite;
using game.timer;
using game.util;
using System;
using System.Collections.Generic;

namespace game.component
{
    public class BlendComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BlendComponent));
        /// <summary>
        /// The single instance is created lazily on first access to Instance; the private
        /// constructor keeps other code from making more.
        /// </summary>
        private static readonly Lazy<BlendComponent> Lazy = new Lazy<BlendComponent>(() => new BlendComponent());
        public static BlendComponent Instance => Lazy.Value;

        /// <summary>
        /// Holds one blend effect per ColorEffectType value, filled in Initialize; _effect is only
        /// ever assigned from these entries, and Draw renders with whichever one it points at.
        /// </summary>
        private Dictionary<BlendEffect.ColorEffectType, BlendEffect> _effects;
        private BlendEffect _effect;

        private Batches _blendBatch;
        private Quad _blendQuad;

        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;
        private Color _backgroundColor = Color.Black;

        // shift
        private bool _shifting;
        /// <summary>
        /// Absolute quad position the shift eases towards, computed from where the quad was when
        /// ShiftBlendQuad was called.
        /// </summary>
        private float _shiftTargetX;
        private float _shiftTargetY;

        // shake
        private bool _shaking;
        /// <summary>
        /// Milliseconds left in the whole shake, while the next field counts down to the next
        /// random jump and is reloaded from _shakingSpeed each time it runs out.
        /// </summary>
        private int _shakingRemainingTime;
        private int _shakingUpdateRemainingTime;
        private int _shakingSpeed;
        /// <summary>
        /// Spread of the random offset in quad units; the offset is shifted down by half of it.
        /// </summary>
        private int _shakingForce;

        // change
        private bool _resetChangingColorEffect;
        /// <summary>
        /// When more than one of these flags is set, Update keeps sepia over black-white-red over
        /// black-and-white, because each later check overwrites _effect.
        /// </summary>
        private bool _changingBlackWhite;
        private bool _changingBlackWhiteRed;
        private bool _changingSepia;
        private bool _changingOrientationInverted;
        /// <summary>
        /// Absolute times in timer milliseconds: init marks the fade start and target its end,
        /// while current advances by elapsed time each Update; the fade factor is derived from
        /// these three.
        /// </summary>
        private ulong _changingTimeTarget;
        private ulong _changingTimeCurrent;
        private ulong _changingTimeInit;
        /// <summary>
        /// Invoked once, in the update where the fade reaches its target and after the flags are
        /// cleared, so it can start another fade.
        /// </summary>
        private Action _changingCallback;

        // --------------------------------------------------
        // Init / Update / Draw / Release
        // --------------------------------------------------
        private BlendComponent()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Every enum value gets an entry, so the later lookups by type find a key.
            _effects = new Dictionary<BlendEffect.ColorEffectType, BlendEffect>(4);
            foreach (BlendEffect.ColorEffectType e in Enum.GetValues(typeof(BlendEffect.ColorEffectType)))
            {
                _effects[e] = EffectManager.Instance.GetBlendEffect(e);
            }
            // Starts with the None effect until a fade selects another.
            _effect = _effects[BlendEffect.ColorEffectType.None];

            _blendBatch = new Batches("BlendComponent", 4, 512, false, false, false)
            {
                Id = "blend"
            };
            // The batch carries no texture of its own; the effect receives the scene and light
            // render targets in Draw.
            _blendBatch.SetNoTexture();
        }


        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);

            Logger.Debug($"reshape to size {windowRectangle.Width}x{windowRectangle.Height}");
            // Y runs upward from 0 at the bottom to the window height at the top.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, windowRectangle.Width, 0, windowRectangle.Height, 0, 100000);

            // Recreated at every resize at the origin with full window size, which also drops any
            // shake or shift offset.
            _blendQuad = new Quad(0, 0, 0, windowRectangle.Width, windowRectangle.Height);
            _blendQuad.SetVerticesColor(Color.White);
            _blendQuad.ComputeVerticesPosition();
            // The texture coordinates span the full 0..1 range once, so each render target is
            // stretched exactly once across the quad.
            _blendQuad.Vertex1TextureCoordinates = new Vector2(0, 1);
            _blendQuad.Vertex2TextureCoordinates = new Vector2(1, 1);
            _blendQuad.Vertex3TextureCoordinates = new Vector2(0, 0);
            _blendQuad.Vertex4TextureCoordinates = new Vector2(1, 0);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            // shift
            if (_shifting)
            {
                // x
                float dx = _shiftTargetX - _blendQuad.X;
                // Each update closes 1/200 of the remaining gap, regardless of elapsed time;
                // moving from 0 towards 100 steps to 0.5, then about 0.9975. Once the gap is under
                // 1 the quad snaps to the target, so this otherwise endless approach can finish.
                if (dx != 0)
                {
                    if (Math.Abs(dx) < 1)
                    {
                        _blendQuad.X = _shiftTargetX;
                        dx = 0;
                    }
                    else
                    {
                        _blendQuad.X = _blendQuad.X + (_shiftTargetX - _blendQuad.X) / 200;
                    }
                }

                // y
                float dy = _shiftTargetY - _blendQuad.Y;
                if (dy != 0)
                {
                    if (Math.Abs(dy) < 1)
                    {
                        _blendQuad.Y = _shiftTargetY;
                        dy = 0;
                    }
                    else
                    {
                        _blendQuad.Y = _blendQuad.Y + (_shiftTargetY - _blendQuad.Y) / 200;
                    }
                }

                // The shift ends only when both axes have reached their targets.
                if (dx == 0 && dy == 0)
                {
                    _shifting = false;
                }
            }

            // shake
            if (_shaking)
            {
                // The shake section runs after the shift section, so during a shake its random
                // position overwrites any shift made in the same update.
                _shakingUpdateRemainingTime -= elapsedMilliseconds;
                if (_shakingUpdateRemainingTime <= 0)
                {
                    _shakingUpdateRemainingTime = _shakingSpeed;

                    // Jumps to an absolute random position around the origin, not relative to the
                    // previous one; with force 10 the value is Random(10) minus 5.
                    _blendQuad.X = RandomUtil.Random(_shakingForce) - (_shakingForce / 2);
                    _blendQuad.Y = RandomUtil.Random(_shakingForce) - (_shakingForce / 2);
                }

                _shakingRemainingTime -= elapsedMilliseconds;
                // When the shake expires, ResetBlendQuad puts the quad back at the origin and also
                // cancels any shift.
                if (_shakingRemainingTime <= 0)
                {
                    _shaking = false;
                    ResetBlendQuad();
                }
            }

            // color effect
            if (_changingBlackWhite || _changingBlackWhiteRed || _changingSepia)
            {
                // Re-selected every update so that a fade started while another flag is still set
                // follows the priority order.
                if (_changingBlackWhite)
                {
                    _effect = _effects[BlendEffect.ColorEffectType.BlackWhite];
                }
                if (_changingBlackWhiteRed)
                {
                    _effect = _effects[BlendEffect.ColorEffectType.BlackWhiteRed];
                }
                if (_changingSepia)
                {
                    _effect = _effects[BlendEffect.ColorEffectType.Sepia];
                }

                _changingTimeCurrent += (ulong)elapsedMilliseconds;
                // Completion snaps the factor to its end value, 0 for a normal fade and 1 for an
                // inverted one. The chosen effect stays selected afterwards until a reset is
                // requested.
                if (_changingTimeCurrent >= _changingTimeTarget)
                {
                    if (_changingBlackWhite)
                    {
                        _changingBlackWhite = false;
                    }
                    if (_changingBlackWhiteRed)
                    {
                        _changingBlackWhiteRed = false;
                    }
                    if (_changingSepia)
                    {
                        _changingSepia = false;
                    }
                    _effect.ColorEffectFactor = _changingOrientationInverted ? 1 : 0;
                    if (_changingCallback != null)
                    {
                        _changingCallback();
                    }
                }
                else
                {
                    float factor;
                    if (_changingOrientationInverted)
                    {
                        // An inverted fade rises from 0 to 1; with init 1000, target 3000 and
                        // current 2500, this gives (2000 - 500) / 2000 = 0.75.
                        factor = (_changingTimeTarget - _changingTimeInit - (_changingTimeTarget - _changingTimeCurrent)) / (float)(_changingTimeTarget - _changingTimeInit);
                    }
                    else
                    {
                        // A normal fade falls from 1 to 0; with the same numbers it gives 500 /
                        // 2000 = 0.25. This branch is reached only while current is below target,
                        // so the divisor is never zero.
                        factor = (_changingTimeTarget - _changingTimeCurrent) / (float)(_changingTimeTarget - _changingTimeInit);
                    }
                    _effect.ColorEffectFactor = factor;
                }
            }
            else if (_resetChangingColorEffect)
            {
                // This is an else-if, so a reset requested while a fade runs waits until the fade
                // has finished.
                Logger.Debug("resetting color effect");
                _resetChangingColorEffect = false;
                _effect = _effects[BlendEffect.ColorEffectType.None];
            }

            // update quad position
            _blendQuad.ComputeVerticesPosition();

            // batch
            _blendBatch.Clear();
            // The batch is cleared and refilled every update with the single quad, after its
            // vertices were recomputed from the new X and Y.
            _blendBatch.AddQuad(_blendQuad, false);

            // Copied here so that Draw clears the back buffer with the tile layer's current
            // background colour.
            _backgroundColor = TileLayerComponent.Instance.BackgroundColor;
        }

        public override void Draw(GameTime gameTime)
        {
            // reset render target
            GraphicsDevice.SetRenderTargets(null);
            // Opaque blending, no depth test and point sampling with clamping, set before clearing
            // the back buffer that was bound above.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            // clear
            GraphicsDevice.Clear(_backgroundColor);

            // effect
            _effect.UpdateFromCamera();
            _effect.UpdateGlobalTime();
            _effect.WorldMatrix = _worldMatrix;
            _effect.ProjectionMatrix = _projectionMatrix;
            _effect.ViewMatrix = _viewMatrix;
            _effect.CameraPosition = Vector2.Zero;
            // The viewport size comes from the quad, so during a shake it stays the window size
            // while the position moves.
            _effect.ViewportWidth = _blendQuad.Width;
            _effect.ViewportHeight = _blendQuad.Height;
            // render targets
            _effect.RenderTargetScene = SceneComponent.Instance.RenderTarget;
            _effect.RenderTargetLight = LightComponent.Instance.RenderTarget;
            // The gamma setting below is divided by 100, so a setting of 100 becomes 1.0.
            _effect.LightCoeff = LightComponent.LightSaturationCoeff;
            // settings
            _effect.Gamma = SettingsManager.Instance.Gamma / 100f;

            // draw
            _blendBatch.Draw(GraphicsDevice, _effect);
            // base.Draw runs after the blend quad has been drawn.
            base.Draw(gameTime);
        }

        public override void Reset()
        {
            Logger.Warn("Not Implemented");
        }

        // --------------------------------------------------
        // Getters/Setters
        // --------------------------------------------------

        public void ResetBlendQuad()
        {
            // Restores the quad to the window origin and cancels any shift; its size comes from
            // DisplayManager's window frame, not from the last Resize rectangle.
            _shifting = false;
            _blendQuad.X = 0;
            _blendQuad.Y = 0;
            _blendQuad.Width = DisplayManager.Instance.WindowFrame.Width;
            _blendQuad.Height = DisplayManager.Instance.WindowFrame.Height;
            _blendQuad.ExtraSize = 0;
            _blendQuad.ComputeVerticesPosition();
        }

        /// <summary>
        /// Offsets are added to where the quad is now, not to a pending target, so calling again
        /// during a shift retargets from the current position.
        /// </summary>
        public void ShiftBlendQuad(float offsetX, float offsetY, bool smooth, float speed)
        {
            _shifting = true;
            _shiftTargetX = _blendQuad.X + offsetX;
            _shiftTargetY = _blendQuad.Y + offsetY;
        }

        public void Shake(int time, int force, int speed)
        {
            // A shake starts only when time, force and speed are all positive; otherwise the quad
            // is reset at once, which also ends a running shake.
            _shaking = time > 0 && force > 0 && speed > 0;
            _shakingRemainingTime = time;
            _shakingForce = force;
            _shakingSpeed = speed;

            if (!_shaking)
            {
                ResetBlendQuad();
            }
        }

        /// <summary>
        /// Clears the fades without calling their callbacks; the switch back to the None effect
        /// happens in the next Update.
        /// </summary>
        public void ResetAllEffects()
        {
            _resetChangingColorEffect = true;
            _changingBlackWhite = false;
            _changingBlackWhiteRed = false;
            _changingSepia = false;
            _shaking = false;
            _shifting = false;
        }

        public void ResetShiftColorEffect()
        {
            _resetChangingColorEffect = true;
        }

        /// <summary>
        /// Sets only this fade's flag; any other fade flag already set stays set and takes priority
        /// as described in Update.
        /// </summary>
        public void ShiftToBlackAndWhite(int time, bool inverted, Action callback)
        {
            _changingBlackWhite = true;
            ShiftToBlackAndWhiteBase(time, inverted, callback);
        }

        public void ShiftToBlackAndWhiteAndRed(int time, bool inverted, Action callback)
        {
            _changingBlackWhiteRed = true;
            ShiftToBlackAndWhiteBase(time, inverted, callback);
        }

        public void ShiftToSepia(int time, bool inverted, Action callback)
        {
            _changingSepia = true;
            ShiftToBlackAndWhiteBase(time, inverted, callback);
        }

        /// <summary>
        /// With a time of 0, target equals init, so the next Update finishes the fade at once and
        /// calls the callback.
        /// </summary>
        private void ShiftToBlackAndWhiteBase(int time, bool inverted, Action callback)
        {
            _changingOrientationInverted = inverted;
            // Starts from the timer's total milliseconds; after that, current is advanced by
            // elapsed time rather than read again.
            _changingTimeCurrent = GameTimer.TotalMilliseconds;
            _changingTimeInit = _changingTimeCurrent;
            _changingTimeTarget = _changingTimeCurrent + (ulong)time;
            _changingCallback = callback;
        }

        public bool Shaking => _shaking;

        /// <summary>
        /// Becomes false in the update that finishes the fade, while the effect itself stays
        /// selected.
        /// </summary>
        public bool ColorEffectRunning
            => _changingBlackWhite || _changingBlackWhiteRed || _changingSepia;
    }
}
