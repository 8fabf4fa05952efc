/*
 * Interleaves a lazily built detail row after each data row of a source list whenever a detail
 * factory is set, so data row k appears at position 2k and its detail at 2k + 1; with no factory
 * the source passes through unchanged. Detail rows are created on first read through the indexer
 * and cached in a dynamic list aligned with source positions. Source change notifications are
 * translated to the doubled positions, and the cache is shifted, emptied or rebuilt to stay
 * aligned. Index lookup, move checks and loaded-item queries convert between the two index spaces.
 */
namespace C1.Blazor.Grid
{
    using C1.DataCollection;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal class RowDetailsDataCollection : C1WrapDataCollection<GridRow>, IDetailsProviderCollection, IIndexOfItem
    {
        /// <summary>
        /// Cache of created detail rows with one slot per source row; an empty slot reads as null
        /// and is filled on demand.
        /// </summary>
        private C1DynamicList<GridRow> _detailRows;
        private System.Func<GridRow, GridRow> _createDetails;

        public RowDetailsDataCollection(IReadOnlyList<GridRow> source, System.Func<GridRow, GridRow> createDetails) :
            base(source)
        {
            _detailRows = new C1DynamicList<GridRow>(source.Count, 1000);
            _createDetails = createDetails;
        }

        /// <summary>
        /// For example, three source rows give a Count of 6 with a factory and 3 without.
        /// </summary>
        public override int Count => _createDetails == null ? base.Count : (base.Count * 2);

        public override GridRow this[int index]
        {
            get
            {
                if (_createDetails == null)
                    return base[index];

                // Even positions are data rows, so index 4 reads source row 2. Odd positions are
                // details: index 5 gives detailIndex 2 and, if slot 2 is empty, calls the factory
                // with source row 2.
                if (index % 2 == 0)
                {
                    return base[index / 2];
                }
                var detailIndex = (index - 1) / 2;
                var detailRow = _detailRows[detailIndex];
                if (detailRow == null)
                {
                    var dataRow = base[index / 2];
                    detailRow = _createDetails(dataRow);
                    // The detail row copies Level and Parent from its data row, so it sits in the
                    // same group as that row.
                    detailRow.Level = dataRow.Level;
                    detailRow.Parent = dataRow.Parent;
                    _detailRows[detailIndex] = detailRow;
                }
                return detailRow;
            }
        }

        void IDetailsProviderCollection.SetCreateDetails(System.Func<GridRow, GridRow> createDetails)
        {
            // Details cached from the previous factory are dropped, and Reset makes consumers
            // re-read Count and every row, because setting or clearing the factory changes the
            // layout.
            _createDetails = createDetails;
            _detailRows = new C1DynamicList<GridRow>(Source.Count, 1000);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        int IIndexOfItem.GetIndexOfItem(object dataItem)
        {
            // Maps a source index to the data row's even position: source index 3 becomes 6 with
            // details and stays 3 without. A row that is not found, or an inner list without
            // IIndexOfItem, gives -1.
            if (InternalList is IIndexOfItem indexOfItem)
            {
                var index = indexOfItem.GetIndexOfItem(dataItem);
                return index < 0 ? -1 : index * (_createDetails == null ? 1 : 2);
            }
            return -1;
        }

        public override bool CanMove(int fromIndex, int toIndex)
        {
            if (_createDetails == null)
            {
                return base.CanMove(fromIndex, toIndex);
            }

            // Only data rows, at even positions, can be moved. Both positions are halved to source
            // indexes, so a move from 4 to 7 asks the source about 2 to 3.
            return fromIndex % 2 == 0 && base.CanMove(fromIndex / 2, toIndex / 2);
        }

        public override bool CanMoveRange(int fromIndex, int count, int toIndex)
        {
            // Range moves are allowed only when no details are interleaved.
            return _createDetails == null && base.CanMoveRange(fromIndex, count, toIndex);
        }

        public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken)
        {
            if (_createDetails == null)
            {
                return base.MoveAsync(fromIndex, toIndex, cancellationToken);
            }

            // Positions are halved to source indexes; the cached details then follow their rows
            // through the Move notification that the source raises.
            return base.MoveAsync(fromIndex / 2, toIndex / 2, cancellationToken);
        }

        /// <summary>
        /// Pairs a position with its row, so loaded items can be reported in this collection's
        /// doubled index space.
        /// </summary>
        private class LoadedItem<T> : Tuple<int, T>, ILoadedItem<T>
        {
            public LoadedItem(int index, T item) : base(index, item)
            {
            }

            public int Index => Item1;
            public T Item => Item2;
        }

        public override IEnumerable<ILoadedItem<GridRow>> GetLoadedItems(int? fromIndex = null, int? toIndex = null)
        {
            if (_createDetails != null)
            {
                // Cached details are reported first, at odd positions 2k + 1. The bounds are
                // halved, so positions 4..9 read source range 2..4, and a null bound stays null.
                foreach (var item in _detailRows.GetItems(true, fromIndex / 2, toIndex / 2))
                {
                    yield return new LoadedItem<GridRow>(item.Item1 * 2 + 1, item.Item2);
                }
                fromIndex = fromIndex / 2;
                toIndex = toIndex / 2;
            }

            // Loaded data rows from the source follow, mapped to even positions 2k when details
            // are on.
            foreach (var item in base.GetLoadedItems(fromIndex, toIndex))
            {
                if(_createDetails != null)
                {
                    yield return new LoadedItem<GridRow>(item.Index * 2, item.Item);
                }
                else
                {
                    yield return item;
                }
            }
        }

        protected override void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_createDetails == null)
            {
                base.OnSourceCollectionChanged(sender, e);
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The deferral is held while the translated event is raised. Empty cache slots
                    // are inserted at the same source positions first, so existing details stay
                    // aligned with their data rows.
                    using (e.GetDeferral())
                    {
                        _detailRows.InsertRange(e.NewStartingIndex, e.NewItems.Count);

                        // The added rows are exposed lazily through the indexer, two per source
                        // item starting at 2 × NewStartingIndex, so reading them creates their
                        // details.
                        var details = new C1DelegateList<GridRow>(
                            () => e.NewItems.Count * 2,
                            index => this[e.NewStartingIndex * 2 + index]);
                        var newArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, details, e.NewStartingIndex * 2);
                        OnCollectionChanged(sender, newArgs);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    using (e.GetDeferral())
                    {
                        // The old rows are captured before RemoveRange empties their cache slots.
                        var details = GetOldRows(e);
                        _detailRows.RemoveRange(e.OldStartingIndex, e.OldItems.Count);

                        var newArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, details, e.OldStartingIndex * 2);
                        OnCollectionChanged(sender, newArgs);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    using (e.GetDeferral())
                    {
                        var oldDetails = GetOldRows(e);
                        // With equal counts the slots are emptied in place and rebuilt on the next
                        // read; otherwise the old slots are removed and new empty ones are
                        // inserted.
                        if (e.OldItems.Count == e.NewItems.Count)
                        {
                            _detailRows.ClearRange(e.OldStartingIndex, e.OldItems.Count);
                        }
                        else
                        {
                            _detailRows.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                            _detailRows.InsertRange(e.NewStartingIndex, e.NewItems.Count);
                        }
                        var details = new C1DelegateList<GridRow>(
                            () => e.NewItems.Count * 2,
                            index => this[e.NewStartingIndex * 2 + index]);
                        var newArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, details, oldDetails, e.NewStartingIndex * 2);
                        OnCollectionChanged(sender, newArgs);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    using (e.GetDeferral())
                    {
                        // Cache slots move with their data rows, so details created earlier stay
                        // with the same row.
                        _detailRows.MoveRange(e.OldStartingIndex, e.NewStartingIndex, e.OldItems.Count);

                        var details = new C1DelegateList<GridRow>(
                            () => e.NewItems.Count * 2,
                            index => this[e.NewStartingIndex * 2 + index]);
                        var newArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, details, e.NewStartingIndex * 2,e.OldStartingIndex * 2);
                        OnCollectionChanged(sender, newArgs);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    using (e.GetDeferral())
                    {
                        // A reset rebuilds an empty cache sized to the new source count.
                        _detailRows = new C1DynamicList<GridRow>(Source.Count, 1000);
                        var newArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                        OnCollectionChanged(sender, newArgs);
                    }
                    break;
            }
        }

        // the data rows that leave with their detail rows, taken before the change clears the details
        private C1DelegateList<GridRow> GetOldRows(NotifyCollectionChangedEventArgs e)
        {
            // The rows are copied into a list so they outlive the later change to the cache; the
            // end index is inclusive. A data row whose detail was never created gets a new empty
            // GridRow in its place.
            var detailRows = _detailRows.GetItems(false, e.OldStartingIndex, e.OldStartingIndex + e.OldItems.Count - 1).Select(item => item.Item2 ?? new GridRow()).ToList();
            // Even positions read the removed data items from the event and odd positions read the
            // captured details, so index 3 is the detail of the second removed row.
            return new C1DelegateList<GridRow>(
                () => e.OldItems.Count * 2,
                index => index % 2 == 0 ? (GridRow)e.OldItems[index / 2] : detailRows[index / 2]);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapped list is disposed with this collection, and the cache and factory are
                // released.
                if (InternalList is IDisposable disposable)
                {
                    disposable.Dispose();
                }
                _detailRows = null;
                _createDetails = null;
            }
            base.Dispose(disposing);
        }
    }
}
