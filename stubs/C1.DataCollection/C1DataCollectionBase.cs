// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DataCollectionBase<T>: the change-notification plumbing and the default (refusing) edit members of every collection here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// The base of the data collections: raises <see cref="CollectionChanged"/>, enumerates through the indexer
    /// and refuses every edit unless a derived class allows it.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public abstract class C1DataCollectionBase<T> : IDataCollection<T>, IDisposable
    {
        private NotifyCollectionChangedEventHandler _collectionChanged;

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Gets the item at <paramref name="index"/>.
        /// </summary>
        public abstract T this[int index] { get; }

        /// <summary>
        /// Enumerates the items.
        /// </summary>
        public virtual IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Occurs when items are added, removed, replaced or moved, or when the whole list changed (Reset).
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                var had = _collectionChanged != null;
                _collectionChanged += value;
                if (!had && _collectionChanged != null)
                {
                    OnCollectionChangedHandlersChanged(true);
                }
            }
            remove
            {
                var had = _collectionChanged != null;
                _collectionChanged -= value;
                if (had && _collectionChanged == null)
                {
                    OnCollectionChangedHandlersChanged(false);
                }
            }
        }

        /// <summary>
        /// Gets whether anybody listens to <see cref="CollectionChanged"/>.
        /// </summary>
        protected bool HasCollectionChangedHandlers => _collectionChanged != null;

        /// <summary>
        /// Called when the first handler of <see cref="CollectionChanged"/> is added or the last one removed;
        /// collections that only pass their source's changes on subscribe to it here.
        /// </summary>
        /// <param name="hasHandlers">Whether somebody listens now.</param>
        protected virtual void OnCollectionChangedHandlersChanged(bool hasHandlers)
        {
        }

        /// <summary>
        /// Raises <see cref="CollectionChanged"/>.
        /// </summary>
        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _collectionChanged?.Invoke(sender, e);
        }

        /// <inheritdoc/>
        public virtual bool CanInsert(int index, T item) => false;

        /// <inheritdoc/>
        public virtual Task InsertAsync(int index, T item, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <inheritdoc/>
        public virtual bool CanRemove(int index) => false;

        /// <inheritdoc/>
        public virtual Task RemoveAsync(int index, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <inheritdoc/>
        public virtual bool CanRemoveRange(int index, int count) => false;

        /// <inheritdoc/>
        public virtual Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <inheritdoc/>
        public virtual bool CanReplace(int index, T item) => false;

        /// <inheritdoc/>
        public virtual Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <inheritdoc/>
        public virtual bool CanMove(int fromIndex, int toIndex) => false;

        /// <inheritdoc/>
        public virtual Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <inheritdoc/>
        public virtual bool CanMoveRange(int fromIndex, int count, int toIndex) => false;

        /// <inheritdoc/>
        public virtual Task MoveRangeAsync(int fromIndex, int count, int toIndex, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        /// <summary>
        /// Gets the items between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included; all items by default).
        /// </summary>
        public virtual IEnumerable<ILoadedItem<T>> GetLoadedItems(int? fromIndex = null, int? toIndex = null)
        {
            var last = Math.Min(Count - 1, toIndex ?? int.MaxValue);
            for (int i = Math.Max(0, fromIndex ?? 0); i <= last; i++)
            {
                yield return new LoadedItem<T>(i, this[i]);
            }
        }

        /// <summary>
        /// Releases the subscriptions of this collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the subscriptions of this collection.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _collectionChanged = null;
            }
        }
    }
}
