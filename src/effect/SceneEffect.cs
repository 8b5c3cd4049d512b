/*
 * Wraps a full-screen shader effect tagged with one EffectType and pushes its tuning values to the
 * shader. Each setter caches its value and writes the shader parameter only when the value changes
 * and the shader declares that parameter, so one class serves shaders that use different subsets.
 * Blur weights and offsets depend on the current strength, so SetStrength should run before
 * SetBlurArrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
	public class SceneEffect : BaseEffect
	{
		public enum EffectType
		{
			None,
			Water,
			Blur,
			BlurStrong,
			Drunk,
			Chromatic,
			Heat,
			CRT,
			FadedEdges,
			Scanlines
		}

		private RenderTarget2D _renderTarget;
		private readonly EffectType _effectType;
		private float _effectStrength;
		private float _effectSpeed;
		private float _effectAmplitude;

		// Blur
		private const int BLUR_SAMPLES = 15;
		/// <summary>
		/// Fifteen taps centered on index 7, so tap offsets run from -7 to +7.
		/// </summary>
		private readonly float[] _blurGaussianArray = new float[BLUR_SAMPLES]; // 7*2+1
		private readonly float[] _blurOffsetXArray = new float[BLUR_SAMPLES];
		private readonly float[] _blurOffsetYArray = new float[BLUR_SAMPLES];

		protected internal SceneEffect(Effect effect, EffectType effectType) : base("SceneEffect", effect)
		{
			_effectType = effectType;
		}

		/// <summary>
		/// Feeds the game timer's total milliseconds, cast to float, to shaders that animate over
		/// time.
		/// </summary>
		public void UpdateGlobalTime()
		{
			if (Parameters["GlobalTime"] != null)
			{
				Parameters["GlobalTime"].SetValue((float) timer.GameTimer.TotalMilliseconds);
			}
		}

		public RenderTarget2D RenderTarget
		{
			set
			{
				if (_renderTarget == value)
				{
					return;
				}

				_renderTarget = value;
				if (Parameters["RenderTarget"] != null)
				{
					Parameters["RenderTarget"].SetValue(value);
				}
			}
		}

		/// <summary>
		/// The cached fields start at 0, so a first call with 0 writes nothing to the shader.
		/// </summary>
		public void SetAmplitude(float amplitude)
		{
			if (_effectAmplitude != amplitude)
			{
				_effectAmplitude = amplitude;
				if (Parameters["EffectAmplitude"] != null)
				{
					Parameters["EffectAmplitude"].SetValue(_effectAmplitude);
				}
			}
		}

		public void SetSpeed(float speed)
		{
			if (_effectSpeed != speed)
			{
				_effectSpeed = speed;
				if (Parameters["EffectSpeed"] != null)
				{
					Parameters["EffectSpeed"].SetValue(_effectSpeed);
				}
			}
		}

		public void SetStrength(float strength)
		{
			if (_effectStrength != strength)
			{
				_effectStrength = strength;
				if (Parameters["EffectStrength"] != null)
				{
					Parameters["EffectStrength"].SetValue(_effectStrength);
				}
			}
		}

		public void SetBlurArrays()
		{
			ComputeBlur();

			if (Parameters["BlurGaussianArray"] != null)
				Parameters["BlurGaussianArray"].SetValue(_blurGaussianArray);
			if (Parameters["BlurOffsetXArray"] != null)
				Parameters["BlurOffsetXArray"].SetValue(_blurOffsetXArray);
			if (Parameters["BlurOffsetYArray"] != null)
				Parameters["BlurOffsetYArray"].SetValue(_blurOffsetYArray);
		}

		/// <summary>
		/// Weight i is Gaussian(strength, i - 7) and is not normalized, so the center tap is always
		/// 1. With strength 2, the outermost taps get exp(-49/8), about 0.002. Each offset is the
		/// tap distance divided by the viewport size.
		/// </summary>
		private void ComputeBlur()
		{
			int center = (BLUR_SAMPLES - 1) / 2;
			for (int i = 0; i < BLUR_SAMPLES; i++)
			{
				_blurGaussianArray[i] = Gaussian(_effectStrength, i - center);
				_blurOffsetXArray[i] = (i - center) / ViewportWidth;
				_blurOffsetYArray[i] = (i - center) / ViewportHeight;
			}
		}

		private float Gaussian(float sigma, float x)
		{
			return (float) System.Math.Exp(-(x * x) / (2d * sigma * sigma));
		}

		public override string ToString()
		{
			return _effectType.ToString();
		}
	}
}
