/*
 * Extends the shared shader wrapper with the parameters of the final blend pass: the scene and
 * light render targets, a light coefficient, gamma, a color-effect factor and a global time. Each
 * setter compares against the last value it stored and returns early on a match, so calling them
 * every frame only touches the shader when something changes. The ColorEffectType value picks
 * which compiled variant EffectManager loads.
 */
using game.timer;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    public class BlendEffect : BaseEffect
    {
        /// <summary>
        /// The value's name is appended to "BlendEffect" in the asset path, so Sepia loads
        /// BlendEffectSepia and None loads BlendEffectNone.
        /// </summary>
        public enum ColorEffectType
        {
            None,
            BlackWhite,
            BlackWhiteRed,
            Sepia
        }

        private RenderTarget2D _renderTargetScene;
        private RenderTarget2D _renderTargetLight;
        private float _lightCoeff;
        private float _gamma;
        private float _colorEffectFactor;

        protected internal BlendEffect(Effect effect) : base("BlendEffect", effect)
        {
        }

        /// <summary>
        /// Sends the game timer's total milliseconds as a float; unlike the other setters it writes
        /// on every call without comparing.
        /// </summary>
        public void UpdateGlobalTime()
        {
            if (Parameters["GlobalTime"] != null)
            {
                Parameters["GlobalTime"].SetValue((float) GameTimer.TotalMilliseconds);
            }
        }

        public RenderTarget2D RenderTargetScene
        {
            set
            {
                // The cached field starts as null, so assigning null first is skipped and the
                // shader keeps its own value; the float setters behave the same way for 0.
                if (_renderTargetScene == value)
                    return;
                _renderTargetScene = value;
                if (Parameters["RenderTargetScene"] != null)
                {
                    Parameters["RenderTargetScene"].SetValue(value);
                }
            }
        }

        public RenderTarget2D RenderTargetLight
        {
            set
            {
                if (_renderTargetLight == value)
                    return;
                _renderTargetLight = value;
                if (Parameters["RenderTargetLight"] != null)
                {
                    Parameters["RenderTargetLight"].SetValue(value);
                }
            }
        }

        public float LightCoeff
        {
            set
            {
                if (_lightCoeff == value) return;
                _lightCoeff = value;
                if (Parameters["LightCoeff"] != null)
                {
                    Parameters["LightCoeff"].SetValue(value);
                }
            }
        }

        public float Gamma
        {
            set
            {
                if (_gamma == value) return;
                _gamma = value;
                if (Parameters["Gamma"] != null)
                {
                    Parameters["Gamma"].SetValue(value);
                }
            }
        }

        public float ColorEffectFactor
        {
            set
            {
                if (_colorEffectFactor == value) return;
                _colorEffectFactor = value;
                if (Parameters["ColorEffectFactor"] != null)
                {
                    Parameters["ColorEffectFactor"].SetValue(value);
                }
            }
        }
    }
}
