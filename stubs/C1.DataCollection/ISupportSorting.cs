// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportSorting: the sorting capability of a data collection.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that can sort its items.
    /// </summary>
    public interface ISupportSorting
    {
        /// <summary>
        /// Gets whether the collection can sort by the given property paths.
        /// </summary>
        bool CanSort(params string[] sortPaths);

        /// <summary>
        /// Gets the current sort keys, in order of precedence.
        /// </summary>
        IReadOnlyList<SortDescription> SortDescriptions { get; }

        /// <summary>
        /// Sorts the collection by the given keys; no key restores the source order.
        /// </summary>
        Task SortAsync(SortDescription[] sortDescriptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Occurs after the sort keys changed.
        /// </summary>
        event EventHandler SortChanged;
    }
}
