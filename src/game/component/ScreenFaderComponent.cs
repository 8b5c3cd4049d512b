/*
 * Paints a full-screen color over what is already drawn and animates that color between two
 * values, mainly for fades to and from black. StartFade records the start and target colors and a
 * duration; each Update adds GameTimer's elapsed milliseconds, interpolates every channel and
 * notifies registered ICallbackListener objects on start, on each interpolated step and on finish.
 * Draw then does nothing, clears the whole target when the color is opaque, or blends a
 * window-sized quad when it is translucent. Initialize and Resize must run before a translucent
 * Draw, since that path uses the effect, batch and quad they create.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.action;
using game.common;
using game.effect;
using game.logger;
using game.manager;
using game.sprite;
using game.texture;
using game.timer;
using game.batch;

namespace game.component
{

    /*
    * Component used to manage the screen paint color (especially for fade in/out animations)
    * */
    public class ScreenFaderComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScreenFaderComponent));
        /// <summary>
        /// Out is fully transparent and In is opaque black; 300 ms is the default fade length.
        /// </summary>
        private static readonly Color FaderPaintColorOut = Color.Transparent;
        private static readonly Color FaderPaintColorIn = Color.Black;
        private const int FaderPaintSpeed = 300;
        private Color _screenColor;
        private Color _previousScreenColor;
        private Color _initialScreenColor;
        private Color _targetScreenColor;
        /// <summary>
        /// Fade duration in milliseconds: 0 means no fade is running and Int32.MinValue marks a
        /// fade whose target color is reached but whose listeners have not been told yet.
        /// _fadeSpentTimer is the time accumulated since the fade started.
        /// </summary>
        private int _fadeTimer;
        private int _fadeSpentTimer;
        private readonly List<ICallbackListener> _fadeListenerList;
        private BaseEffect? _effect;
        private Batches? _maskBatch;
        private Quad? _maskQuad;
        /// <summary>
        /// Set by Draw and cleared by each private Update.
        /// </summary>
        private bool _drawnFlag;
        
        // Lazy instance to handle this singleton.
        private static readonly Lazy<ScreenFaderComponent> Lazy = new(() =>new ScreenFaderComponent());
        public static ScreenFaderComponent Instance => Lazy.Value;
        private ScreenFaderComponent()
        {
            _screenColor = FaderPaintColorOut;
            _initialScreenColor = new Color();
            _targetScreenColor = new Color();
            _fadeListenerList = new List<ICallbackListener>();
        }
        
        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;


        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetMaskEffect();
            _maskBatch = new Batches("ScreenFaderComponent", 1, 512, false, false, false);
            _maskBatch.Id = "mask fade";
            _maskBatch.SetNoTexture();
        }

        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);
            Logger.Debug("reshape to size {0}x{1}", windowRectangle.Width, windowRectangle.Height);
            
            // Same bottom-up pixel projection as the scene, so the quad covers the window.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, windowRectangle.Width, 0, windowRectangle.Height, 0, 100000f);

            // The quad's color is overwritten before every translucent draw, so the color given
            // here only matters until then.
            _maskQuad = new Quad(0, 0, 0, windowRectangle.Width, windowRectangle.Height,
                                 null, _screenColor);
            _maskQuad.SetVerticesColor(_screenColor);
            _maskQuad.ComputeVerticesPosition();
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Always forces, so the fade advances on every Update whether or not a Draw happened
            // since.
            Update(GameTimer.ElapsedMilliseconds, true);
        }

        private void Update(int elapsedMilliseconds, bool force = false)
        {
            bool doUpdate = _drawnFlag || force;
            _drawnFlag = false;
            // Nothing changes while _fadeTimer is 0, so a color set by SetToBlack,
            // SetToTransparent or Reset stays put.
            if (doUpdate && _fadeTimer != 0)
            {
                byte r = _initialScreenColor.R, g = _initialScreenColor.G, b = _initialScreenColor.B, a = _initialScreenColor.A;
                _fadeSpentTimer += elapsedMilliseconds;

                // Finishing takes two Updates: the first to reach the duration sets the target
                // color and switches _fadeTimer to Int32.MinValue; the next, where this comparison
                // always holds because no int is below Int32.MinValue, zeroes both timers and
                // calls OnFinish. A Draw can therefore show the final color before listeners
                // react.
                if (_fadeSpentTimer >= _fadeTimer)
                {
                    r = _targetScreenColor.R;
                    g = _targetScreenColor.G;
                    b = _targetScreenColor.B;
                    a = _targetScreenColor.A;
                    if (_fadeTimer == Int32.MinValue)
                    {
                        _fadeTimer = 0;
                        _fadeSpentTimer = 0;

                        // a listener removes itself when it finishes: go through a copy so that none is skipped
                        foreach (ICallbackListener fadeListener in _fadeListenerList.ToArray())
                        {
                            fadeListener.OnFinish();
                        }

                    }
                    else
                    {
                        _fadeTimer = Int32.MinValue;
                    }
                }
                else
                {
                    // OnChange walks the live list by index on each interpolated step.
                    for (int i = 0; i < _fadeListenerList.Count; i++)
                    {
                        _fadeListenerList[i].OnChange();
                    }

                    // Each channel moves linearly from the start color: fading from transparent to
                    // black over 300 ms, after 150 ms percent is 0.5 and alpha becomes 0 +
                    // (int)(255 * 0.5) = 127. Differences are negative when fading out, and since
                    // percent stays below 1 each result stays within 0 to 255.
                    float percent = ((float)_fadeSpentTimer) / _fadeTimer;
                    r = (byte)(r + (int)((_targetScreenColor.R - _initialScreenColor.R) * percent));
                    g = (byte)(g + (int)((_targetScreenColor.G - _initialScreenColor.G) * percent));
                    b = (byte)(b + (int)((_targetScreenColor.B - _initialScreenColor.B) * percent));
                    a = (byte)(a + (int)((_targetScreenColor.A - _initialScreenColor.A) * percent));
                }

                _previousScreenColor = _screenColor;
                _screenColor = new Color(r, g, b, a);

                if (LogManager.IsTrace && _previousScreenColor != _screenColor)
                {
                    Logger.Trace("screen color changed : {0} ", _screenColor.ToString());
                }
            }
        }

        /**
         * Method to draw with color
         * */
        public override void Draw(GameTime gameTime)
        {
            _drawnFlag = true;
            // Alpha 0 draws nothing; alpha 255 replaces the whole target with a clear, which needs
            // no batch; anything between blends the quad over the existing image.
            if (_screenColor.A > 0)
            {
                if (_screenColor.A == 255)
                {
                    base.GraphicsDevice.Clear(_screenColor);
                }
                else
                {
                    _effect!.WorldMatrix = _worldMatrix;
                    _effect.ProjectionMatrix = _projectionMatrix;
                    _effect.ViewMatrix = _viewMatrix;
                    _effect.CameraPosition = Vector2.Zero;
                    _effect.ViewportWidth = _maskQuad!.Width;
                    _effect.ViewportHeight = _maskQuad.Height;
                    
                    // Depth is read but not written, and non-premultiplied blending mixes the mask
                    // color by its alpha over what is already drawn.
                    base.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                    base.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                    base.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

                    _maskBatch!.Clear();
                    _maskQuad.SetVerticesColor(_screenColor);
                    _maskBatch.AddQuad(_maskQuad);
                    _maskBatch.Draw(base.GraphicsDevice, _effect);
                }
            }
            base.Draw(gameTime);
        }

        public override void Reset()
        {
            Logger.Debug("Resetting color");
            // Drops every listener and makes the screen transparent, but leaves _fadeTimer and the
            // start and target colors as they were, so a running fade keeps overwriting the color
            // on the next Update.
            if (_fadeListenerList != null)
            {
                _fadeListenerList.Clear();
            }
            _screenColor = FaderPaintColorOut;
        }

        /// <summary>
        /// SetToTransparent and SetToBlack change the color at once and also make it the start
        /// color of any running interpolation; no listener is notified.
        /// </summary>
        public void SetToTransparent()
        {
            Logger.Debug("Set To Transparent");
            _screenColor = FaderPaintColorOut;
            _initialScreenColor = _screenColor;
        }

        public void SetToBlack()
        {
            Logger.Debug("Set To Black");
            _screenColor = FaderPaintColorIn;
            _initialScreenColor = _screenColor;
        }
        
        /// <summary>
        /// StartFadeIn fades to opaque black and StartFadeOut to transparent.
        /// </summary>
        public void StartFadeIn(int timeToFade = FaderPaintSpeed)
        {
            StartFade(FaderPaintColorIn, timeToFade);
        }
        
        public void StartFadeOut(int timeToFade = FaderPaintSpeed)
        {
            StartFade(FaderPaintColorOut, timeToFade);
        }

        /**
         * Start fading effect from current color to the targetColor 
         * parameter timeToFade in millisecond
         * */
        public void StartFade(Color targetColor, int timeToFade)
        {
            Logger.Debug("Start fading from current {0} to target {1} during {2}ms", _screenColor.ToString(), targetColor.ToString(), timeToFade);
            //be sure that timeToFade > 0 for division by 0
            if (timeToFade == 0)
            {
                timeToFade = 1;
            }
            
            //only if color changed
            if (_screenColor != targetColor)
            {
                // The start color is whatever is currently shown and the spent time restarts at 0,
                // so a fade begun midway continues from the partly faded color.
                _fadeTimer = timeToFade;
                _fadeSpentTimer = 0;
                _initialScreenColor = _screenColor;
                _targetScreenColor = targetColor;
                
                for (int i = 0; i < _fadeListenerList.Count; i++)
                {
                    _fadeListenerList[i].OnStart();
                }
            }
            else
            {
                // When the color already matches, no fade starts and every listener gets OnFinish
                // at once, iterating a copy as Update does.
                foreach (ICallbackListener fadeListener in _fadeListenerList.ToArray())
                {
                    fadeListener.OnFinish();
                }
            }
        }

        //on start and finish a listener is called
        public void AddFadeListener(ICallbackListener fadeListener)
        {
            // Duplicates are allowed, so a listener added twice gets every callback twice.
            _fadeListenerList.Add(fadeListener);
        }
        
        public void RemoveFadeListener(ICallbackListener fadeListener)
        {
            if (fadeListener != null)
            {
                // Removes only the first occurrence.
                _fadeListenerList.Remove(fadeListener);
            }
        }

        public bool HasFadeListener()
        {
            return _fadeListenerList.Count > 0;
        }
    }
}
