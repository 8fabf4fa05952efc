// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// IDataCollection<T>: a read-only, observable list view that can also insert, remove, replace and move items.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A list of items that notifies its changes and can edit its source. Every index is a view index,
    /// that is, an index after sorting, filtering and grouping.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public interface IDataCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets whether <paramref name="item"/> can be inserted at <paramref name="index"/>.
        /// </summary>
        bool CanInsert(int index, T item);

        /// <summary>
        /// Inserts <paramref name="item"/> at <paramref name="index"/>.
        /// </summary>
        Task InsertAsync(int index, T item, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets whether the item at <paramref name="index"/> can be removed.
        /// </summary>
        bool CanRemove(int index);

        /// <summary>
        /// Removes the item at <paramref name="index"/>.
        /// </summary>
        Task RemoveAsync(int index, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets whether <paramref name="count"/> items starting at <paramref name="index"/> can be removed.
        /// </summary>
        bool CanRemoveRange(int index, int count);

        /// <summary>
        /// Removes <paramref name="count"/> items starting at <paramref name="index"/>.
        /// </summary>
        Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets whether the item at <paramref name="index"/> can be replaced with <paramref name="item"/>.
        /// </summary>
        bool CanReplace(int index, T item);

        /// <summary>
        /// Replaces the item at <paramref name="index"/> with <paramref name="item"/> (the same item commits an edit).
        /// </summary>
        Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets whether the item at <paramref name="fromIndex"/> can be moved to <paramref name="toIndex"/>.
        /// </summary>
        bool CanMove(int fromIndex, int toIndex);

        /// <summary>
        /// Moves the item at <paramref name="fromIndex"/> to <paramref name="toIndex"/>.
        /// </summary>
        Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets whether <paramref name="count"/> items starting at <paramref name="fromIndex"/> can be moved to <paramref name="toIndex"/>.
        /// </summary>
        bool CanMoveRange(int fromIndex, int count, int toIndex);

        /// <summary>
        /// Moves <paramref name="count"/> items starting at <paramref name="fromIndex"/> to <paramref name="toIndex"/>.
        /// </summary>
        Task MoveRangeAsync(int fromIndex, int count, int toIndex, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the items already loaded between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included).
        /// </summary>
        IEnumerable<ILoadedItem<T>> GetLoadedItems(int? fromIndex = null, int? toIndex = null);
    }
}
