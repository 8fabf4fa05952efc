using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using C1.DataCollection;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The base of the row and column collections of the <see cref="FlexGrid"/>. It exposes the items of a
    /// data collection, forwards its changes and loads (attaches) the items as they are used.
    /// </summary>
    /// <typeparam name="T">The type of the items, <see cref="GridRow"/> or <see cref="GridColumn"/>.</typeparam>
    public abstract class GridRowColCollection<T> : IReadOnlyList<T>, IDisposable
        where T : GridRowCol
    {
        // a reset or move re-indexes the loaded items when there are no more items than this
        private const int MAX_RESCAN = 10000;

        /// <summary>
        /// Set on the first read of Items and cleared by Dispose. DataCollection is read only while
        /// this is null, so the change handler is subscribed once per data collection.
        /// </summary>
        private IDataCollection<T> _items;
        /// <summary>
        /// Items whose Owner is this collection, with no duplicates. UpdateLoadedItems keeps their
        /// IndexCore equal to their position in Items.
        /// </summary>
        private readonly List<T> _loaded = new List<T>();
        /// <summary>
        /// True from RaiseChanging until the change is reported or the releaser runs. It stops
        /// CollectionChanging from being raised twice for one change.
        /// </summary>
        private bool _changingRaised;
        /// <summary>
        /// A counter rather than a flag, so nested DisableAnimations calls turn animations back on
        /// only after every returned object is disposed.
        /// </summary>
        private int _animationsDisabled;

        /// <summary>
        /// Occurs before the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanging;

        /// <summary>
        /// Occurs after the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Gets the data collection holding the items; it is read once.
        /// </summary>
        protected abstract IDataCollection<T> DataCollection { get; }

        internal IDataCollection<T> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = DataCollection;
                    _items.CollectionChanged += OnItemsCollectionChanged;
                }
                return _items;
            }
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                // Every read stamps the current index on the item and loads it on first access.
                // Null items are returned without loading.
                var item = Items[index];
                Load(item, index);
                return item;
            }
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count => Items.Count;

        /// <summary>
        /// Gets or sets the default size of the items (null: the grid's default).
        /// </summary>
        public GridLength? DefaultSize { get; set; }

        /// <summary>
        /// Gets or sets the minimum size of the items (negative: the grid's minimum).
        /// </summary>
        public double MinSize { get; set; } = -1;

        /// <summary>
        /// Gets or sets the maximum size of the items (negative: the grid's maximum).
        /// </summary>
        public double MaxSize { get; set; } = -1;

        /// <summary>
        /// Gets whether changes are animated.
        /// </summary>
        public bool AnimationsEnabled => _animationsDisabled == 0;

        /// <summary>
        /// Disables the animations until the returned object is disposed.
        /// </summary>
        public IDisposable DisableAnimations()
        {
            _animationsDisabled++;
            // Releaser runs its action once, so disposing the returned object twice decrements
            // only once.
            return new Releaser(() => _animationsDisabled--);
        }

        /// <summary>
        /// Gets the enumerator of the items.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // Count is re-read each step, and every item yielded is loaded through the indexer.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets the items from index <paramref name="from"/> to index <paramref name="to"/> (both included).
        /// </summary>
        public IReadOnlyList<T> GetItemsInRange(int from, int to)
        {
            var list = new List<T>();
            // The range is clamped to the collection. For example, from -3 and to 9 with Count 4
            // give items 0 to 3, and from greater than to gives an empty list.
            for (int i = Math.Max(0, from); i <= to && i < Count; i++)
            {
                list.Add(this[i]);
            }
            return list;
        }

        /// <summary>
        /// Gets the index of an item, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            if (item == null)
            {
                return -1;
            }
            int index = item.IndexCore;
            // IndexCore is trusted only when the item is owned here and Items still holds it at
            // that index. Otherwise a linear scan runs. Both paths read Items directly, so
            // searching loads nothing.
            if (item.Owner == this && index >= 0 && index < Count && ReferenceEquals(Items[index], item))
            {
                return index;
            }
            for (int i = 0; i < Count; i++)
            {
                if (ReferenceEquals(Items[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds an item at the end.
        /// </summary>
        public void Add(T item)
        {
            Insert(Count, item);
        }

        /// <summary>
        /// Inserts an item at the specified index.
        /// </summary>
        public void Insert(int index, T item)
        {
            // The event reports the index where the item will actually land, which a subclass may
            // change through GetInsertIndex.
            using (RaiseChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, GetInsertIndex(index, item))))
            {
                InsertItem(index, item);
            }
        }

        /// <summary>
        /// Removes an item.
        /// </summary>
        /// <returns>Whether the item was in the collection.</returns>
        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            // The item is read before any event, so an invalid index throws before
            // CollectionChanging is raised.
            using (RaiseChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, Items[index], index)))
            {
                RemoveItem(index);
            }
        }

        /// <summary>
        /// Moves an item to another index.
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            using (RaiseChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, Items[fromIndex], toIndex, fromIndex)))
            {
                MoveItem(fromIndex, toIndex);
            }
        }

        /// <summary>
        /// Removes all the items.
        /// </summary>
        public void Clear()
        {
            // An empty collection raises no Reset.
            if (Count == 0)
            {
                return;
            }
            using (RaiseChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)))
            {
                ClearItems();
            }
        }

        /// <summary>
        /// Inserts an item in the data collection.
        /// </summary>
        protected virtual void InsertItem(int index, T item)
        {
            // The task is not awaited. The change reaches listeners through
            // OnItemsCollectionChanged whenever the data collection reports it.
            Items.InsertAsync(index, item);
        }

        /// <summary>
        /// Removes an item from the data collection.
        /// </summary>
        protected virtual void RemoveItem(int index)
        {
            Items.RemoveAsync(index);
        }

        /// <summary>
        /// Moves an item in the data collection.
        /// </summary>
        protected virtual void MoveItem(int fromIndex, int toIndex)
        {
            Items.MoveAsync(fromIndex, toIndex);
        }

        /// <summary>
        /// Removes all the items from the data collection.
        /// </summary>
        protected virtual void ClearItems()
        {
            Items.RemoveRangeAsync(0, Count);
        }

        // the index where InsertItem really puts an item asked at index
        internal virtual int GetInsertIndex(int index, T item)
        {
            return index;
        }

        internal virtual void OnItemLoaded(T item)
        {
        }

        internal virtual void OnItemUnloaded(T item)
        {
        }

        private void Load(T item, int index)
        {
            if (item == null)
            {
                return;
            }
            item.IndexCore = index;
            // Loading happens once per ownership, which keeps _loaded free of duplicates. The
            // index above is refreshed on every read.
            if (item.Owner != this)
            {
                item.Owner = this;
                _loaded.Add(item);
                OnItemLoaded(item);
            }
        }

        private void Unload(T item)
        {
            // The index is cleared even for an item owned elsewhere. Removing the item from
            // _loaded is left to the caller.
            item.IndexCore = -1;
            if (item.Owner == this)
            {
                item.Owner = null;
                OnItemUnloaded(item);
            }
        }

        // the flag ends with the change, also when the data collection raises none
        private IDisposable RaiseChanging(NotifyCollectionChangedEventArgs e)
        {
            _changingRaised = true;
            // Raised before the data collection is touched, so handlers still see the old state.
            CollectionChanging?.Invoke(this, e);
            return new Releaser(() => _changingRaised = false);
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change that did not come through this class gets its CollectionChanging here, just
            // before CollectionChanged.
            if (!_changingRaised)
            {
                CollectionChanging?.Invoke(this, e);
            }
            _changingRaised = false;
            // Indexes are fixed before CollectionChanged, so its handlers read correct positions.
            UpdateLoadedItems(e);
            CollectionChanged?.Invoke(this, e);
        }

        // keeps the indexes of the loaded items right, and unloads the items that left
        private void UpdateLoadedItems(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Loaded items at or after the insert point shift by the count. For example,
                    // with 2 added at 5, an item at 7 moves to 9 and one at 4 stays.
                    int added = e.NewItems?.Count ?? 0;
                    foreach (var item in _loaded)
                    {
                        if (item.IndexCore >= e.NewStartingIndex)
                        {
                            item.IndexCore += added;
                        }
                    }
                    return;
                case NotifyCollectionChangedAction.Remove:
                    int removed = e.OldItems?.Count ?? 0;
                    // A copy is iterated because _loaded is modified inside the loop.
                    foreach (var item in _loaded.ToList())
                    {
                        // For example, with 2 removed at 3, items at 3 and 4 are unloaded, an item
                        // at 6 becomes 4, and one at 2 is unchanged.
                        if (item.IndexCore >= e.OldStartingIndex + removed)
                        {
                            item.IndexCore -= removed;
                        }
                        else if (item.IndexCore >= e.OldStartingIndex)
                        {
                            _loaded.Remove(item);
                            Unload(item);
                        }
                    }
                    return;
                // The count is unchanged by a replace, so only the items in the replaced range
                // leave. Other indexes stay valid.
                case NotifyCollectionChangedAction.Replace:
                    int replaced = e.OldItems?.Count ?? 0;
                    foreach (var item in _loaded.ToList())
                    {
                        if (item.IndexCore >= e.OldStartingIndex && item.IndexCore < e.OldStartingIndex + replaced)
                        {
                            _loaded.Remove(item);
                            Unload(item);
                        }
                    }
                    return;
                // Reset and Move are rebuilt by scanning. Above MAX_RESCAN nothing is scanned and
                // every loaded item is unloaded; a later read of an item loads it again.
                default:
                    var loaded = new HashSet<T>(_loaded);
                    _loaded.Clear();
                    if (Count <= MAX_RESCAN)
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            var item = Items[i];
                            // HashSet.Remove doubles as the membership test. What remains in the
                            // set afterwards has left the collection.
                            if (item != null && loaded.Remove(item))
                            {
                                item.IndexCore = i;
                                _loaded.Add(item);
                            }
                        }
                    }
                    foreach (var item in loaded)
                    {
                        Unload(item);
                    }
                    return;
            }
        }

        /// <summary>
        /// Unloads the items and releases the data collection.
        /// </summary>
        public void Dispose()
        {
            if (_items != null)
            {
                // Unsubscribed first, so no change handling runs during or after the teardown.
                _items.CollectionChanged -= OnItemsCollectionChanged;
                foreach (var item in _loaded.ToList())
                {
                    Unload(item);
                }
                _loaded.Clear();
                (_items as IDisposable)?.Dispose();
                // A later read of Items reads DataCollection again and subscribes to that
                // collection.
                _items = null;
            }
        }

        /// <summary>
        /// Runs its action at most once.
        /// </summary>
        private sealed class Releaser : IDisposable
        {
            private Action _release;

            public Releaser(Action release)
            {
                _release = release;
            }

            public void Dispose()
            {
                _release?.Invoke();
                _release = null;
            }
        }
    }
}
