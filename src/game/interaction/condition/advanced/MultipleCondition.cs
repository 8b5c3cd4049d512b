/*
 * Evaluates a flat list of Condition and ConditionOperator tokens as a boolean expression with
 * parentheses, NOT, AND and OR. EvaluateMultipleConditions scans the tokens, keeping a stack of
 * lists with one list per open parenthesis. Each closed group is reduced to a bool by
 * EvaluatePart. EvaluatePart applies NOT prefixes, then folds AND and OR strictly left to right,
 * with no precedence between them. Any exception raised during evaluation is logged together with
 * the token list, and the test gives false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using game.actor;
using game.logger;
using game.xml;
namespace game.interaction.condition.advanced
{
	public class MultipleCondition : Condition
	{
		static readonly Logger Logger = LogManager.GetLogger(typeof(MultipleCondition));

		public string Id;

		/// <summary>
		/// Holds a mix of Condition and ConditionOperator objects; nothing in this class fills it,
		/// and import reads only Id.
		/// </summary>
		public readonly List<object> ConditionComponents = new List<object>();

		public MultipleCondition() : base(ConditionType.ADVANCED_MULTIPLE_CONDITION)
		{

		}

		public override bool Test(Actor activator, Actor activated)
		{
			try
			{
				return EvaluateMultipleConditions(ConditionComponents, activator, activated);
			}
			catch (Exception)
			{
				// Rebuilds the expression as text for the log, writing operators as their symbols
				// and conditions as their Type.
				StringBuilder conditionComponentsAsStringBuilder = new StringBuilder();
				foreach (object conditionComponent in ConditionComponents)
				{
					if (conditionComponent is ConditionOperator conditionOperatorInList)
					{
						conditionComponentsAsStringBuilder.Append(" ").Append(conditionOperatorInList.Value);
					}
					else if (conditionComponent is Condition conditionInList)
					{
						conditionComponentsAsStringBuilder.Append(" ").Append(conditionInList.Type);
					}
				}
				Logger.Error("Error while trying to resolve expression : {0}", conditionComponentsAsStringBuilder);
			}
			return false;
		}

		public override void ImportFromXmlAttributes(Xmlnode node)
		{
			Id = node.GetAttribute(Interaction.ID);
		}

		private static bool EvaluateMultipleConditions(List<object> conditionComponents, Actor activator, Actor activated)
		{
			// Each stack entry is the token list of one open parenthesis level; the bottom entry
			// is the top-level expression.
			Stack<List<object>> stackOfConditionParts = new Stack<List<object>>();

			List<object> currentCond = new List<object>();

			stackOfConditionParts.Push(currentCond);

			// build the condition stack tree
			for (int i = 0; i < conditionComponents.Count; i++)
			{
				object conditionPart = conditionComponents[i];
				if (conditionPart is ConditionOperator && ((ConditionOperator)conditionPart).Type == ConditionOperatorType.PARENTHESIS_OPEN)
				{
					currentCond = new List<object>();
					stackOfConditionParts.Push(currentCond);
				}
				else if (conditionPart is ConditionOperator && ((ConditionOperator)conditionPart).Type == ConditionOperatorType.PARENTHESIS_CLOSE)
				{
					// A closed group is evaluated at once and replaced in the enclosing list by
					// its bool result, which EvaluatePart accepts like a condition. An unmatched
					// close parenthesis pops the top-level list, so Peek then throws on the empty
					// stack and Test catches the exception.
					List<object> partToEvaluate = stackOfConditionParts.Pop();
					currentCond = stackOfConditionParts.Peek();
					bool intermResult = EvaluatePart(partToEvaluate, activator, activated);
					currentCond.Add(intermResult);
				}
				else
				{
					currentCond.Add(conditionPart);
				}
			}

			// If parentheses are left unclosed, this pops the innermost open group rather than the
			// top-level list.
			return EvaluatePart(stackOfConditionParts.Pop(), activator, activated);
		}

		private static bool EvaluatePart(List<object> components, Actor activator, Actor activated)
		{
			bool result = false;

			// parse the components from 5-5-5 to conditions[] and operators[] like for "5==5 && 5==5"
			List<ConditionOperator> operators = new List<ConditionOperator>(components.Count / 2 + 1);
			List<bool> conditionsResults = new List<bool>(operators.Count);

			for (int j = components.Count - 1; j >= 0; j--)
			{
				object conditionPart = components[j];
				if (conditionPart is ConditionOperator)
				{
					operators.Insert(0, (ConditionOperator)conditionPart);
				}
				else if (conditionPart is Condition || conditionPart is bool)
				{
					// look for conditions that are prefixed with not ( like for "not 5==5")
					bool invert = false;
					// Each adjacent NOT toggles invert, so "not not A" yields A. The NOT tokens
					// are consumed by decrementing j and never reach the operators list.
					bool goLook = j >= 1;
					while (goLook)
					{
						object possibleOperatorNot = components[j - 1];
						if (possibleOperatorNot is ConditionOperator && ((ConditionOperator)possibleOperatorNot).Type == ConditionOperatorType.OPERATOR_NOT)
						{
							invert = !invert;
							j--;
							goLook = j >= 1;
						}
						else
						{
							goLook = false;
						}
					}

					bool conditionResult = false;
					if (conditionPart is Condition condInlist)
					{
						conditionResult = condInlist.Test(activator, activated);
					}
					else if (conditionPart is bool)
					{
						conditionResult = (bool)conditionPart;
					}

					if (invert)
					{
						conditionResult = !conditionResult;
					}

					conditionsResults.Insert(0, conditionResult);
				}
			}

			// For operands A, B, C and operators OR, AND, the fold computes (A || B) && C. For
			// example, A=true, B=false, C=false gives false. Every condition has already been
			// tested, since there is no short-circuit. An empty group throws here.
			result = conditionsResults[0];
			for (int j = 0; j < operators.Count; j++)
			{
				ConditionOperatorType op = operators[j].Type;
				bool conditionResult = conditionsResults[j + 1];
				if (op == ConditionOperatorType.OPERATOR_AND)
				{
					result &= conditionResult;
				}
				else if (op == ConditionOperatorType.OPERATOR_OR)
				{
					result |= conditionResult;
				}
				else
				{
					// An operator other than AND or OR, such as a stray NOT, is skipped with a
					// warning, and its right operand is ignored.
					Logger.Warn("Unexpected operator at this position");
				}
			}

			return result;
		}
	}
}
