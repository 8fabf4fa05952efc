// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterOperation and FilterCombination: the comparisons and combinations a filter expression uses.
namespace C1.DataCollection
{
    /// <summary>
    /// The comparison of a <see cref="FilterOperationExpression"/>.
    /// </summary>
    public enum FilterOperation
    {
        /// <summary>The value equals the filter value.</summary>
        Equal,
        /// <summary>The value differs from the filter value.</summary>
        NotEqual,
        /// <summary>The value is greater than the filter value.</summary>
        GreaterThan,
        /// <summary>The value is greater than or equal to the filter value.</summary>
        GreaterThanOrEqual,
        /// <summary>The value is less than the filter value.</summary>
        LessThan,
        /// <summary>The value is less than or equal to the filter value.</summary>
        LessThanOrEqual,
        /// <summary>The value's text equals the filter text.</summary>
        EqualText,
        /// <summary>The value's text differs from the filter text.</summary>
        NotEqualText,
        /// <summary>The value's text contains the filter text.</summary>
        Contains,
        /// <summary>The value's text starts with the filter text.</summary>
        StartsWith,
        /// <summary>The value's text ends with the filter text.</summary>
        EndsWith,
        /// <summary>The value equals one of the filter values (the filter value is a list).</summary>
        EqualToAny
    }

    /// <summary>
    /// How a <see cref="FilterNaryExpression"/> combines its expressions.
    /// </summary>
    public enum FilterCombination
    {
        /// <summary>Every expression must match.</summary>
        And,
        /// <summary>One expression must match.</summary>
        Or
    }
}
