/*
 * Loads shader assets from the effect-gl folder under the content directory and wraps each one in
 * its matching effect class. A single lazily created instance is shared through Instance. Its
 * ContentManager field must be assigned before any getter runs, since every getter calls Load on
 * it. Each call builds a new wrapper around the loaded asset.
 */
using System;
using game.camera;
using game.common;
using game.component;
using game.logger;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    public class EffectManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(EffectManager));

        /// <summary>
        /// Evaluated once, when the type is first used, from the value of
        /// SettingsGlobal.ContentDirectory at that moment.
        /// </summary>
        public static string BasePath = string.Format("{0}/effect-gl", SettingsGlobal.ContentDirectory);
        public ContentManager ContentManager;

        private static readonly Lazy<EffectManager> Lazy = new Lazy<EffectManager>(() => new EffectManager());
        public static EffectManager Instance => Lazy.Value;

        public BaseEffect GetBaseEffect(string effectName)
        {
            // Logs the full asset path, for example "<content>/effect-gl/MaskEffect" when called
            // from GetMaskEffect.
            Logger.Info("Loading shader {0}", string.Format("{0}/{1}", BasePath, effectName));
            return new BaseEffect(effectName,
                ContentManager.Load<Effect>(string.Format("{0}/{1}", BasePath, effectName)));
        }

        public StandardEffect GetStandardEffect()
        {
            return new StandardEffect(ContentManager.Load<Effect>(string.Format("{0}/StandardEffect", BasePath)));
        }

        public BlendEffect GetBlendEffect(BlendEffect.ColorEffectType colorEffectType)
        {
            return new BlendEffect(ContentManager.Load<Effect>(string.Format("{0}/BlendEffect{1}", BasePath, colorEffectType)));
        }

        public LightEffect GetLightEffect()
        {
            return new LightEffect(ContentManager.Load<Effect>(string.Format("{0}/LightEffect", BasePath)));
        }

        /// <summary>
        /// The enum value's name is appended to the path and the same value is stored on the
        /// wrapper, so the loaded asset and its recorded type stay matched.
        /// </summary>
        public SceneEffect GetSceneEffect(SceneEffect.EffectType sceneEffectType)
        {
            return new SceneEffect(
                ContentManager.Load<Effect>(string.Format("{0}/SceneEffect{1}", BasePath, sceneEffectType)),
                sceneEffectType);
        }

        public UiEffect GetUiEffect()
        {
            return new UiEffect(ContentManager.Load<Effect>(string.Format("{0}/UiEffect", BasePath)));
        }

        public BaseEffect GetMaskEffect()
        {
            return GetBaseEffect("MaskEffect");
        }
    }
}
