/*
 * Plain shader wrapper registered as StandardEffect, adding nothing to BaseEffect.
 */
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
	public class StandardEffect : BaseEffect
	{
		protected internal StandardEffect(Effect effect) : base("StandardEffect", effect)
		{
			// nothing to do
		}
	}
}
