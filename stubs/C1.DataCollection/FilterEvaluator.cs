// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterEvaluator: decides whether an item matches a filter expression tree.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace C1.DataCollection
{
    internal static class FilterEvaluator
    {
        /// <summary>
        /// Whether <paramref name="item"/> matches <paramref name="expression"/> (null matches everything).
        /// </summary>
        public static bool Matches(object item, FilterExpression expression)
        {
            switch (expression)
            {
                case null:
                    return true;
                case FilterNaryExpression nary:
                    return nary.FilterCombination == FilterCombination.And
                        ? nary.Expressions.All(e => Matches(item, e))
                        : nary.Expressions.Count == 0 || nary.Expressions.Any(e => Matches(item, e));
                case FilterOperationExpression operation:
                    var text = operation as FilterTextExpression;
                    return Matches(PropertyPath.GetValue(item, operation.FilterPath), operation.FilterOperation, operation.Value,
                        text?.MatchCase ?? false, text?.MatchWholeWord ?? false);
                default:
                    return true;
            }
        }

        private static bool Matches(object value, FilterOperation operation, object filterValue, bool matchCase, bool matchWholeWord)
        {
            switch (operation)
            {
                case FilterOperation.Equal:
                    return PropertyPath.AreEqual(value, filterValue);
                case FilterOperation.NotEqual:
                    return !PropertyPath.AreEqual(value, filterValue);
                case FilterOperation.GreaterThan:
                    return value != null && filterValue != null && PropertyPath.Compare(value, filterValue) > 0;
                case FilterOperation.GreaterThanOrEqual:
                    return value != null && filterValue != null && PropertyPath.Compare(value, filterValue) >= 0;
                case FilterOperation.LessThan:
                    return value != null && filterValue != null && PropertyPath.Compare(value, filterValue) < 0;
                case FilterOperation.LessThanOrEqual:
                    return value != null && filterValue != null && PropertyPath.Compare(value, filterValue) <= 0;
                case FilterOperation.EqualToAny:
                    var values = filterValue is IEnumerable list && !(filterValue is string) ? list.Cast<object>() : new[] { filterValue };
                    return values.Any(v => PropertyPath.AreEqual(value, v));
                default:
                    return MatchesText(value?.ToString() ?? string.Empty, operation, filterValue?.ToString() ?? string.Empty, matchCase, matchWholeWord);
            }
        }

        private static bool MatchesText(string value, FilterOperation operation, string text, bool matchCase, bool matchWholeWord)
        {
            var comparison = matchCase ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;
            if (matchWholeWord && text.Length > 0 && (operation == FilterOperation.Contains || operation == FilterOperation.StartsWith || operation == FilterOperation.EndsWith))
            {
                var word = Regex.Escape(text);
                var pattern = operation == FilterOperation.StartsWith ? $@"^{word}\b" : operation == FilterOperation.EndsWith ? $@"\b{word}$" : $@"\b{word}\b";
                return Regex.IsMatch(value, pattern, matchCase ? RegexOptions.CultureInvariant : RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            }
            switch (operation)
            {
                case FilterOperation.EqualText:
                    return string.Equals(value, text, comparison);
                case FilterOperation.NotEqualText:
                    return !string.Equals(value, text, comparison);
                case FilterOperation.Contains:
                    return value.IndexOf(text, comparison) >= 0;
                case FilterOperation.StartsWith:
                    return value.StartsWith(text, comparison);
                case FilterOperation.EndsWith:
                    return value.EndsWith(text, comparison);
                default:
                    return false;
            }
        }
    }
}
