// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportGrouping: the grouping capability of a data collection.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that can group its items. A grouped collection lists its top-level groups
    /// (<see cref="IDataCollectionGroup{TGroup, TItem}"/>).
    /// </summary>
    public interface ISupportGrouping
    {
        /// <summary>
        /// Gets whether the collection can group by the given property paths.
        /// </summary>
        bool CanGroup(params string[] groupPaths);

        /// <summary>
        /// Gets the current grouping levels, outermost first.
        /// </summary>
        IReadOnlyList<GroupDescription> GroupDescriptions { get; }

        /// <summary>
        /// Groups the collection by the given levels; no level removes the grouping.
        /// </summary>
        Task GroupAsync(GroupDescription[] groupDescriptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Occurs after the grouping changed.
        /// </summary>
        event EventHandler GroupChanged;
    }
}
