/*
 * Keeps the hero solid on every frame. The hero is looked up on each Update until found, then set
 * solid whenever its Solid differs from SolidTrue.
 */
using game.actor;
using game.component;
using game.interactive;

namespace game.level.custo
{
	public class Map_05_Sintranet_Pool : CustomMap
	{
		public override void Update(int elapsedMilliseconds)
		{
			if (_hero == null)
			{
				_hero = InteractivesComponent.Instance.GetHero(false);
			}
			if (_hero != null && _hero.InteractiveObject.Solid != InteractiveObject.SolidTrue)
			{
				_hero.InteractiveObject.SetSolid(true);
			}
			base.Update(elapsedMilliseconds);
		}

		private Hero? _hero;
	}
}
