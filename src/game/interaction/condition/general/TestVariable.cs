/*
 * Asks the variable persistence store whether the variable named by the name attribute holds the
 * value attribute. Both actors are ignored.
 */
using game.actor;
using game.persistence;
using game.xml;
namespace game.interaction.condition.general
{
	public class TestVariable : Condition
	{
		public string Name;
		public string Value;

		public TestVariable() : base(ConditionType.GENERAL_TEST_VARIABLE)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			return PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue(Name, Value);
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Name = node.GetAttribute(Interaction.NAME);
			Value = node.GetAttribute("value");
		}
	}
}
