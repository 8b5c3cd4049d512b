/*
 * Reports the hero's Crawling flag regardless of the actors passed in.
 */
using game.actor;
using game.component;
namespace game.interaction.condition.hero
{
	public class IsCrouched : Condition
	{
		public IsCrouched() : base(ConditionType.HERO_IS_CROUCHED)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return InteractivesComponent.Instance.GetHero(true).Crawling;
		}
	}
}
