// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1CacheDataCollection<T>: keeps the items a source produces, so the same instance comes back for an index.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// Keeps each item its source produced, so that the same instance (with its state) comes back for an index. The kept items
    /// follow the source's Add, Remove, Replace and Move; after a Reset (or for a removed or replaced item) a newly produced
    /// item is matched by its key with an item kept before, and that earlier instance is used again. Edits go to the source.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class C1CacheDataCollection<T> : C1DataCollectionBase<T>
    {
        private readonly IDataCollection<T> _source;
        private readonly Func<T, object> _getKey;
        private List<(bool HasValue, T Value)> _slots;
        private Dictionary<object, T> _released = new Dictionary<object, T>();

        /// <summary>
        /// Creates a cache over <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The collection producing the items.</param>
        /// <param name="getKey">Gives the key that identifies an item across source changes (null: items are not matched).</param>
        public C1CacheDataCollection(IDataCollection<T> source, Func<T, object> getKey = null)
        {
            _source = source;
            _getKey = getKey;
            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        /// <inheritdoc/>
        public override int Count => _source.Count;

        /// <inheritdoc/>
        public override T this[int index]
        {
            get
            {
                if (_slots == null)
                {
                    _slots = new List<(bool, T)>(new (bool, T)[_source.Count]);
                }
                if (index < _slots.Count && _slots[index].HasValue)
                {
                    return _slots[index].Value;
                }
                var item = _source[index];
                var key = item == null ? null : _getKey?.Invoke(item);
                if (key != null && _released.Remove(key, out var kept))
                {
                    item = kept;
                }
                if (index < _slots.Count)
                {
                    _slots[index] = (true, item);
                }
                return item;
            }
        }

        private void Release(int index, int count)
        {
            for (int i = index; i < index + count && i < _slots.Count; i++)
            {
                var (hasValue, value) = _slots[i];
                var key = hasValue && value != null ? _getKey?.Invoke(value) : null;
                if (key != null)
                {
                    _released[key] = value;
                }
            }
        }

        private List<T> Kept(int index, System.Collections.IList sourceItems)
        {
            var items = new List<T>();
            for (int i = 0; i < sourceItems.Count; i++)
            {
                items.Add(_slots != null && index + i < _slots.Count && _slots[index + i].HasValue ? _slots[index + i].Value : (T)sourceItems[i]);
            }
            return items;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs change;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null && e.NewStartingIndex >= 0:
                    _slots?.InsertRange(e.NewStartingIndex, new (bool, T)[e.NewItems.Count]);
                    change = new NotifyCollectionChangedEventArgs(e.Action, Produced(e.NewStartingIndex, e.NewItems.Count), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldItems != null && e.OldStartingIndex >= 0:
                    var removed = Kept(e.OldStartingIndex, e.OldItems);
                    if (_slots != null)
                    {
                        Release(e.OldStartingIndex, e.OldItems.Count);
                        _slots.RemoveRange(e.OldStartingIndex, Math.Min(e.OldItems.Count, _slots.Count - e.OldStartingIndex));
                    }
                    change = new NotifyCollectionChangedEventArgs(e.Action, removed, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.OldItems != null && e.NewStartingIndex >= 0 && e.NewItems.Count == e.OldItems.Count:
                    var replaced = Kept(e.NewStartingIndex, e.OldItems);
                    if (_slots != null)
                    {
                        Release(e.NewStartingIndex, e.OldItems.Count);
                        for (int i = e.NewStartingIndex; i < e.NewStartingIndex + e.NewItems.Count && i < _slots.Count; i++)
                        {
                            _slots[i] = default;
                        }
                    }
                    change = new NotifyCollectionChangedEventArgs(e.Action, Produced(e.NewStartingIndex, e.NewItems.Count), replaced, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldItems != null && e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    if (_slots != null)
                    {
                        var moved = _slots.GetRange(e.OldStartingIndex, e.OldItems.Count);
                        _slots.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                        _slots.InsertRange(e.NewStartingIndex, moved);
                    }
                    change = new NotifyCollectionChangedEventArgs(e.Action, Produced(e.NewStartingIndex, e.OldItems.Count), e.NewStartingIndex, e.OldStartingIndex);
                    break;
                default:
                    if (_slots != null)
                    {
                        _released = new Dictionary<object, T>();
                        Release(0, _slots.Count);
                        _slots = null;
                    }
                    change = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
            }
            OnCollectionChanged(this, change);
        }

        private System.Collections.IList Produced(int index, int count)
        {
            return new C1DelegateList<T>(() => count, i => this[index + i]);
        }

        /// <inheritdoc/>
        public override bool CanInsert(int index, T item) => _source.CanInsert(index, item);

        /// <inheritdoc/>
        public override Task InsertAsync(int index, T item, CancellationToken cancellationToken = default) => _source.InsertAsync(index, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemove(int index) => _source.CanRemove(index);

        /// <inheritdoc/>
        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => _source.RemoveAsync(index, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemoveRange(int index, int count) => _source.CanRemoveRange(index, count);

        /// <inheritdoc/>
        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default) => _source.RemoveRangeAsync(index, count, cancellationToken);

        /// <inheritdoc/>
        public override bool CanReplace(int index, T item) => _source.CanReplace(index, item);

        /// <inheritdoc/>
        public override Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default) => _source.ReplaceAsync(index, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanMove(int fromIndex, int toIndex) => _source.CanMove(fromIndex, toIndex);

        /// <inheritdoc/>
        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default) => _source.MoveAsync(fromIndex, toIndex, cancellationToken);

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _source.CollectionChanged -= OnSourceCollectionChanged;
            }
            base.Dispose(disposing);
        }
    }
}
