/*
 * Passes when the activator's Id equals Hero.ID; a null activator fails.
 */
using game.actor;
namespace game.interaction.condition.general
{
	public class TestActivatorHero : Condition
	{
		public TestActivatorHero() : base(ConditionType.GENERAL_TEST_ACTIVATOR_HERO)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return activator != null && Hero.ID == activator.Id;
		}
	}
}
