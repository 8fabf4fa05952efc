// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1WrapDataCollection<T>: presents a list 1:1 as a data collection, passing its changes and edits through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// Presents a list 1:1 as a data collection. It listens to the list's <see cref="INotifyCollectionChanged"/> while somebody
    /// listens to it, passes the list's changes on through <see cref="OnSourceCollectionChanged"/>, and forwards edits to a data
    /// collection source or applies them to a writable list.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class C1WrapDataCollection<T> : C1DataCollectionBase<T>
    {
        private bool _listening;

        /// <summary>
        /// Wraps <paramref name="source"/>.
        /// </summary>
        public C1WrapDataCollection(IReadOnlyList<T> source)
        {
            Source = source ?? Array.Empty<T>();
            InternalList = Source;
        }

        /// <summary>
        /// Gets the wrapped list.
        /// </summary>
        public IReadOnlyList<T> Source { get; }

        /// <summary>
        /// Gets the wrapped list.
        /// </summary>
        protected IReadOnlyList<T> InternalList { get; }

        /// <inheritdoc/>
        public override int Count => Source.Count;

        /// <inheritdoc/>
        public override T this[int index] => Source[index];

        /// <summary>
        /// Gets the wrapped list's loaded items between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included):
        /// those the wrapped data collection reports, or every item of a plain list.
        /// </summary>
        public override IEnumerable<ILoadedItem<T>> GetLoadedItems(int? fromIndex = null, int? toIndex = null)
        {
            if (Inner != null)
            {
                foreach (var item in Inner.GetLoadedItems(fromIndex, toIndex))
                {
                    yield return item;
                }
                yield break;
            }
            var last = Math.Min(Source.Count - 1, toIndex ?? int.MaxValue);
            for (int i = Math.Max(0, fromIndex ?? 0); i <= last; i++)
            {
                yield return new LoadedItem<T>(i, Source[i]);
            }
        }

        /// <inheritdoc/>
        protected override void OnCollectionChangedHandlersChanged(bool hasHandlers)
        {
            Listen(hasHandlers);
        }

        private void Listen(bool listen)
        {
            if (listen != _listening && Source is INotifyCollectionChanged notifying)
            {
                _listening = listen;
                if (listen)
                {
                    notifying.CollectionChanged += OnSourceChanged;
                }
                else
                {
                    notifying.CollectionChanged -= OnSourceChanged;
                }
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSourceCollectionChanged(sender, e);
        }

        /// <summary>
        /// Called when the wrapped list changed; passes the change on unchanged.
        /// </summary>
        protected virtual void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(this, e);
        }

        private IDataCollection<T> Inner => Source as IDataCollection<T>;

        private IList<T> Writable => Source is IDataCollection<T> ? null : Source as IList<T>;

        private bool IsValid(int index) => index >= 0 && index < Source.Count;

        private void RaiseOwnChange(NotifyCollectionChangedEventArgs e)
        {
            if (!(Source is INotifyCollectionChanged))
            {
                OnCollectionChanged(this, e);
            }
        }

        private static void Check(bool allowed)
        {
            if (!allowed)
            {
                throw new InvalidOperationException("The collection cannot make this change.");
            }
        }

        /// <inheritdoc/>
        public override bool CanInsert(int index, T item) => Inner?.CanInsert(index, item) ?? (Writable != null && CollectionHelper.CanResize(Source) && index >= 0 && index <= Source.Count);

        /// <inheritdoc/>
        public override Task InsertAsync(int index, T item, CancellationToken cancellationToken = default)
        {
            if (Inner != null)
            {
                return Inner.InsertAsync(index, item, cancellationToken);
            }
            Check(CanInsert(index, item));
            Writable.Insert(index, item);
            RaiseOwnChange(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { item }, index));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override bool CanRemove(int index) => Inner?.CanRemove(index) ?? CanRemoveRange(index, 1);

        /// <inheritdoc/>
        public override Task RemoveAsync(int index, CancellationToken cancellationToken = default) => Inner?.RemoveAsync(index, cancellationToken) ?? RemoveRangeAsync(index, 1, cancellationToken);

        /// <inheritdoc/>
        public override bool CanRemoveRange(int index, int count) => Inner?.CanRemoveRange(index, count) ?? (Writable != null && CollectionHelper.CanResize(Source) && index >= 0 && count >= 0 && index + count <= Source.Count);

        /// <inheritdoc/>
        public override Task RemoveRangeAsync(int index, int count, CancellationToken cancellationToken = default)
        {
            if (Inner != null)
            {
                return Inner.RemoveRangeAsync(index, count, cancellationToken);
            }
            Check(CanRemoveRange(index, count));
            var removed = new List<T>();
            for (int i = index + count - 1; i >= index; i--)
            {
                removed.Insert(0, Writable[i]);
                Writable.RemoveAt(i);
            }
            RaiseOwnChange(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override bool CanReplace(int index, T item) => Inner?.CanReplace(index, item) ?? (Writable != null && !Writable.IsReadOnly && IsValid(index));

        /// <inheritdoc/>
        public override Task ReplaceAsync(int index, T item, CancellationToken cancellationToken = default)
        {
            if (Inner != null)
            {
                return Inner.ReplaceAsync(index, item, cancellationToken);
            }
            Check(CanReplace(index, item));
            var old = Writable[index];
            Writable[index] = item;
            RaiseOwnChange(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { item }, new[] { old }, index));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override bool CanMove(int fromIndex, int toIndex) => Inner?.CanMove(fromIndex, toIndex) ?? (Writable != null && CollectionHelper.CanResize(Source) && IsValid(fromIndex) && IsValid(toIndex));

        /// <inheritdoc/>
        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
        {
            if (Inner != null)
            {
                return Inner.MoveAsync(fromIndex, toIndex, cancellationToken);
            }
            Check(CanMove(fromIndex, toIndex));
            var item = Writable[fromIndex];
            if (Writable is ObservableCollection<T> observable)
            {
                observable.Move(fromIndex, toIndex);
            }
            else
            {
                Writable.RemoveAt(fromIndex);
                Writable.Insert(toIndex, item);
            }
            RaiseOwnChange(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, new[] { item }, toIndex, fromIndex));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override bool CanMoveRange(int fromIndex, int count, int toIndex) => Inner?.CanMoveRange(fromIndex, count, toIndex) ?? (count == 1 && CanMove(fromIndex, toIndex));

        /// <inheritdoc/>
        public override Task MoveRangeAsync(int fromIndex, int count, int toIndex, CancellationToken cancellationToken = default)
        {
            if (Inner != null)
            {
                return Inner.MoveRangeAsync(fromIndex, count, toIndex, cancellationToken);
            }
            Check(CanMoveRange(fromIndex, count, toIndex));
            return MoveAsync(fromIndex, toIndex, cancellationToken);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Listen(false);
            }
            base.Dispose(disposing);
        }
    }
}
