/*
 * Hands the test to a function registered under Id in the current map's CustomMap, passing this
 * condition and the activator.
 */
using game.actor;
using game.level;
using game.level.custo;
using game.xml;
namespace game.interaction.condition.advanced
{
	public class JavaCondition : Condition
	{
		public string Id;

		public JavaCondition() : base(ConditionType.ADVANCED_JAVA_CONDITION)
		{

		}

		public override bool Test(Actor activator, Actor activated)
		{
			CustomMap cusMap = LevelComponent.Instance.CurrentMap.CustomMap;
			if (cusMap != null)
			{
				JavaConditionTest<JavaCondition, Actor> test = cusMap.CustomConditions[this.Id];
				if (test != null)
				{
					return test.Invoke(this, activator);
				}
			}

			// This is reached when there is no custom map or the lookup returned null. In that
			// case the condition throws instead of returning false.
			throw new System.InvalidOperationException();
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}
	}
}
