// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportRefreshing: a data collection that can re-read its source.
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that can re-read its source.
    /// </summary>
    public interface ISupportRefreshing
    {
        /// <summary>
        /// Gets whether the collection can refresh.
        /// </summary>
        bool CanRefresh { get; }

        /// <summary>
        /// Re-reads the source and applies the sort, filter and grouping again.
        /// </summary>
        Task RefreshAsync(CancellationToken cancellationToken = default);
    }
}
