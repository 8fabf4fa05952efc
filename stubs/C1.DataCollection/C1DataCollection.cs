// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DataCollection<T>: the in-memory engine - a live view over a source that sorts, filters, groups and edits it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// A live view over a source (any <see cref="IEnumerable"/>, null for none) that sorts, filters and groups its items
    /// and edits the source. It follows the source's <see cref="INotifyCollectionChanged"/> or <see cref="IBindingList"/>
    /// changes and reports each change of the view with exact indices. Every operation finishes synchronously.
    /// </summary>
    /// <typeparam name="T">The type of the items (<see cref="object"/> to allow grouping).</typeparam>
    public partial class C1DataCollection<T> : C1DataCollectionBase<T>, ISupportSorting, ISupportFiltering, ISupportGrouping, ISupportRefreshing, ISupportNewItem, ISupportSource
    {
        private static readonly object NullKey = new object();
        private static readonly IComparer<object> KeyComparer = Comparer<object>.Create(PropertyPath.Compare);
        private readonly IEnumerable _source;
        private List<T> _all = new List<T>();
        private readonly List<T> _view = new List<T>();
        private List<int> _viewSources = new List<int>();
        private SortDescription[] _sortDescriptions = Array.Empty<SortDescription>();
        private GroupDescription[] _groupDescriptions = Array.Empty<GroupDescription>();
        private FilterExpression _filterExpression;
        private bool _editingSource;

        /// <summary>
        /// Creates a view over <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The items; a writable <see cref="IList"/> can also be edited through the view.</param>
        public C1DataCollection(IEnumerable source)
        {
            _source = source;
            if (source is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += OnSourceCollectionChanged;
            }
            else if (source is IBindingList bindingList)
            {
                bindingList.ListChanged += OnSourceListChanged;
            }
            Build();
        }

        /// <summary>
        /// Gets the source, unsorted and unfiltered.
        /// </summary>
        public IEnumerable Source => _source;

        /// <summary>
        /// Gets the number of items in the view (of top-level groups when grouped).
        /// </summary>
        public override int Count => _view.Count;

        /// <summary>
        /// Gets the item at a view index (a top-level group when grouped).
        /// </summary>
        public override T this[int index] => _view[index];

        private bool IsGrouped => _groupDescriptions.Length > 0;

        #region Sorting, filtering, grouping, refreshing

        /// <summary>
        /// Gets whether the view can sort by the given paths (always).
        /// </summary>
        public bool CanSort(params string[] sortPaths) => true;

        /// <summary>
        /// Gets the sort keys in order of precedence.
        /// </summary>
        public IReadOnlyList<SortDescription> SortDescriptions => Array.AsReadOnly(_sortDescriptions);

        /// <summary>
        /// Sorts the view, stably, by the given keys (an empty array restores the source order); raises a Reset, then <see cref="SortChanged"/>.
        /// </summary>
        public Task SortAsync(SortDescription[] sortDescriptions, CancellationToken cancellationToken = default)
        {
            _sortDescriptions = (sortDescriptions ?? Array.Empty<SortDescription>()).Where(sd => sd != null).ToArray();
            Reset();
            SortChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs after the sort keys changed.
        /// </summary>
        public event EventHandler SortChanged;

        /// <summary>
        /// Gets whether the view can filter (always).
        /// </summary>
        public bool CanFilter => true;

        /// <summary>
        /// Gets the current filter, or null.
        /// </summary>
        public FilterExpression FilterExpression => _filterExpression;

        /// <summary>
        /// Keeps only the items matching <paramref name="expression"/> (null shows all); raises a Reset, then <see cref="FilterChanged"/>.
        /// </summary>
        public Task FilterAsync(FilterExpression expression, CancellationToken cancellationToken = default)
        {
            _filterExpression = expression;
            Reset();
            FilterChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs after the filter changed.
        /// </summary>
        public event EventHandler FilterChanged;

        /// <summary>
        /// Gets whether the view can group: only when its item type can hold the groups (<see cref="object"/>).
        /// </summary>
        public bool CanGroup(params string[] groupPaths) => typeof(T).IsAssignableFrom(typeof(DataGroup));

        /// <summary>
        /// Gets the grouping levels, outermost first.
        /// </summary>
        public IReadOnlyList<GroupDescription> GroupDescriptions => Array.AsReadOnly(_groupDescriptions);

        /// <summary>
        /// Groups the view by the given levels (an empty array removes the grouping); raises a Reset, then <see cref="GroupChanged"/>.
        /// Groups are ordered by their key, descending when the same path is sorted descending.
        /// </summary>
        public Task GroupAsync(GroupDescription[] groupDescriptions, CancellationToken cancellationToken = default)
        {
            var levels = (groupDescriptions ?? Array.Empty<GroupDescription>()).Where(gd => gd != null).ToArray();
            if (levels.Length > 0 && !CanGroup())
            {
                throw new NotSupportedException("Only a collection of objects can be grouped.");
            }
            _groupDescriptions = levels;
            Reset();
            GroupChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs after the grouping changed.
        /// </summary>
        public event EventHandler GroupChanged;

        /// <summary>
        /// Gets whether the view can re-read its source (always).
        /// </summary>
        public bool CanRefresh => true;

        /// <summary>
        /// Re-reads the source, applies sort, filter and grouping again and raises a Reset.
        /// </summary>
        public Task RefreshAsync(CancellationToken cancellationToken = default)
        {
            Reset();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates an item of the source's item type with its parameterless constructor, or returns null.
        /// </summary>
        public object CreateNewItem()
        {
            var type = typeof(T) != typeof(object) ? typeof(T) : _source.GetItemType();
            if (type == null || type.IsAbstract || type.IsInterface || (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null))
            {
                return null;
            }
            return Activator.CreateInstance(type);
        }

        #endregion

        #region Editing

        /// <inheritdoc/>
        public override bool CanInsert(int index, T item) => CanInsertIntoSource && index >= 0 && index <= Count;

        /// <summary>
        /// Inserts <paramref name="item"/> into the source before the item at view index <paramref name="index"/>
        /// (at the end for <see cref="Count"/>; when grouped, at the start for 0, else at the end), then places it by sort, filter and group.
        /// </summary>
        public override Task InsertAsync(int index, T item, CancellationToken cancellationToken = default)
        {
            Check(CanInsert(index, item));
            var sourceIndex = IsGrouped ? (index == 0 ? 0 : _all.Count) : (index < _viewSources.Count ? _viewSources[index] : _all.Count);
            return InsertIntoSource(sourceIndex, item);
        }

        /// <inheritdoc/>
        public override bool CanRemove(int index) => CanRemoveRange(index, 1);

        /// <inheritdoc/>
        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => RemoveRangeAsync(index, 1, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemoveRange(int index, int count) => !IsGrouped && CanRemoveFromSource && index >= 0 && count >= 0 && index + count <= Count;

        /// <inheritdoc/>
        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default)
        {
            Check(CanRemoveRange(index, count));
            return RemoveFromSource(_viewSources.GetRange(index, count));
        }

        /// <summary>
        /// Gets whether the item at <paramref name="index"/> can be replaced: the source can be written, or the item is the same (an edit commit).
        /// </summary>
        public override bool CanReplace(int index, T item) => !IsGrouped && index >= 0 && index < Count && CanReplaceInSource(_viewSources[index], item);

        /// <summary>
        /// Replaces the item (or commits the edit of the same item) and places it again by sort, filter and group.
        /// </summary>
        public override Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default)
        {
            Check(CanReplace(index, item));
            return ReplaceInSource(_viewSources[index], item);
        }

        /// <summary>
        /// Gets whether an item can be moved: only in an unsorted view over a resizable source.
        /// </summary>
        public override bool CanMove(int fromIndex, int toIndex) => !IsGrouped && CanMoveInSource && fromIndex >= 0 && fromIndex < Count && toIndex >= 0 && toIndex < Count;

        /// <inheritdoc/>
        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
        {
            Check(CanMove(fromIndex, toIndex));
            return MoveInSource(_viewSources[fromIndex], _viewSources[toIndex]);
        }

        /// <summary>
        /// Gets whether a range can be moved: a range of one item.
        /// </summary>
        public override bool CanMoveRange(int fromIndex, int count, int toIndex) => count == 1 && CanMove(fromIndex, toIndex);

        /// <inheritdoc/>
        public override Task MoveRangeAsync(int fromIndex, int count, int toIndex, CancellationToken cancellationToken = default)
        {
            Check(CanMoveRange(fromIndex, count, toIndex));
            return MoveAsync(fromIndex, toIndex, cancellationToken);
        }

        private bool CanInsertIntoSource => _source is IList list && !list.IsReadOnly && !list.IsFixedSize && !(list is IBindingList);

        private bool CanRemoveFromSource => _source is IList list && !list.IsReadOnly && !list.IsFixedSize && (!(list is IBindingList bindingList) || bindingList.AllowRemove);

        private bool CanMoveInSource => CanInsertIntoSource && _sortDescriptions.Length == 0;

        private bool CanReplaceInSource(int sourceIndex, object item)
        {
            return CollectionHelper.Same(item, _all[sourceIndex]) || (_source is IList list && !list.IsReadOnly && !(list is IBindingList) && (item is T || item == null));
        }

        private static void Check(bool allowed)
        {
            if (!allowed)
            {
                throw new InvalidOperationException("The collection cannot make this change.");
            }
        }

        private Task InsertIntoSource(int sourceIndex, T item)
        {
            EditSource(list => list.Insert(sourceIndex, item));
            return Task.CompletedTask;
        }

        private Task RemoveFromSource(IEnumerable<int> sourceIndices)
        {
            var indices = sourceIndices.Distinct().OrderByDescending(i => i).ToList();
            EditSource(list =>
            {
                foreach (var index in indices)
                {
                    list.RemoveAt(index);
                }
            });
            return Task.CompletedTask;
        }

        private Task ReplaceInSource(int sourceIndex, T item)
        {
            if (CollectionHelper.Same(item, _all[sourceIndex]))
            {
                Update();
            }
            else
            {
                EditSource(list => list[sourceIndex] = item);
            }
            return Task.CompletedTask;
        }

        private Task MoveInSource(int fromSourceIndex, int toSourceIndex)
        {
            EditSource(list =>
            {
                if (list is ObservableCollection<T> observable)
                {
                    observable.Move(fromSourceIndex, toSourceIndex);
                }
                else
                {
                    var item = list[fromSourceIndex];
                    list.RemoveAt(fromSourceIndex);
                    list.Insert(toSourceIndex, item);
                }
            });
            return Task.CompletedTask;
        }

        private void EditSource(Action<IList> edit)
        {
            _editingSource = true;
            try
            {
                edit((IList)_source);
            }
            finally
            {
                _editingSource = false;
            }
            Update();
        }

        #endregion

        #region View building

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_editingSource)
            {
                Update();
            }
        }

        private void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (!_editingSource && e.ListChangedType != ListChangedType.PropertyDescriptorAdded
                && e.ListChangedType != ListChangedType.PropertyDescriptorDeleted && e.ListChangedType != ListChangedType.PropertyDescriptorChanged)
            {
                Update();
            }
        }

        private List<T> ReadSource()
        {
            var items = new List<T>();
            if (_source is IList list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    items.Add(list[i] is T t ? t : default);
                }
            }
            else if (_source != null)
            {
                foreach (var item in _source)
                {
                    items.Add(item is T t ? t : default);
                }
            }
            return items;
        }

        /// <summary>
        /// The source indices of the view: the items that pass the filter, stably sorted by every key.
        /// </summary>
        private List<int> Order()
        {
            var order = new List<int>(_all.Count);
            for (int i = 0; i < _all.Count; i++)
            {
                if (FilterEvaluator.Matches(_all[i], _filterExpression))
                {
                    order.Add(i);
                }
            }
            if (_sortDescriptions.Length > 0)
            {
                var keys = new object[_sortDescriptions.Length][];
                for (int k = 0; k < keys.Length; k++)
                {
                    keys[k] = new object[_all.Count];
                    foreach (var i in order)
                    {
                        keys[k][i] = PropertyPath.GetValue(_all[i], _sortDescriptions[k].SortPath);
                    }
                }
                order.Sort((a, b) =>
                {
                    for (int k = 0; k < keys.Length; k++)
                    {
                        var result = PropertyPath.Compare(keys[k][a], keys[k][b]);
                        if (result != 0)
                        {
                            return _sortDescriptions[k].Direction == SortDirection.Descending ? -result : result;
                        }
                    }
                    return a.CompareTo(b);
                });
            }
            return order;
        }

        /// <summary>
        /// Builds the view from scratch (new group objects) and raises a Reset.
        /// </summary>
        private void Reset()
        {
            Build();
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Build()
        {
            _all = ReadSource();
            var order = Order();
            _view.Clear();
            if (IsGrouped)
            {
                _viewSources = new List<int>();
                _view.AddRange(BuildGroups(order, 0).Select(node => (T)(object)CreateGroup(node, 0)));
            }
            else
            {
                _viewSources = order;
                _view.AddRange(order.Select(i => _all[i]));
            }
        }

        /// <summary>
        /// Re-reads the source after a change and reports the difference: the root and each kept group raise their own
        /// Add, Remove, Replace or Move with exact indices (a Reset when the change is not one of these).
        /// </summary>
        private void Update()
        {
            _all = ReadSource();
            var order = Order();
            if (IsGrouped)
            {
                Reconcile(_view, BuildGroups(order, 0), 0, e => OnCollectionChanged(this, e));
            }
            else
            {
                _viewSources = order;
                Apply(_view, order.Select(i => _all[i]).ToList(), e => OnCollectionChanged(this, e));
            }
        }

        private static void Apply<TItem>(List<TItem> current, List<TItem> next, Action<NotifyCollectionChangedEventArgs> raise)
        {
            var change = CollectionHelper.Diff(current, next);
            current.Clear();
            current.AddRange(next);
            if (change != null)
            {
                raise(change);
            }
        }

        private void Reconcile<TItem>(List<TItem> children, List<GroupNode> nodes, int level, Action<NotifyCollectionChangedEventArgs> raise)
        {
            var existing = new Dictionary<object, DataGroup>();
            foreach (var child in children)
            {
                if (child is DataGroup group)
                {
                    existing.TryAdd(group.Group ?? NullKey, group);
                }
            }
            var kept = new List<(DataGroup Group, GroupNode Node)>();
            var next = new List<TItem>();
            foreach (var node in nodes)
            {
                if (existing.Remove(node.Key ?? NullKey, out var group))
                {
                    kept.Add((group, node));
                }
                else
                {
                    group = CreateGroup(node, level);
                }
                next.Add((TItem)(object)group);
            }
            Apply(children, next, raise);
            foreach (var (group, node) in kept)
            {
                group.Update(node);
            }
        }

        private List<GroupNode> BuildGroups(List<int> items, int level)
        {
            var path = _groupDescriptions[level].GroupPath;
            var nodes = new List<GroupNode>();
            var byKey = new Dictionary<object, GroupNode>();
            foreach (var i in items)
            {
                var key = PropertyPath.GetValue(_all[i], path);
                if (!byKey.TryGetValue(key ?? NullKey, out var node))
                {
                    node = new GroupNode(key);
                    byKey.Add(key ?? NullKey, node);
                    nodes.Add(node);
                }
                node.Items.Add(i);
            }
            var descending = _sortDescriptions.Any(sd => sd.SortPath == path && sd.Direction == SortDirection.Descending);
            nodes = (descending ? nodes.OrderByDescending(n => n.Key, KeyComparer) : nodes.OrderBy(n => n.Key, KeyComparer)).ToList();
            if (level + 1 < _groupDescriptions.Length)
            {
                foreach (var node in nodes)
                {
                    node.Groups = BuildGroups(node.Items, level + 1);
                }
            }
            return nodes;
        }

        private DataGroup CreateGroup(GroupNode node, int level)
        {
            var group = new DataGroup(this, node.Key, level, level == _groupDescriptions.Length - 1);
            group.Fill(node);
            return group;
        }

        /// <summary>
        /// One group while the view is computed: its key, then its sub-groups or the source indices of its items.
        /// </summary>
        private sealed class GroupNode
        {
            public GroupNode(object key)
            {
                Key = key;
            }

            public object Key { get; }

            public List<int> Items { get; } = new List<int>();

            public List<GroupNode> Groups { get; set; }
        }

        #endregion

        /// <summary>
        /// Stops following the source.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_source is INotifyCollectionChanged notifying)
                {
                    notifying.CollectionChanged -= OnSourceCollectionChanged;
                }
                else if (_source is IBindingList bindingList)
                {
                    bindingList.ListChanged -= OnSourceListChanged;
                }
            }
            base.Dispose(disposing);
        }
    }
}
