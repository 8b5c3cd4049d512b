/*
 * Defines the tokens that join conditions in a MultipleCondition expression: open and close
 * parenthesis, AND, OR and NOT. ConditionOperator wraps one ConditionOperatorType as an
 * Interaction whose Resolve and import do nothing. Each type instance carries a symbol and a
 * display label.
 */
using game.actor;
using game.util;
using game.xml;
namespace game.interaction.condition.advanced
{
	public class ConditionOperator : Interaction
	{
		public ConditionOperatorType Type;

		public ConditionOperator(ConditionOperatorType type) : base(type.ToString())
		{
			Type = type;
		}

		public override void Resolve (Actor activator, Actor activated)
		{
			
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{

		}

		/// <summary>
		/// The symbol, such as "&amp;&amp;", which MultipleCondition writes into its error log.
		/// </summary>
		public string Value { get { return this.Type.Value; } }
	}

	public class ConditionOperatorType : EnumPseudo
	{
		public readonly string Value;
		public readonly string Label;

		/// <summary>
		/// For the parentheses the label is the symbol itself.
		/// </summary>
		private ConditionOperatorType(string value) : this(value, value)
		{

		}

		private ConditionOperatorType(string value, string label)
		{
			this.Value = value;
			this.Label = label;
		}

		public static ConditionOperatorType PARENTHESIS_OPEN = new ConditionOperatorType("(");
		public static ConditionOperatorType PARENTHESIS_CLOSE = new ConditionOperatorType(")");
		public static ConditionOperatorType OPERATOR_AND = new ConditionOperatorType("&&", "AND");
		public static ConditionOperatorType OPERATOR_OR = new ConditionOperatorType("||", "OR");
		public static ConditionOperatorType OPERATOR_NOT = new ConditionOperatorType("not", "NOT");

		/// <summary>
		/// Holds all five instances in declaration order.
		/// </summary>
		public static ConditionOperatorType[] Values = { ConditionOperatorType.PARENTHESIS_OPEN,
														ConditionOperatorType.PARENTHESIS_CLOSE,
														ConditionOperatorType.OPERATOR_AND,
														ConditionOperatorType.OPERATOR_OR,
														ConditionOperatorType.OPERATOR_NOT
														};

		/// <summary>
		/// Matches field names case-insensitively, so "operator_and" returns OPERATOR_AND. Symbols
		/// such as "&amp;&amp;" or "(" give null. A null name throws, because ToUpperInvariant is
		/// called on it.
		/// </summary>
		public static ConditionOperatorType Get(string name)
		{
			name = name.ToUpperInvariant();
			switch (name)
			{
				case "PARENTHESIS_OPEN":
					return PARENTHESIS_OPEN;
				case "PARENTHESIS_CLOSE":
					return PARENTHESIS_CLOSE;
				case "OPERATOR_AND":
					return OPERATOR_AND;
				case "OPERATOR_OR":
					return OPERATOR_OR;
				case "OPERATOR_NOT":
					return OPERATOR_NOT;
				default:
					return null;
			}
		}
	}
}
