/*
 * Passes when the activator's Id equals the id attribute. A null activator fails, and the
 * activated actor is ignored.
 */
using game.actor;
using game.xml;
namespace game.interaction.condition.general
{
	public class TestActivatorId : Condition
	{
		public string Id;

		public TestActivatorId() : base(ConditionType.GENERAL_TEST_ACTIVATOR_ID)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return activator != null && Id == activator.Id;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}
	}
}
