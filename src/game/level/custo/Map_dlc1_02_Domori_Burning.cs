/*
 * Assigns, before the base init runs, an ExtraPredicate that excludes the being with id "snake".
 * When a hero is found, it also gives the hero three injury sounds.
 */
using game.actor;
using game.component;

namespace game.level.custo
{
	public class Map_dlc1_02_Domori_Burning : ReflectionMap
	{
		public override void InitCustomMap()
		{
			ExtraPredicate = being => being.Id != "snake";
			Hero? hero = InteractivesComponent.Instance.GetHero(true);
			if (hero != null)
			{
				hero.DamageSounds = new string[] { "Domori injure 01", "Domori injure 02", "Domori injure 03" };
			}
			base.InitCustomMap();
		}
	}
}
