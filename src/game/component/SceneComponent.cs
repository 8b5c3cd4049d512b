/*
 * Renders the tile layer's output through one full-screen post-processing effect into this
 * component's own render target, so blur, strong blur, drunk, chromatic glitch, heat and water
 * looks apply to the whole scene. Callers start an effect through the public methods, which first
 * switch the others off through ResetAllEffects. Update then picks the single active effect in a
 * fixed priority order, advances any timed strength ramp by GameTimer's elapsed milliseconds and
 * rebuilds a one-quad batch. Draw binds the matrices and the tile layer's render target to that
 * effect and draws the quad. Initialize must run before Update so the effect table exists, and
 * Resize must run before Update so the quad and render target exist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.common;
using game.logger;
using game.manager;
using game.sprite;
using game.effect;
using game.timer;
using game.batch;

namespace game.component
{
    /*
        * Component used to update and draw the main scene (the monogame screen visible by user)
        * */
    public class SceneComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SceneComponent));
        /// <summary>
        /// The constructor is private; Instance builds the single component on first access through
        /// Lazy.
        /// </summary>
        private static readonly Lazy<SceneComponent> Lazy = new(() =>new SceneComponent());
        public static SceneComponent Instance => Lazy.Value;
        /// <summary>
        /// Output of Draw; recreated at the window frame size on every Resize and exposed through
        /// RenderTarget.
        /// </summary>
        private RenderTarget2D? _renderTarget;
        
        /// <summary>
        /// Holds one SceneEffect for every EffectType value, filled in Initialize; _effect points
        /// at the entry chosen by the latest Update.
        /// </summary>
        private Dictionary<SceneEffect.EffectType, SceneEffect>? _effects;
        private SceneEffect? _effect;
        private Batches? _sceneBatch;
        private Quad? _sceneQuad;
        private int _height;
        private int _width;

        /// <summary>
        /// Each timed effect (blur, strong blur, drunk) keeps the same set of fields: an active
        /// flag, the current strength, the ramp's start and target strengths, the ramp's start and
        /// end times plus an accumulated current time in milliseconds, and a callback run once when
        /// the end time is reached.
        /// </summary>
        private bool _blurring;
        private float _blurringStrength;
        private float _blurringStrengthInit;
        private float _blurringStrengthTarget;
        private ulong _blurringTimeTarget;
        private ulong _blurringTimeCurrent;
        private ulong _blurringTimeInit;
        private Action? _blurringCallback;
        
        private bool _blurringStrong;
        private float _blurringStrongStrength;
        private float _blurringStrongStrengthInit;
        private float _blurringStrongStrengthTarget;
        private ulong _blurringStrongTimeTarget;
        private ulong _blurringStrongTimeCurrent;
        private ulong _blurringStrongTimeInit;
        private Action? _blurringStrongCallback;
        
        /// <summary>
        /// _drunkingStrengthMin reaches the effect as its amplitude and _drunkingSpeed as its
        /// speed.
        /// </summary>
        private bool _drunking;
        private float _drunkingStrength;
        private float _drunkingStrengthMin;
        private float _drunkingSpeed;
        private float _drunkingStrengthInit;
        private float _drunkingStrengthTarget;
        private ulong _drunkingTimeTarget;
        private ulong _drunkingTimeCurrent;
        private ulong _drunkingTimeInit;
        private Action? _drunkingCallback;
        
        /// <summary>
        /// Chromatic, heat and water have no ramp: their values are applied unchanged every frame
        /// while the flag is set.
        /// </summary>
        private bool _glitchChromatic;
        private float _glitchChromaticAmplitude = 0.0f;
        private int _glitchChromaticForce = 0;
        private float _glitchChromaticSpeed;
        
        private bool _heating;
        private float _heatStrength;
        
        private bool _watering;
        private float _waterStrength;

        /// <summary>
        /// World and view stay identity; only the projection changes, on Resize.
        /// </summary>
        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;
        private Color _backgroundColor = Color.Black;
        
        public RenderTarget2D? RenderTarget => _renderTarget;
        
        private SceneComponent() {
            
        }

        public override void Initialize()
        {
            base.Initialize();
            // Every EffectType value is fetched once here, so Update only looks entries up and
            // never asks EffectManager again.
            _effects = new Dictionary<SceneEffect.EffectType, SceneEffect>(8);
            foreach (SceneEffect.EffectType e in Enum.GetValues(typeof(SceneEffect.EffectType)))
            {
                _effects[e] = EffectManager.Instance.GetSceneEffect(e);
            }
            _effect = _effects[SceneEffect.EffectType.None];
            // One untextured batch, reused every frame to hold the single full-screen quad.
            _sceneBatch = new Batches("SceneComponent", 4, 512, false, false, false);
            _sceneBatch.SetNoTexture();
        }
        
        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);
            Logger.Debug("reshape to size {0}x{1}", windowRectangle.Width, windowRectangle.Height);

            // Orthographic projection with x running from 0 to the width and y from 0 at the
            // bottom to the height at the top, so quad coordinates are window pixels.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, windowRectangle.Width, 0, windowRectangle.Height, 0f, 100000f);

            // A new window-sized quad replaces the old one on each resize.
            _sceneQuad = new Quad(0, 0, 0, windowRectangle.Width, windowRectangle.Height, null, Color.White);
            _sceneQuad.SetVerticesColor(Color.White);
            _sceneQuad.ComputeVerticesPosition();

            // Vertices 1 and 2 sample v=1 and vertices 3 and 4 sample v=0, so the full render
            // target is stretched over the quad; swapping these would mirror the sampled image.
            _sceneQuad.Vertex1TextureCoordinates = new Vector2(0, 1);
            _sceneQuad.Vertex2TextureCoordinates = new Vector2(1, 1);
            _sceneQuad.Vertex3TextureCoordinates = new Vector2(0, 0);
            _sceneQuad.Vertex4TextureCoordinates = new Vector2(1, 0);
            // Runs last so the target matches the new window.
            ResetRenderTarget();
        }

        public override void Reset()
        {
        }

        private void ResetRenderTarget()
        {
            // The previous target is disposed before the new one is made; its size comes from
            // DisplayManager's window frame, not from the rectangle passed to Resize.
            _renderTarget?.Dispose();
            _renderTarget = new RenderTarget2D(base.GraphicsDevice, DisplayManager.Instance.WindowFrame.Width, DisplayManager.Instance.WindowFrame.Height);
        }
        
        /// <summary>
        /// Picks one effect per frame in the priority order heat, water, blur, strong blur, drunk,
        /// chromatic, none; because starting any effect clears the others, normally at most one
        /// flag is set. Heat or water with strength 0 or less falls through to the lower branches.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedTime = GameTimer.ElapsedMilliseconds;
            
            if (_heating && _heatStrength > 0)
            {
                _effect = _effects![SceneEffect.EffectType.Heat];
                _effect.SetStrength(_heatStrength);
            }
            else if (_watering && _waterStrength > 0)
            {
                _effect = _effects![SceneEffect.EffectType.Water];
                _effect.SetStrength(_waterStrength);
            }
            else if (_blurring)
            {
                // The ramp clock starts at GameTimer's total time and advances here by elapsed
                // time, so only the distance from the start matters.
                _blurringTimeCurrent += (ulong) elapsedTime;
                // A zero-length ramp lands here on its first Update, because its end time equals
                // its start time; this also keeps the division below from ever seeing a zero span.
                if (_blurringTimeCurrent >= _blurringTimeTarget)
                {
                    _blurringStrength = _blurringStrengthTarget;
                    if (_blurringCallback != null)
                    {
                        _blurringCallback.Invoke();
                        // Cleared after the call so the callback runs once, even though later
                        // frames keep reaching this branch.
                        _blurringCallback = null;
                    }
                }
                else
                {
                    // The expression reduces to (current - init) / (target - init): for a 1000 ms
                    // ramp from 0 to 2, after 250 ms it gives 0.25 and strength 0.5. Both ulong
                    // subtractions are non-negative because current is below target in this
                    // branch.
                    float partElapsed = ((float) (_blurringTimeTarget - _blurringTimeInit - (_blurringTimeTarget - _blurringTimeCurrent))) / (_blurringTimeTarget - _blurringTimeInit);
                    _blurringStrength = _blurringStrengthInit + (_blurringStrengthTarget - _blurringStrengthInit) * partElapsed;
                }

                // A ramp down to zero ends the effect: ResetAllEffects clears the flag so later
                // frames fall to the none effect. Any other target is held indefinitely once
                // reached.
                if (_blurringStrengthTarget == 0 && _blurringStrength == 0)
                {
                    Logger.Info("Stopping effect Blur because we reached zero");
                    ResetAllEffects();
                }
                else
                {
                    _effect = _effects![SceneEffect.EffectType.Blur];
                    _effect.SetStrength(_blurringStrength);
                    _effect.SetBlurArrays();
                }
            }
            else if (_blurringStrong)
            {
                // Same ramp, one-shot callback and stop-at-zero logic as the blur branch, on the
                // strong blur fields.
                _blurringStrongTimeCurrent += (ulong) elapsedTime;
                if (_blurringStrongTimeCurrent >= _blurringStrongTimeTarget)
                {
                    _blurringStrongStrength = _blurringStrongStrengthTarget;
                    if (_blurringStrongCallback != null)
                    {
                        _blurringStrongCallback.Invoke();
                        _blurringStrongCallback = null;
                    }
                }
                else
                {
                    float partElapsed = (float) (_blurringStrongTimeTarget - _blurringStrongTimeInit - (_blurringStrongTimeTarget - _blurringStrongTimeCurrent)) / (_blurringStrongTimeTarget - _blurringStrongTimeInit);
                    _blurringStrongStrength = _blurringStrongStrengthInit + (_blurringStrongStrengthTarget - _blurringStrongStrengthInit) * partElapsed;
                }

                if (_blurringStrongStrengthTarget == 0 && _blurringStrongStrength == 0)
                {
                    Logger.Info("Stopping effect Blur Strong because we reached zero");
                    ResetAllEffects();
                }
                else
                {
                    _effect = _effects![SceneEffect.EffectType.BlurStrong];
                    _effect.SetStrength(_blurringStrongStrength);
                    _effect.SetBlurArrays();
                }
            }
            else if (_drunking)
            {
                // Same ramp logic again, on the drunk fields.
                _drunkingTimeCurrent += (ulong) elapsedTime;
                if (_drunkingTimeCurrent >= _drunkingTimeTarget)
                {
                    _drunkingStrength = _drunkingStrengthTarget;
                    if (_drunkingCallback != null)
                    {
                        _drunkingCallback.Invoke();
                        _drunkingCallback = null;
                    }
                }
                else
                {
                    float partElapsed = (float) (_drunkingTimeTarget - _drunkingTimeInit - (_drunkingTimeTarget - _drunkingTimeCurrent)) / (_drunkingTimeTarget - _drunkingTimeInit);
                    _drunkingStrength = _drunkingStrengthInit + (_drunkingStrengthTarget - _drunkingStrengthInit) * partElapsed;
                }

                if (_drunkingStrengthTarget == 0 && _drunkingStrength == 0)
                {
                    Logger.Info("Stopping effect Drunk because we reached zero");
                    ResetAllEffects();
                }
                else
                {
                    _effect = _effects![SceneEffect.EffectType.Drunk];
                    _effect.SetStrength(_drunkingStrength);
                    // The drunk effect receives the minimum strength as amplitude and the speed
                    // already scaled in Drunk.
                    _effect.SetAmplitude(_drunkingStrengthMin);
                    _effect.SetSpeed(_drunkingSpeed);
                }
            }
            else if (_glitchChromatic)
            {
                _effect = _effects![SceneEffect.EffectType.Chromatic];
                // The integer force goes to SetStrength; amplitude and speed were scaled when
                // GlitchChromatic was called.
                _effect.SetStrength(_glitchChromaticForce);
                _effect.SetAmplitude(_glitchChromaticAmplitude);
                _effect.SetSpeed(_glitchChromaticSpeed);
            }
            else
            {
                // With nothing active, the none effect is selected with every parameter zeroed.
                _effect = _effects![SceneEffect.EffectType.None];
                _effect.SetStrength(0);
                _effect.SetAmplitude(0);
                _effect.SetSpeed(0);
            }

            // The batch is emptied and refilled with the one quad every frame.
            _sceneQuad!.ComputeVerticesPosition();
            _sceneBatch!.Clear();
            _sceneBatch.AddQuad(_sceneQuad);
            // Draw clears to the tile layer's background color, copied here on each Update.
            _backgroundColor = TileLayerComponent.Instance.BackgroundColor;
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawing goes into this component's own render target, not the back buffer; opaque
            // blending and no depth test suit a single quad covering every pixel.
            base.GraphicsDevice.SetRenderTargets(RenderTarget);
            base.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            base.GraphicsDevice.BlendState = BlendState.Opaque;
            base.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            base.GraphicsDevice.Clear(_backgroundColor);

            _effect!.UpdateFromCamera();
            _effect.UpdateGlobalTime();
            _effect.WorldMatrix = _worldMatrix;
            _effect.ProjectionMatrix = _projectionMatrix;
            _effect.ViewMatrix = _viewMatrix;
            // The tile layer's render target is the image the effect samples, so this component
            // shows what the tile layer produced, post-processed.
            _effect.RenderTarget = TileLayerComponent.Instance.RenderTarget;
            
            _sceneBatch!.Draw(base.GraphicsDevice, _effect);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Starts or retargets a blur ramp lasting time milliseconds. When time is positive and a
        /// blur is already visible, the blur state is kept and the ramp starts from the current
        /// strength: at strength 3, Blur(500, 0) eases from 3 to 0 and then stops the effect.
        /// Otherwise the strength is zeroed first and the ramp starts from 0. An earlier pending
        /// callback is replaced without being run.
        /// </summary>
        public void Blur(int time, float strength, Action? callback = null)
        {
            ResetAllEffects(skipBlur : time > 0 && _blurringStrength > 0);
            _blurring = true;
            _blurringStrengthInit = _blurringStrength;
            _blurringStrengthTarget = strength;
            _blurringTimeCurrent = GameTimer.TotalMilliseconds;
            _blurringTimeInit = _blurringTimeCurrent;
            _blurringTimeTarget = _blurringTimeCurrent + (ulong) time;
            _blurringCallback = callback;
        }
        
        /// <summary>
        /// Same as Blur, on the strong blur fields.
        /// </summary>
        public void BlurStrong(int time, float strength, Action? callback = null)
        {
            ResetAllEffects(skipBlurStrong : time > 0 && _blurringStrongStrength > 0);
            _blurringStrong = true;
            _blurringStrongStrengthInit = _blurringStrongStrength;
            _blurringStrongStrengthTarget = strength;
            _blurringStrongTimeCurrent = GameTimer.TotalMilliseconds;
            _blurringStrongTimeInit = _blurringStrongTimeCurrent;
            _blurringStrongTimeTarget = _blurringStrongTimeCurrent + (ulong) time;
            _blurringStrongCallback = callback;
        }
        
        public void Drunk(int time, float strength, float strengthMin, float speed, Action? callback = null)
        {
            ResetAllEffects(skipDrunk : time > 0 && _drunkingStrength > 0);
            _drunking = true;
            // Speed is stored scaled by 0.001, so a speed of 500 reaches the effect as 0.5.
            _drunkingSpeed = speed * 0.001f;
            _drunkingStrengthInit = _drunkingStrength;
            _drunkingStrengthTarget = strength;
            _drunkingStrengthMin = strengthMin;
            _drunkingTimeCurrent = GameTimer.TotalMilliseconds;
            _drunkingTimeInit = _drunkingTimeCurrent;
            _drunkingTimeTarget = _drunkingTimeCurrent + (ulong) time;
            _drunkingCallback = callback;
        }

        /// <summary>
        /// Enables the chromatic glitch with no ramp; amplitude 5 is stored as 0.005 and speed is
        /// multiplied by 1e-10.
        /// </summary>
        public void GlitchChromatic(int amplitude, int force, int speed)
        {
            ResetAllEffects();
            _glitchChromatic = true;
            _glitchChromaticAmplitude = amplitude * 0.001f;
            _glitchChromaticForce = force;
            _glitchChromaticSpeed = speed * 0.0000000001f;
        }
        
        /// <summary>
        /// Water and heat only set a flag and a strength; Update applies them each frame while the
        /// strength is positive.
        /// </summary>
        public void Water(float strength)
        {
            ResetAllEffects();
            _watering = true;
            _waterStrength = strength;
        }

        public void Heat(float strength)
        {
            ResetAllEffects();
            _heating = true;
            _heatStrength = strength;
        }

        /// <summary>
        /// CRT, FadeEdges and ScanLines only clear every effect, so the next Update selects the
        /// none effect.
        /// </summary>
        public void CRT()
        {
            ResetAllEffects();
        }

        public void FadeEdges(float strength)
        {
            ResetAllEffects();
        }

        public void ScanLines()
        {
            ResetAllEffects();
        }
        
        /// <summary>
        /// The skip flags let a timed effect keep its flag, strength and callback while it is being
        /// retargeted; chromatic, heat and water are always switched off. Heat and water strengths
        /// stay as they are, but without their flags Update ignores them.
        /// </summary>
        public void ResetAllEffects(bool skipBlur = false, bool skipBlurStrong = false, bool skipDrunk = false)
        {
            if (!skipBlur)
            {
                _blurring = false;
                _blurringStrength = 0;
                _blurringCallback = null;
            }

            if (!skipBlurStrong)
            {
                _blurringStrong = false;
                _blurringStrongStrength = 0;
                _blurringStrongCallback = null;
            }

            if (!skipDrunk)
            {
                _drunking = false;
                _drunkingStrength = 0;
                _drunkingCallback = null;
            }
            _glitchChromatic = false;
            _heating = false;
            _watering = false;
        }
    }
}
