/*
 * Converts a filter expression tree from the data collection library into this library's own
 * expression types, recursing through n-ary nodes. Any node type it does not recognise yields
 * null.
 */
using C1.DataCollection;
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.DataFilter
{
	internal static class DataFilterExpressionEx
	{
		public static Expression ToDataFilterExpression(this FilterExpression filterExp)
		{
			if (filterExp is FilterNaryExpression nExpression)
			{
				// An n-ary node whose first child is a text expression collapses into a single
				// text expression. The child values are joined with spaces, and the operation,
				// path and match flags come from the first child. For example, children "red" and
				// "blue" give Value "red blue".
				var firstExp = nExpression.Expressions[0] as FilterTextExpression;
				if (firstExp != null)
				{
					var valueList = new List<string>();
					foreach (FilterTextExpression ex in nExpression.Expressions)
					{
						valueList.Add(ex.Value.ToString());
					}

					return new TextExpression()
					{
						FilterOperation = firstExp.FilterOperation,
						PropertyName = firstExp.FilterPath,
						Value = string.Join(" ", valueList),
						MatchCase = firstExp.MatchCase,
						MatchWholeWord = firstExp.MatchWholeWord
					};
				}
				else
				{
					// Otherwise the combination is kept and each child is converted recursively.
					return new CombinationExpression(
						nExpression.FilterCombination,
						nExpression.Expressions.Select(fe => fe.ToDataFilterExpression())
					);
				}
			}
			else if (filterExp is FilterTextExpression textExpression)
			{
				return new TextExpression()
				{
					FilterOperation = textExpression.FilterOperation,
					PropertyName = textExpression.FilterPath,
					Value = textExpression.Value,
					MatchCase = textExpression.MatchCase,
					MatchWholeWord = textExpression.MatchWholeWord
				};
			}
			else if (filterExp is FilterOperationExpression operationExpression)
			{
				return new OperationExpression()
				{
					FilterOperation = operationExpression.FilterOperation,
					PropertyName = operationExpression.FilterPath,
					Value = operationExpression.Value
				};
			}

			return null;
		}
	}
}
