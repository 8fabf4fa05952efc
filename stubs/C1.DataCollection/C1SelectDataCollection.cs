// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1SelectDataCollection<TSource, TResult>: a lazy, index-aligned projection of a source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace C1.DataCollection
{
    /// <summary>
    /// Projects each source item through a function, when it is read (nothing is cached). A list source is read live and its
    /// changes are reported with the same indices; any other source (or null) is read once.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <typeparam name="TResult">The type of the projected items.</typeparam>
    public class C1SelectDataCollection<TSource, TResult> : C1DataCollectionBase<TResult>
    {
        private readonly IEnumerable _source;
        private readonly Func<IReadOnlyList<TSource>, int, TResult> _select;
        private IReadOnlyList<TSource> _list;
        private bool _listening;

        /// <summary>
        /// Creates the projection of <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source items (any enumerable, or null).</param>
        /// <param name="select">Projects the source item at an index of the list given.</param>
        public C1SelectDataCollection(IEnumerable source, Func<IReadOnlyList<TSource>, int, TResult> select)
        {
            _source = source;
            _select = select;
        }

        private IReadOnlyList<TSource> List => _list ??= CollectionHelper.AsReadOnlyList<TSource>(_source);

        /// <inheritdoc/>
        public override int Count => List.Count;

        /// <inheritdoc/>
        public override TResult this[int index] => _select(List, index);

        /// <inheritdoc/>
        protected override void OnCollectionChangedHandlersChanged(bool hasHandlers)
        {
            Listen(hasHandlers);
        }

        private void Listen(bool listen)
        {
            if (listen != _listening && _source is INotifyCollectionChanged notifying)
            {
                _listening = listen;
                if (listen)
                {
                    notifying.CollectionChanged += OnSourceCollectionChanged;
                }
                else
                {
                    notifying.CollectionChanged -= OnSourceCollectionChanged;
                }
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!(_source is IList) && !(_source is IReadOnlyList<TSource>))
            {
                _list = null;
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return;
            }
            var newItems = e.NewItems == null ? null : Project(List, e.NewStartingIndex, e.NewItems.Count);
            var oldItems = e.OldItems == null ? null : Project(CollectionHelper.AsReadOnlyList<TSource>(e.OldItems), 0, e.OldItems.Count);
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when newItems != null && e.NewStartingIndex >= 0:
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, newItems, e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Remove when oldItems != null && e.OldStartingIndex >= 0:
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, oldItems, e.OldStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Replace when newItems != null && oldItems != null && e.NewStartingIndex >= 0:
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, newItems, oldItems, e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Move when newItems != null && e.NewStartingIndex >= 0 && e.OldStartingIndex >= 0:
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(e.Action, newItems, e.NewStartingIndex, e.OldStartingIndex));
                    break;
                default:
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;
            }
        }

        private IList Project(IReadOnlyList<TSource> list, int index, int count)
        {
            return new C1DelegateList<TResult>(() => count, i => _select(list, index + i));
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
