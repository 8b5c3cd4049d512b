/*
 * A condition that passes unconditionally, whatever actors it is given, and reads no XML
 * attributes.
 */
using game.actor;
using game.xml;
namespace game.interaction.condition.advanced
{
	public class ConditionElse : Condition
	{
		public ConditionElse() : base(ConditionType.CONDITION_ELSE)
		{
		}

		public override bool Test (Actor activator, Actor activated)
		{
			return true;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
		}
	}
}
