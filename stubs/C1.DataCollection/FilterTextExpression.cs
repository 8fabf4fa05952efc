// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterTextExpression: a text comparison with case and whole-word options.
namespace C1.DataCollection
{
    /// <summary>
    /// Compares the text of the value at <see cref="FilterOperationExpression.FilterPath"/> with a text.
    /// </summary>
    public class FilterTextExpression : FilterOperationExpression
    {
        /// <summary>
        /// Creates a text expression.
        /// </summary>
        /// <param name="filterPath">The property path of the value to test.</param>
        /// <param name="filterOperation">The comparison.</param>
        /// <param name="value">The text.</param>
        /// <param name="matchCase">Whether the case must match.</param>
        /// <param name="matchWholeWord">Whether the text must match whole words.</param>
        public FilterTextExpression(string filterPath, FilterOperation filterOperation, string value, bool matchCase, bool matchWholeWord)
            : base(filterPath, filterOperation, value)
        {
            MatchCase = matchCase;
            MatchWholeWord = matchWholeWord;
        }

        /// <summary>
        /// Gets whether the case must match.
        /// </summary>
        public bool MatchCase { get; }

        /// <summary>
        /// Gets whether the text must match whole words.
        /// </summary>
        public bool MatchWholeWord { get; }
    }
}
