// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportFiltering: the filtering capability of a data collection.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that can filter its items.
    /// </summary>
    public interface ISupportFiltering
    {
        /// <summary>
        /// Gets whether the collection can filter.
        /// </summary>
        bool CanFilter { get; }

        /// <summary>
        /// Gets the current filter, or null when nothing is filtered.
        /// </summary>
        FilterExpression FilterExpression { get; }

        /// <summary>
        /// Keeps only the items that match <paramref name="expression"/>; null shows every item.
        /// </summary>
        Task FilterAsync(FilterExpression expression, CancellationToken cancellationToken = default);

        /// <summary>
        /// Occurs after the filter changed.
        /// </summary>
        event EventHandler FilterChanged;
    }
}
