/*
 * A singleton that owns the registered lights and renders them into an off-screen light map each
 * frame. Update keeps the lights that are on, have an enabled parent on a grid, and are displayed;
 * it sorts them by Light.Index and batches their quads. It then builds a full-window ambient quad
 * and derives a dimming factor from the ambient color. Draw clears the render target to black,
 * then draws the light batch and the ambient batch additively with LightEffect. Resize must run
 * before the first Update, because it creates the ambient quad and its projection. The class also
 * creates, removes and recolors glowstick lights, and keeps a stack of glowstick colors to hand
 * out.
 */
using game.actor;
using game.batch;
using game.common;
using game.component;
using game.effect;
using game.light;
using game.logger;
using game.manager;
using game.sprite;
using game.texture;
using game.timer;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace game.light;

    public class LightComponent : MonogameDrawableComponent
    {
        /// <summary>
        /// Each Draw passes this to LightEffect for the light batch; the ambient batch always uses
        /// 1.
        /// </summary>
        public static float LightSaturationCoeff = 1.2f;
        public static float LightAddingToGlobalCoeff = 0.0f;
        public static float LightDimmingFromGlobalCoeff = 1.0f;
        /// <summary>
        /// Dimming runs from Max for a black ambient down to Min for a white one; the calculation
        /// is at the end of Update.
        /// </summary>
        public static float LightDimmingFromGlobalCoeffMax = 1.0f;
        public static float LightDimmingFromGlobalCoeffMin = 0.5f;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LightComponent));
#pragma warning disable IDE1006 // Naming Styles
        private static readonly Lazy<LightComponent> Lazy = new Lazy<LightComponent>(() => new LightComponent());

        public static LightComponent Instance
        {
            get
            {
                return Lazy.Value;
            }
        }
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Additive blending: source and destination are both weighted by one, so overlapping
        /// lights sum their colors.
        /// </summary>
        readonly BlendState _blendStateLight;
        private readonly List<Light> _lights;
        private readonly List<Light> _lightsToDraw;

        private Color _ambientColor = Color.Black;
        /// <summary>
        /// A scratch reference shared by several loops; after a loop it still holds the last light
        /// visited.
        /// </summary>
        private Light _tmpLight;
        private Light _ambientLight;
        private Quad _ambientQuad;

        // Batches
        readonly Batches _atlasLightBatchs;
        private Batches _ambientLightBatches;

        /// <summary>
        /// Orders lights by ascending Index, first computing it for any light whose Index is -1.
        /// List.Sort is not stable, so lights with equal indexes may swap order from frame to
        /// frame.
        /// </summary>
        private readonly System.Comparison<Light> _lightSorter = (Light o1, Light o2) =>
        {
            if (o1.Index == -1)
            {
                o1.CalculateIndex();
            }
            if (o2.Index == -1)
            {
                o2.CalculateIndex();
            }
            var myIndex = o1.Index;
            var otherIndex = o2.Index;

            return myIndex < otherIndex ? -1 : myIndex > otherIndex ? 1 : 0;
        };

        private float _dimmingFactor;

        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;

        // Accessed by Renderer
        private RenderTarget2D _renderTarget;
        private LightEffect _effect;

        /// <summary>
        /// A last-in, first-out store of colors for PickGlowstickColor. PushGlowstickColor puts a
        /// color on top so the next glowstick gets it.
        /// </summary>
        public readonly Stack<Color> GlowstickColorsStack = new();

        private LightComponent() {
            _blendStateLight = new BlendState
            {
                Name = "BlendState.Light",
                ColorSourceBlend = Blend.One,
                AlphaSourceBlend = Blend.One,
                ColorDestinationBlend = Blend.One,
                AlphaDestinationBlend = Blend.One
            };

            _lights = new List<Light>();
            _lightsToDraw = new List<Light>();

            _atlasLightBatchs = new Batches(nameof(LightComponent) + "_lights", 8, 512, false, false);
            _ambientLightBatches = new Batches(nameof(LightComponent) + "_ambient_light", 1, 512, false, false);
        }

        public override void Initialize()
        {
            base.Initialize();

            _effect = EffectManager.Instance.GetLightEffect();
            // Prepare resize
            ResetRenderTarget();
        }

        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);

            // The origin is at the window's bottom-left, with y increasing upward. Only the
            // ambient quad uses this projection, and it is drawn in window coordinates.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, windowRectangle.Width, 0, windowRectangle.Height, 0, 100000);

            // Rebuilt on every resize so the ambient quad covers the whole window. Each Update
            // replaces its vertex color with the ambient color.
            _ambientQuad = new(0f, 0f, 0f, windowRectangle.Width, windowRectangle.Height, TextureManager.Instance.GetTexture("ambient"), Color.White);
            _ambientQuad.SetVerticesColor(Color.White);
            _ambientQuad.ComputeVerticesPosition();

            ResetRenderTarget();
        }

        /// <summary>
        /// Create/Recreate render target from current window frame
        /// </summary>
        private void ResetRenderTarget()
        {
            // Light render target   
            _renderTarget?.Dispose();
            // Sized from DisplayManager's window frame. The previous target is disposed first, so
            // each resize leaves only one live target.
            _renderTarget = new RenderTarget2D(GraphicsDevice, DisplayManager.Instance.WindowFrame.Width, DisplayManager.Instance.WindowFrame.Height);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            // Prepare lights
            _lightsToDraw.Clear();
            for (int i = 0; i < _lights.Count; ++i)
            {
                _tmpLight = _lights[i];
                // Every registered light must have a ParentActor, since it is read here without a
                // null check. Lights that are off, whose parent is disabled, or that are not on a
                // grid are neither updated nor drawn.
                if (_tmpLight.On && _tmpLight.ParentActor.Enabled && _tmpLight.ParentActor.ParentGrid != null)
                {
                    _tmpLight.Update(elapsedMilliseconds);
                    if (_tmpLight.Displayed)
                    {
                        _lightsToDraw.Add(_tmpLight);
                    }
                }
            }
            // Sorting after filtering sets the draw order for the batch below, lower Index first.
            _lightsToDraw.Sort(_lightSorter);

            // Ambient light
            _ambientLightBatches.Clear();
            // Without an ambient light, the ambient quad is white.
            _ambientColor = AmbientLight != null ? AmbientLight.Color : Color.White;
            _ambientQuad.SetVerticesColor(_ambientColor);
            _ambientLightBatches.Init();
            _ambientLightBatches.AddQuad(_ambientQuad, false);
            _ambientLightBatches.Finish();

            _atlasLightBatchs.Init();

            for (int i = 0; i < _lightsToDraw.Count; ++i)
            {
                _tmpLight = _lightsToDraw[i];
                // Lights without a texture are updated but not batched.
                if (_tmpLight.Texture != null)
                {
                    _atlasLightBatchs.AddQuad(_tmpLight, false);
                }
            }

            _atlasLightBatchs.Finish();

            // Calculate dimmin factor
            _dimmingFactor = LightDimmingFromGlobalCoeffMax - (LightDimmingFromGlobalCoeffMax - LightDimmingFromGlobalCoeffMin) * (_ambientColor.R + _ambientColor.G + _ambientColor.B) / 765.0f;
        }

        public override void Draw(GameTime gameTime)
        {
            // Clear buffer
            _effect.UpdateFromCamera();
            _effect.LightSaturationCoeff = LightSaturationCoeff;
            _effect.LightDimmingCoeff = _dimmingFactor;

            GraphicsDevice.SetRenderTarget(RenderTarget);
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = _blendStateLight;
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            // Cleared to black so unlit areas stay black and, under the additive blend, each light
            // adds onto a zero base.
            GraphicsDevice.Clear(Color.Black);

            _atlasLightBatchs.Draw(GraphicsDevice, _effect);

            // Light 0
            _effect.WorldMatrix = _worldMatrix;
            _effect.ProjectionMatrix = _projectionMatrix;
            _effect.ViewMatrix = _viewMatrix;
            _effect.CameraPosition = Vector2.Zero;
            _effect.LightSaturationCoeff = 1.0f;
            _effect.LightDimmingCoeff = 1.0f;

            _ambientLightBatches.Draw(GraphicsDevice, _effect);

            base.Draw(gameTime);
        }

        public override void Reset()
        {
            // Only empties the registry; the lights stay in their actors' Lights lists.
            _lights.Clear();
        }

        /// <summary>
        /// Called when the map is loaded, lights and flares are still being added, but we need to call init here for the ones who exist
        /// because their quad positions depend on the respective actors positions, which don't change so Init is only called once per light initially
        /// </summary>
        public void InitLights()
        {
            for (int i = 0; i < _lights.Count; ++i)
            {
                _tmpLight = _lights[i];
                _tmpLight.ForceQuadPositionUpdate();
                _tmpLight.Init();
            }

            _atlasLightBatchs.Clear();
        }

        public Light GetLight(string id)
        {
            // A linear search that returns the first light with a matching Id. A null id, or no
            // match, returns null.
            if (id != null)
            {
                foreach (Light light in _lights)
                {
                    if (id == light.Id)
                    {
                        return light;
                    }
                }
            }

            return null;
        }

        public void RemoveLightWithFading(Light light, bool fade, Action callbackAfterRemove)
        {
            if (light != null)
            {
                Logger.Debug("Requesting removing light {0} with {1}fade", light.Id, (fade ? "" : "no "));
                // Removal goes through TimerComponent with a delay of 1 instead of running inline.
                // The light is taken out of its parent's Lights list and out of the registry, then
                // callbackAfterRemove runs. Any exception there is logged, not thrown.
                Action callback = () => {
                    TimerComponent.Instance.AddTimedCallback(1, () =>
                    {
                        try
                        {
                            Logger.Debug("Removing light {0} ", light.Id);
                            if (light.ParentActor != null)
                            {
                                light.ParentActor.Lights.Remove(light);
                            }
                            RemoveLight(light);
                            if (callbackAfterRemove != null)
                            {
                                callbackAfterRemove();
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Warn(e, "Error while fading light out callback");
                        }
                    });
                };

                // Fading works only through a ColorChangingLightFx in the first effect slot. That
                // effect is set to run once toward black at speed 30, and its end callback
                // triggers the removal. In every other case, including a fade request without such
                // an effect, removal is scheduled right away.
                if (fade && light.LightFxs.Count > 0 && light.LightFxs[0] is ColorChangingLightFx)
                {
                    try
                    {
                        ColorChangingLightFx colorChangingLightFx = (ColorChangingLightFx)light.LightFxs[0];
                        colorChangingLightFx.Color2 = Color.Black;
                        colorChangingLightFx.Speed = 30;
                        colorChangingLightFx.Loop = 1;
                        colorChangingLightFx.ResetToLightColor();
                        colorChangingLightFx.EndCallback = (ColorChangingLightFx result) =>
                         {
                             Logger.Debug("Fading light {0} done", light.Id);
                             callback();
                         };
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Error while fading light out");
                    }
                }
                else
                {
                    callback();
                }
            }
        }

        public GlowstickLight CreateGlowstickLight(Actor parent, string lightId)
        {
            // The color comes from the stack if one was pushed; otherwise it is a random entry of
            // GlowstickLight.GLOWSTICK_COLORS.
            return CreateGlowstickLight(parent, lightId, PickGlowstickColor());
        }

        public GlowstickLight CreateGlowstickLight(Actor parent, string lightId, Color lightColor)
        {
            // The light is registered with both its parent actor and this component. AddLight
            // calls Init, which the constructor does not.
            GlowstickLight light = new(parent, lightId, lightColor);
            parent.Lights.Add(light);
            AddLight(light);
            return light;
        }

        public void RemoveGlowstickLight(GlowstickLight light, bool fade)
        {
            // Remove light
            RemoveLightWithFading(light, fade, () =>
            {
                // If on the floor, remove actor
                if (light.ParentActor is GlowstickOnTheFloor)
                {
                    TileLayerComponent.Instance.RemoveSprite(light.ParentActor);
                }
            });
        }

        public void SwitchGlowstickLightColor(GlowstickLight light, Color color, bool fade)
        {
            // The BaseColor setter recolors the light and recentres its color oscillation.
            light.BaseColor = color;
        }

        public Color PickGlowstickColor() {
            // An empty stack gets one random color pushed, so the Pop below always has something
            // to return.
            if (GlowstickColorsStack.Count == 0)
            {
                GlowstickColorsStack.Push(RandomUtil.Random(GlowstickLight.GLOWSTICK_COLORS));
            }
            return GlowstickColorsStack.Pop();
        }

        public void PushGlowstickColor(Color color) {
            GlowstickColorsStack.Push(color);
        }

        public Light AmbientLight
        {
            get
            {
                return _ambientLight;
            }
        }

        public Color AmbientLightColor
        {
            get
            {
                // Returns the color applied during the last Update, not the value just set. A new
                // AmbientLightColor shows here only after the next Update.
                return _ambientColor;
            }
            set
            {
                // The ambient light is created on first use with no parent actor, and this setter
                // does not add it to the registry. Only its Color matters, and Update reads it.
                if (_ambientLight == null)
                {
                    _ambientLight = new Light(null);
                }

                _ambientLight.Color = value;
            }
        }

        public Light AddLight(Light lightToAdd)
        {
            // A light that is already registered is neither added again nor re-initialized.
            if (!_lights.Contains(lightToAdd))
            {
                _lights.Add(lightToAdd);
                lightToAdd.Init();
            }

            return lightToAdd;
        }
        public void AddLight(List<Light> lightsToAdd)
        {
            foreach (Light lightToAdd in lightsToAdd)
            {
                AddLight(lightToAdd);
            }
        }

        /// <summary>
        /// Remove light
        /// </summary>
        /// <param name="lightToRemove">Light</param>
        /// <returns>True if removed, false otherwise</returns>
        public bool RemoveLight(Light lightToRemove)
        {
            return _lights.Remove(lightToRemove);
        }

        /// <summary>
        /// Remove light list
        /// </summary>
        /// <param name="lightsToRemove">Lights to remove</param>
        /// <returns>True if all removed, false otherwise</returns>
        public bool RemoveLight(List<Light> lightsToRemove)
        {
            bool removed = true;

            foreach (Light light in lightsToRemove)
            {
                // RemoveLight is called first so every light gets removed even after one fails.
                // The result is true only if each removal succeeded.
                removed = RemoveLight(light) && removed;
            }

            return removed;
        }

        public void ClearLights()
        {
            _lights.Clear();
        }

        public RenderTarget2D RenderTarget
        {
            get
            {
                return _renderTarget;
            }
        }
    }
