// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterOperationExpression: compares the value at a property path with a filter value.
namespace C1.DataCollection
{
    /// <summary>
    /// Compares the value at <see cref="FilterPath"/> with <see cref="Value"/> using <see cref="FilterOperation"/>.
    /// </summary>
    public class FilterOperationExpression : FilterExpression
    {
        /// <summary>
        /// Creates an operation expression.
        /// </summary>
        /// <param name="filterPath">The property path of the value to test.</param>
        /// <param name="filterOperation">The comparison.</param>
        /// <param name="value">The filter value (a list of values for <see cref="FilterOperation.EqualToAny"/>).</param>
        public FilterOperationExpression(string filterPath, FilterOperation filterOperation, object value)
        {
            FilterPath = filterPath;
            FilterOperation = filterOperation;
            Value = value;
        }

        /// <summary>
        /// Gets the property path of the value to test.
        /// </summary>
        public string FilterPath { get; }

        /// <summary>
        /// Gets the comparison.
        /// </summary>
        public FilterOperation FilterOperation { get; }

        /// <summary>
        /// Gets the filter value.
        /// </summary>
        public object Value { get; }
    }
}
