using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using game.actor;
using game.interaction;
using game.interaction.action;
using game.interaction.condition;
using game.interaction.condition.advanced;
using game.interaction.condition.general;
using game.xml;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules level scripts rest on, without a graphics device: the factories, conditions with their comparators and
    /// operators, and the else branch.
    /// </summary>
    public class ScriptingTests
    {
        private static Xmlnode Node(string xml)
        {
            Xmlnode Convert(XElement element, Xmlnode parent)
            {
                var node = new Xmlnode { Name = element.Name.LocalName, Parent = parent };
                foreach (var attribute in element.Attributes()) node.Attributes[attribute.Name.LocalName] = attribute.Value;
                node.Children.AddRange(element.Elements().Select(child => Convert(child, node)));
                return node;
            }
            return Convert(XElement.Parse(xml), null);
        }

        private static Condition Condition(string xml)
        {
            var node = Node(xml);
            var condition = game.interaction.condition.Condition.GetCondition(node.GetAttribute("type"));
            condition.ImportData(node);
            return condition;
        }

        // true and false conditions that need no running game: else is always true, quests are empty by design
        private static Condition True => new ConditionElse();
        private static Condition False => Condition("<condition type='quest_started'/>");
        private static ConditionOperator Op(string type) => new ConditionOperator(ConditionOperatorType.Get(type));

        private static bool Multiple(params object[] parts)
        {
            var multiple = new MultipleCondition();
            multiple.ConditionComponents.AddRange(parts);
            return multiple.Test(null, null);
        }

        private sealed class Record : InteractionAction
        {
            public readonly List<string> Log;
            private readonly string _name;
            public Record(List<string> log, string name) : base(InteractionActionType.OUTPUT_LOG) { Log = log; _name = name; }
            public override void Resolve(Actor activator, Actor activated) => Log.Add(_name);
        }

        [Fact]
        public void FactoriesTurnEveryTypeNameIntoItsClass()
        {
            foreach (ConditionType type in Enum.GetValues(typeof(ConditionType)))
            {
                var condition = game.interaction.condition.Condition.GetCondition(type.ToString().ToLowerInvariant());
                Assert.True(condition != null && condition.Type == type, type.ToString());
            }

            // LAMBDA is built in code only
            var codeOnly = new[] { InteractionActionType.ADVANCED_LAMBDA_ACTION };
            foreach (InteractionActionType type in Enum.GetValues(typeof(InteractionActionType)))
            {
                if (codeOnly.Contains(type)) continue;
                var action = InteractionAction.GetAction(type.ToString().ToLowerInvariant());
                Assert.True(action != null && action.Type == type, type.ToString());
            }

            Assert.Null(InteractionAction.GetAction("no_such_action"));
            Assert.Null(game.interaction.condition.Condition.GetCondition(""));
            Assert.IsType<TestVariableInt>(Condition("<condition type='GENERAL_TEST_VARIABLE_INT' name='a' value='2'/>"));
        }

        [Fact]
        public void ComparatorsAreReadFromTheOperatorAttribute()
        {
            Assert.Equal(ConditionComparatorType.SUPERIOR_OR_EQUAL,
                ((TestVariableInt)Condition("<condition type='general_test_variable_int' name='a' value='2' operator='superior_or_equal'/>")).Operator);
            Assert.Equal(ConditionComparatorType.EQUAL,
                ((TestVariableInt)Condition("<condition type='general_test_variable_int' name='a' value='2'/>")).Operator);
            var health = (game.interaction.condition.being.HasHealth)Condition("<condition type='being_has_health' id='nurse' health='50' operator='inferior'/>");
            Assert.Equal(ConditionComparatorType.INFERIOR, health.comparator);
            Assert.Equal(50, health.health);
        }

        [Fact]
        public void MultipleConditionsFollowAndOrNotAndParentheses()
        {
            Assert.True(Multiple(True, Op("OPERATOR_AND"), True));
            Assert.False(Multiple(True, Op("operator_and"), False));
            Assert.True(Multiple(False, Op("operator_or"), True));
            Assert.True(Multiple(True, Op("operator_and"), Op("operator_not"), False));
            Assert.False(Multiple(Op("operator_not"), Op("operator_not"), False));
            // false and (false or true) is false; (false and false) or true is true
            Assert.False(Multiple(False, Op("operator_and"), Op("parenthesis_open"), False, Op("operator_or"), True, Op("parenthesis_close")));
            Assert.True(Multiple(Op("parenthesis_open"), False, Op("operator_and"), False, Op("parenthesis_close"), Op("operator_or"), True));
        }

        [Fact]
        public void ConditionsResolveTheFirstTrueOneElseTheElse()
        {
            var log = new List<string>();
            var conditions = new ConditionContainer();
            var otherwise = new ConditionElse();
            otherwise.AddInteraction(new Record(log, "else"));
            conditions.AddInteraction(otherwise);
            var never = False;
            never.AddInteraction(new Record(log, "never"));
            conditions.AddInteraction(never);
            Assert.Same(otherwise, conditions.Interactions.Last());

            conditions.Resolve(null, null);
            Assert.Equal(new[] { "else" }, log);

            var multiple = new MultipleCondition();
            multiple.ConditionComponents.AddRange(new object[] { True, Op("operator_and"), Op("operator_not"), False });
            multiple.AddInteraction(new Record(log, "multiple"));
            conditions.AddInteraction(multiple);
            conditions.Resolve(null, null);
            Assert.Equal(new[] { "else", "multiple" }, log);
        }
    }
}
