// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// FilterExpression: the base of the filter expression tree.
namespace C1.DataCollection
{
    /// <summary>
    /// The base of a filter expression tree applied by <see cref="ISupportFiltering.FilterAsync"/>.
    /// </summary>
    public abstract class FilterExpression
    {
    }
}
