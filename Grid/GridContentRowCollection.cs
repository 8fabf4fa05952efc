/*
 * Presents a grid's content rows as one flat, indexed collection. In order, it holds declared
 * rows, an optional new row at the top, rows generated from the bound source, an optional new row
 * at the bottom, and trailing declared rows such as an incremental loading row. The outer class
 * builds a grouped, tree or flat bound-row collection whenever the source, its grouping, the child
 * item paths or the tree mode change. It also routes insertions and removals to the right segment.
 * The inner ContentRows maps each global index to its segment and re-raises the bound collection's
 * change notifications shifted past the rows above them. After each rebuild, the new row position
 * is refreshed and PropertyChanged is raised for MaxGroupLevel when the number of group levels
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C1.DataCollection;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The content rows of a <see cref="FlexGrid"/>: the rows declared in <c>FlexGridRows</c>, then the new row
    /// (at the top), the rows bound to the items of <see cref="FlexGrid.DataCollection"/> (or its groups), then the
    /// new row (at the bottom).
    /// </summary>
    public class GridContentRowCollection : GridRowCollection, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds every segment; the DataCollection override returns it, so the base class indexes
        /// and counts the combined list.
        /// </summary>
        private readonly ContentRows _content;
        /// <summary>
        /// Kept so SetDataCollection can detach the GroupChanged handler from the previous source
        /// before replacing it.
        /// </summary>
        private IDataCollection<object> _source;
        private string[] _childItemsPaths;
        private GridTreeExpandMode _treeExpandMode;
        /// <summary>
        /// Last group level count, compared in Rebuild so that PropertyChanged is raised only when
        /// the value actually changes.
        /// </summary>
        private int _maxGroupLevel;

        internal GridContentRowCollection(FlexGrid grid)
            : base(grid)
        {
            // Created before ContentRows because that class returns this same instance at either
            // new row position.
            NewRow = new GridNewRow();
            _content = new ContentRows(NewRow);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        protected override IDataCollection<GridRow> DataCollection => _content;

        internal GridNewRow NewRow { get; }

        /// <summary>
        /// Gets the number of group levels of the bound data.
        /// </summary>
        public int MaxGroupLevel => _maxGroupLevel;

        /// <summary>
        /// Searches declared rows first, then bound rows, and returns a global index; bottom rows
        /// are never searched. Example: with 2 declared rows, the new row at the top and a bound
        /// match at 3, the result is 2 + 1 + 3 = 6.
        /// </summary>
        internal int IndexOfItem(object dataItem)
        {
            if (dataItem == null)
            {
                return -1;
            }
            for (int i = 0; i < _content.UserRows.Count; i++)
            {
                if (Equals(_content.UserRows[i].DataItem, dataItem))
                {
                    return i;
                }
            }
            // When the bound collection can look items up itself, its answer decides the result; a
            // negative answer falls through to -1 without a linear scan.
            if (_content.Bound is IIndexOfItem indexOf)
            {
                int index = indexOf.GetIndexOfItem(dataItem);
                if (index >= 0)
                {
                    return _content.BoundOffset + index;
                }
            }
            else if (_content.Bound != null)
            {
                for (int i = 0; i < _content.Bound.Count; i++)
                {
                    if (Equals(_content.Bound[i].DataItem, dataItem))
                    {
                        return _content.BoundOffset + i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Binds the rows to a data collection (null: no bound rows).
        /// </summary>
        internal void SetDataCollection(IDataCollection<object> source)
        {
            // Detached before the swap so that grouping changes on the old source no longer
            // trigger Rebuild.
            if (_source is ISupportGrouping oldGrouping)
            {
                oldGrouping.GroupChanged -= OnGroupChanged;
            }
            _source = source;
            if (_source is ISupportGrouping grouping)
            {
                grouping.GroupChanged += OnGroupChanged;
            }
            Rebuild();
        }

        internal void SetChildItemsPaths(string[] paths)
        {
            _childItemsPaths = paths;
            Rebuild();
        }

        internal void SetTreeExpandMode(GridTreeExpandMode mode)
        {
            _treeExpandMode = mode;
            // Tree mode only affects the tree collection, which Rebuild creates only when child
            // paths are set, so nothing is rebuilt otherwise.
            if (_childItemsPaths != null)
            {
                Rebuild();
            }
        }

        internal void UpdateGroupRowPosition()
        {
            // Has an effect only on a grouped bound collection; new grouped collections receive
            // the current positions in Rebuild anyway.
            if (_content.Bound is IGroupsProviderCollection groups)
            {
                groups.GroupRowPosition = Grid.GroupRowPosition;
            }
        }

        internal void UpdateGroupSummariesPosition()
        {
            if (_content.Bound is IGroupsProviderCollection groups)
            {
                groups.GroupSummariesPosition = Grid.GroupSummariesPosition;
            }
        }

        internal void UpdateNewRowVisibility()
        {
            // The new row appears only with a source and a writable grid; None removes it from
            // both positions.
            var position = _source != null && !Grid.IsReadOnly ? Grid.NewRowPosition : GridNewRowPosition.None;
            NewRow.Placeholder = Grid.NewRowPlaceholder;
            _content.SetNewRowPosition(position);
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, GridRow item)
        {
            // An incremental loading row always goes to the bottom segment whatever the index.
            // Other rows are clamped into the declared segment. Example: index 10 with 3 declared
            // rows inserts at 3.
            if (item is GridIncrementalLoadingRow)
            {
                _content.AddBottomRow(item);
                return;
            }
            _content.InsertUserRow(Math.Min(index, _content.UserRows.Count), item);
        }

        // declared rows go after the other declared rows (at the top), an incremental loading row at the end
        internal override int GetInsertIndex(int index, GridRow item)
        {
            // Mirrors InsertItem so the base class reports the index the row really gets.
            return item is GridIncrementalLoadingRow ? Count : Math.Min(index, _content.UserRows.Count);
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            // Indices falling on the new row or bound rows are ignored; only declared top rows and
            // bottom rows are removed here.
            if (index < _content.UserRows.Count)
            {
                _content.RemoveUserRow(index);
            }
            else if (index >= _content.BottomStart)
            {
                _content.RemoveBottomRow(index);
            }
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            // Clears both top and bottom declared rows and raises a single Reset.
            _content.ClearUserRows();
        }

        private void OnGroupChanged(object sender, EventArgs e)
        {
            Rebuild();
        }

        /// <summary>
        /// Grouping takes precedence over child item paths, which take precedence over a flat list.
        /// The previous bound collection is released by SetBound. Example: a source with 2 group
        /// descriptions builds a grouped collection, and MaxGroupLevel goes from 0 to 2, raising
        /// the event.
        /// </summary>
        private void Rebuild()
        {
            IDataCollection<GridRow> bound = null;
            int levels = 0;
            if (_source != null)
            {
                levels = (_source as ISupportGrouping)?.GroupDescriptions?.Count ?? 0;
                bound = levels > 0
                    ? new GroupedRowsInnerDataCollection(this, levels, null, Grid.GroupRowPosition, Grid.GroupSummariesPosition, _source, null)
                    : _childItemsPaths != null ? new TreeRowsDataCollection(_source, _childItemsPaths, _treeExpandMode)
                    : new BoundRowsDataCollection(_source, null);
            }
            _content.SetBound(bound);
            // Runs after SetBound because new row visibility depends on whether a source is set.
            UpdateNewRowVisibility();
            if (levels != _maxGroupLevel)
            {
                _maxGroupLevel = levels;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaxGroupLevel)));
            }
        }

        // user rows + new row (top) + bound rows + new row (bottom)
        private sealed class ContentRows : C1DataCollectionBase<GridRow>
        {
            private readonly GridNewRow _newRow;
            private GridNewRowPosition _newRowPosition;

            public ContentRows(GridNewRow newRow)
            {
                _newRow = newRow;
            }

            public List<GridRow> UserRows { get; } = new List<GridRow>();

            public IDataCollection<GridRow> Bound { get; private set; }

            // declared rows shown after the data (incremental loading)
            public List<GridRow> BottomRows { get; } = new List<GridRow>();

            /// <summary>
            /// Example: with 2 declared rows, a top new row and 5 bound rows, TopCount is 3 and
            /// BottomStart is 8. With the new row at the bottom instead, it is 2 + 5 + 1 = 8.
            /// </summary>
            public int BottomStart => TopCount + (Bound?.Count ?? 0) + (_newRowPosition == GridNewRowPosition.Bottom ? 1 : 0);

            private int TopCount => UserRows.Count + (_newRowPosition == GridNewRowPosition.Top ? 1 : 0);

            public int BoundOffset => TopCount;

            public override int Count => BottomStart + BottomRows.Count;

            /// <summary>
            /// Walks the segments in order, so each check can assume the index is past the segments
            /// before it.
            /// </summary>
            public override GridRow this[int index]
            {
                get
                {
                    if (index < UserRows.Count)
                    {
                        return UserRows[index];
                    }
                    if (index < TopCount)
                    {
                        return _newRow;
                    }
                    int boundIndex = index - TopCount;
                    if (Bound != null && boundIndex < Bound.Count)
                    {
                        return Bound[boundIndex];
                    }
                    // The bottom new row sits right after the last bound row, or at TopCount when
                    // there is no bound collection.
                    if (_newRowPosition == GridNewRowPosition.Bottom && boundIndex == (Bound?.Count ?? 0))
                    {
                        return _newRow;
                    }
                    if (index >= BottomStart && index < Count)
                    {
                        return BottomRows[index - BottomStart];
                    }
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
            }

            public void InsertUserRow(int index, GridRow row)
            {
                UserRows.Insert(index, row);
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, row, index));
            }

            public void RemoveUserRow(int index)
            {
                var row = UserRows[index];
                UserRows.RemoveAt(index);
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, row, index));
            }

            public void AddBottomRow(GridRow row)
            {
                BottomRows.Add(row);
                // After the add, Count - 1 is the new row's global index.
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, row, Count - 1));
            }

            public void RemoveBottomRow(int index)
            {
                // Converts the global index into a position within BottomRows.
                var row = BottomRows[index - BottomStart];
                BottomRows.Remove(row);
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, row, index));
            }

            public void ClearUserRows()
            {
                UserRows.Clear();
                BottomRows.Clear();
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            public void SetNewRowPosition(GridNewRowPosition position)
            {
                if (_newRowPosition != position)
                {
                    _newRowPosition = position;
                    // Reported as Reset because moving the new row shifts the index of every row
                    // after it.
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            public void SetBound(IDataCollection<GridRow> bound)
            {
                // The old collection is unsubscribed and disposed, so ContentRows owns every bound
                // collection it is given.
                if (Bound != null)
                {
                    Bound.CollectionChanged -= OnBoundCollectionChanged;
                    (Bound as IDisposable)?.Dispose();
                }
                Bound = bound;
                if (Bound != null)
                {
                    Bound.CollectionChanged += OnBoundCollectionChanged;
                }
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            /// <summary>
            /// Bound indices are shifted by TopCount. Example: a bound add at 0 with 3 rows above
            /// it is reported at 3. Actions lacking their item lists, and any other action, become
            /// a Reset.
            /// </summary>
            private void OnBoundCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                int offset = TopCount;
                NotifyCollectionChangedEventArgs args;
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add when e.NewItems != null:
                        args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.NewStartingIndex + offset);
                        break;
                    case NotifyCollectionChangedAction.Remove when e.OldItems != null:
                        args = new NotifyCollectionChangedEventArgs(e.Action, e.OldItems, e.OldStartingIndex + offset);
                        break;
                    case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.OldItems != null:
                        args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.OldItems, e.NewStartingIndex + offset);
                        break;
                    case NotifyCollectionChangedAction.Move when e.NewItems != null:
                        args = new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.NewStartingIndex + offset, e.OldStartingIndex + offset);
                        break;
                    default:
                        args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                        break;
                }
                OnCollectionChanged(this, args);
            }

            /// <summary>
            /// Moves are allowed only within the bound segment: both indices must be at or past
            /// TopCount, and the bound collection must accept them.
            /// </summary>
            public override bool CanMove(int fromIndex, int toIndex)
            {
                int offset = TopCount;
                return Bound != null && fromIndex >= offset && toIndex >= offset
                    && Bound.CanMove(fromIndex - offset, toIndex - offset);
            }

            public override Task MoveAsync(int fromIndex, int toIndex, CancellationToken cancellationToken = default)
            {
                // Translates indices the same way as CanMove and checks nothing itself, so Bound
                // must be set.
                return Bound.MoveAsync(fromIndex - TopCount, toIndex - TopCount, cancellationToken);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Detaches and disposes the bound collection, then raises Reset.
                    SetBound(null);
                }
                base.Dispose(disposing);
            }
        }
    }
}
