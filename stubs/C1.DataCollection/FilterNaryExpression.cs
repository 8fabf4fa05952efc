// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterNaryExpression: combines several filter expressions with And or Or.
using System.Collections.Generic;
using System.Linq;

namespace C1.DataCollection
{
    /// <summary>
    /// Combines several filter expressions with <see cref="FilterCombination.And"/> or <see cref="FilterCombination.Or"/>.
    /// </summary>
    public class FilterNaryExpression : FilterExpression
    {
        /// <summary>
        /// Creates a combination.
        /// </summary>
        /// <param name="filterCombination">How the expressions combine.</param>
        /// <param name="expressions">The expressions.</param>
        public FilterNaryExpression(FilterCombination filterCombination, IEnumerable<FilterExpression> expressions)
        {
            FilterCombination = filterCombination;
            Expressions = (expressions ?? Enumerable.Empty<FilterExpression>()).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets how the expressions combine.
        /// </summary>
        public FilterCombination FilterCombination { get; }

        /// <summary>
        /// Gets the combined expressions.
        /// </summary>
        public IReadOnlyList<FilterExpression> Expressions { get; }
    }
}
