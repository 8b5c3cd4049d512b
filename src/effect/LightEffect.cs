/*
 * Wraps the light shader and turns single light coefficients into the shader's vectors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    public class LightEffect : BaseEffect
    {
        protected internal LightEffect(Effect effect) : base("LightEffect", effect)
        { }

        public float LightDimmingCoeff
        {
            set
            {
                // The scalar becomes an RGB vector with alpha fixed at 1, so 0.5 gives (0.5, 0.5,
                // 0.5, 1). No value is cached, so every set writes again.
                if (Parameters["LightDimming"] != null)
                {
                    Parameters["LightDimming"].SetValue(new Vector4(value, value, value, 1));
                }
            }
        }
        
        public float LightSaturationCoeff
        {
            set
            {
                if (Parameters["LightSaturation"] != null)
                {
                    Parameters["LightSaturation"].SetValue(new Vector4(value, value, value, 1));
                }
            }
        }
    }
}
