// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportIncrementalLoading: a data collection that loads its items in portions.
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that loads its items in portions.
    /// </summary>
    public interface ISupportIncrementalLoading
    {
        /// <summary>
        /// Gets whether more items can be loaded.
        /// </summary>
        bool HasMoreItems { get; }

        /// <summary>
        /// Loads more items.
        /// </summary>
        Task LoadMoreItemsAsync(int? count = null, CancellationToken cancellationToken = default);
    }
}
