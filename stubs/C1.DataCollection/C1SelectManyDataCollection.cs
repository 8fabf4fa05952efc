// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1SelectManyDataCollection<TSource, TResult>: flattens one sub-list per source item, built lazily.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// Flattens the sub-lists that <see cref="SelectMany"/> makes for the source items. Nothing is computed in the constructor:
    /// the sub-lists are made at the first read and kept per source item. Changes of a sub-list are reported with its offset;
    /// added, removed or moved source items add, remove or move their sub-list's items, and the
    /// sub-lists made by <see cref="SelectMany"/> are disposed when dropped. Edits go to the sub-list holding the index.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <typeparam name="TResult">The type of the flattened items.</typeparam>
    public class C1SelectManyDataCollection<TSource, TResult> : C1DataCollectionBase<TResult>
    {
        private readonly IEnumerable _source;
        private IReadOnlyList<TSource> _sourceList;
        private List<IReadOnlyList<TResult>> _lists;
        private readonly Dictionary<IReadOnlyList<TResult>, NotifyCollectionChangedEventHandler> _handlers = new Dictionary<IReadOnlyList<TResult>, NotifyCollectionChangedEventHandler>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Creates the flattening of <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source items (null for none).</param>
        /// <param name="selectMany">Makes the sub-list of the source item at an index; without it each source item is its own sub-list.</param>
        public C1SelectManyDataCollection(IEnumerable source, Func<IReadOnlyList<TSource>, int, IReadOnlyList<TResult>> selectMany = null)
        {
            _source = source;
            SelectMany = selectMany;
            if (source is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += OnSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Gets or sets the function making the sub-list of the source item at an index.
        /// </summary>
        public Func<IReadOnlyList<TSource>, int, IReadOnlyList<TResult>> SelectMany { get; set; }

        /// <summary>
        /// Gets the sub-lists made so far.
        /// </summary>
        protected IEnumerable<IReadOnlyList<TResult>> InternalCollections => _lists?.ToList() ?? new List<IReadOnlyList<TResult>>();

        private bool IsLiveSource => _source == null || _source is IReadOnlyList<TSource> || _source is IList;

        private IReadOnlyList<TSource> SourceList => _sourceList ??= CollectionHelper.AsReadOnlyList<TSource>(_source);

        private List<IReadOnlyList<TResult>> Lists
        {
            get
            {
                if (_lists == null)
                {
                    _lists = new List<IReadOnlyList<TResult>>();
                    for (int i = 0; i < SourceList.Count; i++)
                    {
                        _lists.Add(Create(i));
                    }
                }
                return _lists;
            }
        }

        /// <inheritdoc/>
        public override int Count => Lists.Sum(l => l.Count);

        /// <inheritdoc/>
        public override TResult this[int index] => CollectionHelper.Locate(Lists, index, false, out var list, out var local) ? list[local] : throw new ArgumentOutOfRangeException(nameof(index));

        private IReadOnlyList<TResult> Create(int index)
        {
            var list = (SelectMany != null ? SelectMany(SourceList, index) : SourceList[index] as IReadOnlyList<TResult>) ?? Array.Empty<TResult>();
            if (list is INotifyCollectionChanged notifying && !_handlers.ContainsKey(list))
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => OnListChanged(list, e);
                notifying.CollectionChanged += handler;
                _handlers.Add(list, handler);
            }
            return list;
        }

        private void Release(IEnumerable<IReadOnlyList<TResult>> lists)
        {
            foreach (var list in lists)
            {
                if (_handlers.Remove(list, out var handler))
                {
                    ((INotifyCollectionChanged)list).CollectionChanged -= handler;
                }
                if (SelectMany != null)
                {
                    (list as IDisposable)?.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the loaded items of the parts between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included).
        /// </summary>
        public override IEnumerable<ILoadedItem<TResult>> GetLoadedItems(int? fromIndex = null, int? toIndex = null) => CollectionHelper.LoadedItems(Lists, fromIndex, toIndex);

        private void OnListChanged(IReadOnlyList<TResult> list, NotifyCollectionChangedEventArgs e)
        {
            var index = _lists?.IndexOf(list) ?? -1;
            if (index >= 0)
            {
                OnCollectionChanged(this, CollectionHelper.Offset(e, CollectionHelper.OffsetOf(_lists, index)));
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_lists == null || !IsLiveSource)
            {
                ResetLists();
                return;
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null && e.NewStartingIndex >= 0:
                    AddLists(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldItems != null && e.OldStartingIndex >= 0:
                    RemoveLists(e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.OldItems != null && e.NewStartingIndex >= 0:
                    RemoveLists(e.NewStartingIndex, e.OldItems.Count);
                    AddLists(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldItems != null && e.OldItems.Count == 1 && e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    var list = _lists[e.OldStartingIndex];
                    var oldOffset = CollectionHelper.OffsetOf(_lists, e.OldStartingIndex);
                    _lists.RemoveAt(e.OldStartingIndex);
                    _lists.Insert(e.NewStartingIndex, list);
                    if (list.Count > 0)
                    {
                        OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, list.ToList(), CollectionHelper.OffsetOf(_lists, e.NewStartingIndex), oldOffset));
                    }
                    break;
                default:
                    ResetLists();
                    break;
            }
        }

        private void AddLists(int index, int count)
        {
            var added = new List<IReadOnlyList<TResult>>();
            for (int i = 0; i < count; i++)
            {
                added.Add(Create(index + i));
            }
            _lists.InsertRange(index, added);
            var items = added.SelectMany(l => l).ToList();
            if (items.Count > 0)
            {
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, CollectionHelper.OffsetOf(_lists, index)));
            }
        }

        private void RemoveLists(int index, int count)
        {
            var removed = _lists.GetRange(index, count);
            var offset = CollectionHelper.OffsetOf(_lists, index);
            var items = removed.SelectMany(l => l).ToList();
            _lists.RemoveRange(index, count);
            Release(removed);
            if (items.Count > 0)
            {
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, offset));
            }
        }

        private void ResetLists()
        {
            if (_lists != null)
            {
                Release(_lists);
                _lists = null;
            }
            _sourceList = null;
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private IDataCollection<TResult> ListAt(int index, bool forInsert, out int local, int count = 1)
        {
            return CollectionHelper.Locate(Lists, index, forInsert, out var list, out local) && local + count <= list.Count + (forInsert ? 1 : 0)
                ? list as IDataCollection<TResult>
                : null;
        }

        /// <inheritdoc/>
        public override bool CanInsert(int index, TResult item) => ListAt(index, true, out var local, 0)?.CanInsert(local, item) == true;

        /// <inheritdoc/>
        public override Task InsertAsync(int index, TResult item, CancellationToken cancellationToken = default) => (ListAt(index, true, out var local, 0) ?? throw new InvalidOperationException()).InsertAsync(local, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemove(int index) => ListAt(index, false, out var local)?.CanRemove(local) == true;

        /// <inheritdoc/>
        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => (ListAt(index, false, out var local) ?? throw new InvalidOperationException()).RemoveAsync(local, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemoveRange(int index, int count) => ListAt(index, false, out var local, count)?.CanRemoveRange(local, count) == true;

        /// <inheritdoc/>
        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default) => (ListAt(index, false, out var local, count) ?? throw new InvalidOperationException()).RemoveRangeAsync(local, count, cancellationToken);

        /// <inheritdoc/>
        public override bool CanReplace(int index, TResult item) => ListAt(index, false, out var local)?.CanReplace(local, item) == true;

        /// <inheritdoc/>
        public override Task ReplaceAsync(int index, TResult item, CancellationToken cancellationToken = default) => (ListAt(index, false, out var local) ?? throw new InvalidOperationException()).ReplaceAsync(local, item, cancellationToken);

        /// <inheritdoc/>
        public override bool CanMove(int fromIndex, int toIndex)
        {
            var list = ListAt(fromIndex, false, out var from);
            return list != null && ListAt(toIndex, false, out var to) == list && list.CanMove(from, to);
        }

        /// <inheritdoc/>
        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
        {
            if (!CanMove(fromIndex, toIndex))
            {
                throw new InvalidOperationException();
            }
            var list = ListAt(fromIndex, false, out var from);
            ListAt(toIndex, false, out var to);
            return list.MoveAsync(from, to, cancellationToken);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_source is INotifyCollectionChanged notifying)
                {
                    notifying.CollectionChanged -= OnSourceCollectionChanged;
                }
                if (_lists != null)
                {
                    Release(_lists);
                    _lists = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
