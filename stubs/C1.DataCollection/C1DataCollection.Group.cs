// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DataCollection<T>.DataGroup: one group of a grouped C1DataCollection; its edits change the root source.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    public partial class C1DataCollection<T>
    {
        /// <summary>
        /// A group: its members are the sub-groups of the next level, or the data items at the last level.
        /// The data items of a last-level group can be inserted, removed, replaced and moved: the edit goes to the
        /// root collection's source and the item is placed again by sort, filter and group.
        /// </summary>
        private sealed class DataGroup : C1DataCollectionBase<object>, IDataCollectionGroup<object, object>
        {
            private readonly C1DataCollection<T> _owner;
            private readonly bool _isLeaf;
            private readonly List<object> _items = new List<object>();
            private List<int> _sources = new List<int>();

            public DataGroup(C1DataCollection<T> owner, object group, int level, bool isLeaf)
            {
                _owner = owner;
                Group = group;
                Level = level;
                _isLeaf = isLeaf;
            }

            /// <summary>
            /// Gets the value the members share.
            /// </summary>
            public object Group { get; }

            /// <summary>
            /// Gets the grouping level (0 for the top level).
            /// </summary>
            public int Level { get; }

            public override int Count => _items.Count;

            public override object this[int index] => _items[index];

            internal void Fill(GroupNode node)
            {
                if (_isLeaf)
                {
                    _sources = node.Items;
                    _items.AddRange(node.Items.Select(i => (object)_owner._all[i]));
                }
                else
                {
                    _items.AddRange(node.Groups.Select(n => (object)_owner.CreateGroup(n, Level + 1)));
                }
            }

            internal void Update(GroupNode node)
            {
                if (_isLeaf)
                {
                    _sources = node.Items;
                    Apply(_items, node.Items.Select(i => (object)_owner._all[i]).ToList(), Raise);
                }
                else
                {
                    _owner.Reconcile(_items, node.Groups, Level + 1, Raise);
                }
            }

            private void Raise(NotifyCollectionChangedEventArgs e)
            {
                OnCollectionChanged(this, e);
            }

            private bool IsValid(int index) => index >= 0 && index < _items.Count;

            public override bool CanInsert(int index, object item) => _isLeaf && (item is T || item == null) && _owner.CanInsertIntoSource && index >= 0 && index <= Count;

            public override Task InsertAsync(int index, object item, CancellationToken cancellationToken = default)
            {
                Check(CanInsert(index, item));
                var sourceIndex = index < _sources.Count ? _sources[index] : (_sources.Count > 0 ? _sources[_sources.Count - 1] + 1 : _owner._all.Count);
                return _owner.InsertIntoSource(sourceIndex, (T)item);
            }

            public override bool CanRemove(int index) => CanRemoveRange(index, 1);

            public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => RemoveRangeAsync(index, 1, cancellationToken);

            public override bool CanRemoveRange(int index, int count) => _isLeaf && _owner.CanRemoveFromSource && index >= 0 && count >= 0 && index + count <= Count;

            public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default)
            {
                Check(CanRemoveRange(index, count));
                return _owner.RemoveFromSource(_sources.GetRange(index, count));
            }

            public override bool CanReplace(int index, object item) => _isLeaf && IsValid(index) && _owner.CanReplaceInSource(_sources[index], item);

            public override Task ReplaceAsync(int index, object item, CancellationToken cancellationToken = default)
            {
                Check(CanReplace(index, item));
                return _owner.ReplaceInSource(_sources[index], (T)item);
            }

            public override bool CanMove(int fromIndex, int toIndex) => _isLeaf && _owner.CanMoveInSource && IsValid(fromIndex) && IsValid(toIndex);

            public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
            {
                Check(CanMove(fromIndex, toIndex));
                return _owner.MoveInSource(_sources[fromIndex], _sources[toIndex]);
            }

            public override bool CanMoveRange(int fromIndex, int count, int toIndex) => count == 1 && CanMove(fromIndex, toIndex);

            public override Task MoveRangeAsync(int fromIndex, int count, int toIndex, CancellationToken cancellationToken = default)
            {
                Check(CanMoveRange(fromIndex, count, toIndex));
                return MoveAsync(fromIndex, toIndex, cancellationToken);
            }
        }
    }
}
