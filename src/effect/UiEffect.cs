/*
 * Wraps the shader used for UI drawing and forwards alpha, gamma, an on/off CRT mode, a scissor
 * rectangle and the game time. Each setter writes a shader parameter only when its cached value
 * changes and the shader declares that parameter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.timer;

namespace game.effect
{
	public class UiEffect : BaseEffect
	{
		public enum EffectType
		{
			None,
			CRT
		}

		/// <summary>
		/// These start at 0, None and an empty rectangle, so setting those exact values first
		/// writes nothing to the shader.
		/// </summary>
		private float _alpha;
		private float _gamma;
		private EffectType _effect;
		private Rectangle _scissoring;

		protected internal UiEffect(Effect effect) : base("UiEffect", effect)
		{
			// nothing to do
		}

		public void UpdateGlobalTime()
		{
			if (Parameters["GlobalTime"] != null)
			{
				Parameters["GlobalTime"].SetValue((float) GameTimer.TotalMilliseconds);
			}
		}

		public float Alpha
		{
			set
			{
				if (_alpha == value)
				{
					return;
				}
				_alpha = value;
				if (Parameters["Alpha"] != null)
				{
					Parameters["Alpha"].SetValue(value);
				}
			}
		}

		public float Gamma
		{
			set
			{
				if (_gamma == value)
				{
					return;
				}

				_gamma = value;
				if (Parameters["Gamma"] != null)
				{
					Parameters["Gamma"].SetValue(value);
				}
			}
		}

		public void SetCRTEffect()
		{
			if (_effect != EffectType.CRT)
			{
				_effect = EffectType.CRT;
				if (Parameters["Effect"] != null)
				{
					// The mode reaches the shader as a float: None is 0 and CRT is 1.
					Parameters["Effect"].SetValue((float) EffectType.CRT);
				}
			}
		}

		public void SetNoEffect()
		{
			if (_effect != EffectType.None)
			{
				_effect = EffectType.None;
				if (Parameters["Effect"] != null)
				{
					Parameters["Effect"].SetValue((float) EffectType.None);
				}
			}
		}

		public Rectangle Scissoring
		{
			set
			{
				if (_scissoring == value)
				{
					return;
				}

				_scissoring = value;
				if (Parameters["ViewportScissoring"] != null)
				{
					// Packed as X, Y, Width, Height into one Vector4.
					Parameters["ViewportScissoring"].SetValue(new Vector4(_scissoring.X, _scissoring.Y, _scissoring.Width, _scissoring.Height));
				}
			}
		}
	}
}
