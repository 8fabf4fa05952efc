/*
 * Keeps items in an in-memory list. Every change is applied at once, raises a collection-changed
 * notification and returns an already completed task. Each Can method checks the bounds its
 * matching operation needs, so a caller that checks first avoids out-of-range errors from the
 * list.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using C1.DataCollection;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// A data collection over a plain list, edited synchronously (rows declared in markup, header rows).
    /// </summary>
    internal class ListDataCollection<T> : C1DataCollectionBase<T>
    {
        private readonly List<T> _list = new List<T>();

        public override int Count => _list.Count;

        public override T this[int index] => _list[index];

        /// <summary>
        /// Index may equal Count, which appends the item.
        /// </summary>
        public override bool CanInsert(int index, T item) => index >= 0 && index <= _list.Count;

        public override Task InsertAsync(int index, T item, CancellationToken cancellationToken = default)
        {
            _list.Insert(index, item);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            return Task.CompletedTask;
        }

        public override bool CanRemove(int index) => index >= 0 && index < _list.Count;

        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default)
        {
            // Reads the item before removing it so the Remove notification can carry it.
            var item = _list[index];
            _list.RemoveAt(index);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return Task.CompletedTask;
        }

        public override bool CanRemoveRange(int index, int count) => index >= 0 && count >= 0 && index + count <= _list.Count;

        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default)
        {
            _list.RemoveRange(index, count);
            // Several items are removed at once, so a single Reset is raised instead of one
            // notification per item.
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both indexes must be existing positions. The target is applied after the removal: with
        /// three items, moving 0 to 2 leaves two items and then appends, so the item ends at index
        /// 2.
        /// </summary>
        public override bool CanMove(int fromIndex, int toIndex) => CanRemove(fromIndex) && CanRemove(toIndex);

        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
        {
            var item = _list[fromIndex];
            _list.RemoveAt(fromIndex);
            _list.Insert(toIndex, item);
            // The new index comes before the old index in these event arguments.
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, toIndex, fromIndex));
            return Task.CompletedTask;
        }
    }
}
