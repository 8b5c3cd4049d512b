/*
 * Passes exactly when the game-wide Game.Debug flag is set, ignoring both actors.
 */
using game.actor;
namespace game.interaction.condition.general
{
	public class TestDebugMode : Condition
	{
		public TestDebugMode() : base(ConditionType.GENERAL_TEST_DEBUG)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return Game.Debug;
		}
	}
}
