/*
 * Reads a persisted variable as text, parses it as an integer and compares it with Value, using
 * the comparator from the operator attribute.
 */
using game.actor;
using game.logger;
using game.persistence;
using game.util;
using game.xml;
using System;
namespace game.interaction.condition.general
{
	public class TestVariableInt : Condition
	{
		static readonly Logger Logger = LogManager.GetLogger(typeof(TestVariableInt));
		public string Name;
		public int Value;
		public ConditionComparatorType Operator;

		public TestVariableInt() : base(ConditionType.GENERAL_TEST_VARIABLE_INT)
		{
		}

		public override bool Test(Actor activator, Actor activated)
		{
			string varString = PersistenceManager.Instance.VariablePersistenceManager.GetVarString(Name);
			try
			{
				int varInt = 0;
				// A missing or blank variable counts as 0. For example, SUPERIOR_OR_EQUAL with
				// Value 0 then passes.
				if (!string.IsNullOrWhiteSpace(varString))
				{
					varInt = int.Parse(varString);
				}
				else
				{
					Logger.Warn("Value not found , using 0");
				}

				bool result = false;
				// A comparator outside these five leaves the result false.
				if (ConditionComparatorType.INFERIOR == this.Operator)
				{
					result = varInt < this.Value;
				}
				else if (ConditionComparatorType.INFERIOR_OR_EQUAL == this.Operator)
				{
					result = varInt <= this.Value;
				}
				else if (ConditionComparatorType.EQUAL == this.Operator)
				{
					result = varInt == this.Value;
				}
				else if (ConditionComparatorType.SUPERIOR_OR_EQUAL == this.Operator)
				{
					result = varInt >= this.Value;
				}
				else if (ConditionComparatorType.SUPERIOR == this.Operator)
				{
					result = varInt > this.Value;
				}
				return result;
			}
			catch (Exception)
			{
				// Reached when the text is not an integer and int.Parse throws; the warning is
				// logged and the test fails.
				Logger.Warn("Error while parsing value : {0}", varString);
			}
			return false;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Name = node.GetAttribute(Interaction.NAME);
			Value = node.GetIntAttribute("value");
			// If parsing the operator attribute throws, the comparator falls back to EQUAL.
			try
			{
				this.Operator = EnumUtil.ParseEnum<ConditionComparatorType>(node.GetAttribute("operator"), true);
			}
			catch (Exception)
			{
				Operator = ConditionComparatorType.EQUAL;
			}
		}
	}
}
