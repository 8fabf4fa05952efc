// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1SequenceDataCollection<T>: concatenates several lists into one data collection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// Concatenates the lists of <see cref="Collections"/>. Their changes, and the adding or removing of a list, are reported
    /// with the list's offset; edits are forwarded to the list that holds the index.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class C1SequenceDataCollection<T> : C1DataCollectionBase<T>
    {
        private readonly List<(INotifyCollectionChanged Part, NotifyCollectionChangedEventHandler Handler)> _subscriptions = new List<(INotifyCollectionChanged, NotifyCollectionChangedEventHandler)>();

        /// <summary>
        /// Creates a sequence of <paramref name="collections"/> (null for none yet).
        /// </summary>
        public C1SequenceDataCollection(IEnumerable<IReadOnlyList<T>> collections)
        {
            Collections = collections == null ? new ObservableCollection<IReadOnlyList<T>>() : new ObservableCollection<IReadOnlyList<T>>(collections);
            Collections.CollectionChanged += OnCollectionsChanged;
        }

        /// <summary>
        /// Gets the concatenated lists, in order.
        /// </summary>
        public ObservableCollection<IReadOnlyList<T>> Collections { get; }

        /// <inheritdoc/>
        public override int Count => Collections.Sum(c => c?.Count ?? 0);

        /// <inheritdoc/>
        public override T this[int index] => CollectionHelper.Locate(Collections, index, false, out var part, out var local) ? part[local] : throw new ArgumentOutOfRangeException(nameof(index));

        /// <inheritdoc/>
        protected override void OnCollectionChangedHandlersChanged(bool hasHandlers)
        {
            Resubscribe();
        }

        private void Resubscribe()
        {
            foreach (var (part, handler) in _subscriptions)
            {
                part.CollectionChanged -= handler;
            }
            _subscriptions.Clear();
            if (HasCollectionChangedHandlers)
            {
                foreach (var list in Collections.Distinct())
                {
                    if (list is INotifyCollectionChanged part)
                    {
                        NotifyCollectionChangedEventHandler handler = (s, e) => OnPartChanged(list, e);
                        part.CollectionChanged += handler;
                        _subscriptions.Add((part, handler));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the loaded items of the parts between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included).
        /// </summary>
        public override IEnumerable<ILoadedItem<T>> GetLoadedItems(int? fromIndex = null, int? toIndex = null) => CollectionHelper.LoadedItems(Collections, fromIndex, toIndex);

        private void OnPartChanged(IReadOnlyList<T> part, NotifyCollectionChangedEventArgs e)
        {
            var index = Collections.IndexOf(part);
            if (index >= 0)
            {
                OnCollectionChanged(this, CollectionHelper.Offset(e, CollectionHelper.OffsetOf(Collections, index)));
            }
        }

        private void OnCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Resubscribe();
            if (!HasCollectionChangedHandlers)
            {
                return;
            }
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
            {
                var items = ((IReadOnlyList<T>)e.NewItems[0])?.ToList() ?? new List<T>();
                if (items.Count > 0)
                {
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, items, CollectionHelper.OffsetOf(Collections, e.NewStartingIndex)));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1)
            {
                var items = ((IReadOnlyList<T>)e.OldItems[0])?.ToList() ?? new List<T>();
                if (items.Count > 0)
                {
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, items, CollectionHelper.OffsetOf(Collections, e.OldStartingIndex)));
                }
            }
            else
            {
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private IDataCollection<T> PartAt(int index, bool forInsert, out int local, int count = 1)
        {
            return CollectionHelper.Locate(Collections, index, forInsert, out var part, out local) && local + count <= part.Count + (forInsert ? 1 : 0)
                ? part as IDataCollection<T>
                : null;
        }

        /// <inheritdoc/>
        public override bool CanInsert(int index, T item) => PartAt(index, true, out var local, 0)?.CanInsert(local, item) == true;

        /// <inheritdoc/>
        public override Task InsertAsync(int index, T item, CancellationToken cancellationToken = default) => (PartAt(index, true, out var local, 0) ?? throw new InvalidOperationException()).InsertAsync(local, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemove(int index) => PartAt(index, false, out var local)?.CanRemove(local) == true;

        /// <inheritdoc/>
        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => (PartAt(index, false, out var local) ?? throw new InvalidOperationException()).RemoveAsync(local, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemoveRange(int index, int count) => PartAt(index, false, out var local, count)?.CanRemoveRange(local, count) == true;

        /// <inheritdoc/>
        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default) => (PartAt(index, false, out var local, count) ?? throw new InvalidOperationException()).RemoveRangeAsync(local, count, cancellationToken);

        /// <inheritdoc/>
        public override bool CanReplace(int index, T item) => PartAt(index, false, out var local)?.CanReplace(local, item) == true;

        /// <inheritdoc/>
        public override Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default) => (PartAt(index, false, out var local) ?? throw new InvalidOperationException()).ReplaceAsync(local, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanMove(int fromIndex, int toIndex)
        {
            var part = PartAt(fromIndex, false, out var from);
            return part != null && PartAt(toIndex, false, out var to) == part && part.CanMove(from, to);
        }

        /// <inheritdoc/>
        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
        {
            if (!CanMove(fromIndex, toIndex))
            {
                throw new InvalidOperationException();
            }
            var part = PartAt(fromIndex, false, out var from);
            PartAt(toIndex, false, out var to);
            return part.MoveAsync(from, to, cancellationToken);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Collections.CollectionChanged -= OnCollectionsChanged;
                foreach (var (part, handler) in _subscriptions)
                {
                    part.CollectionChanged -= handler;
                }
                _subscriptions.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
