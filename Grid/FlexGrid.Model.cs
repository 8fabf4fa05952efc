using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Grid
{
    public partial class FlexGrid
    {
        /// <summary>
        /// Occurs when the filter of <see cref="DataCollection"/> changes.
        /// </summary>
        public event EventHandler FilterChanged;

        /// <summary>
        /// Gets the style of the rows.
        /// </summary>
        public C1Style ActualRowStyle => _actualRowStyle.Value;

        /// <summary>
        /// Gets the style of the alternating rows.
        /// </summary>
        public C1Style ActualAlternatingRowStyle => _actualAlternatingRowStyle.Value;

        /// <summary>
        /// Gets the padding of the cells.
        /// </summary>
        public C1Thickness? CellPadding => ActualCellStyle?.Padding;

        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// The model is ready once the row collection exists and the cell factory is bound to this
        /// grid. The change handlers below check this, so notifications raised before setup, or
        /// while the factory is bound to another grid, are dropped.
        /// </summary>
        private bool IsModelReady => _rows != null && CellFactory?.Grid == this;

        internal string GridId => _id;

        #region rendering

        /// <summary>
        /// Renders the declared columns and rows (inside cascading values, so that they add themselves to their
        /// collections), the behaviors, the grid and the selection menu.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each group sits in its own region, so its sequence numbers are separate from the
            // other groups. The cascades step by 10 because AddCascade uses sequence through
            // sequence + 3.
            builder.OpenRegion(0);
            AddCascade(builder, 0, _columns, FlexGridColumns);
            AddCascade(builder, 10, _rowHeaderColumns, FlexGridRowHeaderColumns);
            // Cascading values are matched by type, so the cast makes children that ask for a
            // GridRowCollection receive the rows.
            AddCascade(builder, 20, (GridRowCollection)_rows, FlexGridRows);
            AddCascade(builder, 30, _columnHeaderRows, FlexGridColumnHeaderRows);
            AddCascade(builder, 40, _columnFooterRows, FlexGridColumnFooterRows);
            // The grid itself is cascaded here, so declared behaviors receive the grid as their
            // value.
            AddCascade(builder, 50, this, FlexGridBehaviors);
            builder.CloseRegion();

            builder.OpenRegion(1);
            base.BuildRenderTree(builder);
            builder.CloseRegion();

            builder.OpenRegion(2);
            // A null context menu renders nothing in this region.
            _contextMenu?.Invoke(builder);
            builder.CloseRegion();

            // column resizing and dragging
            builder.OpenRegion(3);
            builder.OpenComponent<GridManipulationView>(0);
            builder.AddAttribute(1, nameof(GridManipulationView.Grid), this);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <inheritdoc/>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Runs only after the base initialization has completed, and passes the grid id to the
            // script.
            await Js.SafeInvokeVoidAsync("C1.Grid.initFlexGrid", _id);
        }

        private static void AddCascade<T>(RenderTreeBuilder builder, int sequence, T value, RenderFragment content)
        {
            // Without content there is nothing to wrap, so no cascade is rendered for that
            // collection.
            if (content == null)
            {
                return;
            }
            builder.OpenComponent<CascadingValue<T>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            // IsFixed tells Blazor not to track later changes of the value, so descendants keep
            // the value from the first render and are not re-rendered when it changes.
            builder.AddAttribute(sequence + 2, "IsFixed", true);
            builder.AddAttribute(sequence + 3, "ChildContent", content);
            builder.CloseComponent();
        }

        #endregion

        #region binding

        /// <summary>
        /// Pending edits are ended and the editing row state is reset before the old collection is
        /// detached, so no edit is left pointing at an item of a collection that is being dropped.
        /// </summary>
        private void OnItemsSourceChanging(IEnumerable oldValue, IEnumerable newValue)
        {
            FinishEditing(true, false);
            _editingRow = -1;
            _editingRowState = GridRowEditingState.Normal;
            DetachFromDataCollection();
            OnItemsSourceChanging();
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // A source that already implements IDataCollection<object> is used as is and is not
            // owned by the grid. Any other non-null source is wrapped in a C1DataCollection that
            // the grid owns and disposes in DetachFromDataCollection. A null source leaves the
            // collection null.
            _dataCollection = newValue as IDataCollection<object>;
            _isInternalDataCollection = false;
            if (_dataCollection == null && newValue != null)
            {
                _dataCollection = new C1DataCollection<object>(newValue);
                _isInternalDataCollection = true;
            }
            // These subscriptions are removed with the same handlers in DetachFromDataCollection.
            if (_dataCollection is ISupportFiltering filtering)
            {
                filtering.FilterChanged += OnDataCollectionFilterChanged;
            }
            if (_dataCollection is ISupportSorting sorting)
            {
                sorting.SortChanged += OnDataCollectionSortChanged;
            }
            // The items of the new source may have other types, so each column's cached data type
            // is invalidated.
            foreach (var column in _columns)
            {
                column.InvalidateDataType();
            }
            _rows.SetDataCollection(_dataCollection);
            GenerateColumns();
            OnItemsSourceChanged();
        }

        /// <summary>
        /// Undoes OnItemsSourceChanged: it removes the same handlers, unbinds the rows and disposes
        /// the collection only if the grid created it. A collection passed in by the caller is not
        /// disposed.
        /// </summary>
        private void DetachFromDataCollection()
        {
            if (_dataCollection == null)
            {
                return;
            }
            if (_dataCollection is ISupportFiltering filtering)
            {
                filtering.FilterChanged -= OnDataCollectionFilterChanged;
            }
            if (_dataCollection is ISupportSorting sorting)
            {
                sorting.SortChanged -= OnDataCollectionSortChanged;
            }
            // The rows may not exist yet, so the null check keeps this from throwing.
            _rows?.SetDataCollection(null);
            if (_isInternalDataCollection)
            {
                (_dataCollection as IDisposable)?.Dispose();
            }
            _dataCollection = null;
            _isInternalDataCollection = false;
        }

        /// <summary>
        /// Raised again with the grid as the sender.
        /// </summary>
        private void OnDataCollectionFilterChanged(object sender, EventArgs e)
        {
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDataCollectionSortChanged(object sender, EventArgs e)
        {
            // the sort icons of the column headers
            Refresh(GridCellType.ColumnHeader);
        }

        /// <summary>
        /// Columns from the previous run are removed even when generation is off or there is no
        /// source, so switching AutoGenerateColumns off or clearing the source leaves only the
        /// declared columns.
        /// </summary>
        private void GenerateColumns()
        {
            if (_columns == null)
            {
                return;
            }
            // ToList copies the matches first, so removing columns does not modify the sequence
            // being enumerated.
            foreach (var column in _columns.Where(c => c.IsAutoGenerated).ToList())
            {
                _columns.Remove(column);
            }
            if (!AutoGenerateColumns || _dataCollection == null)
            {
                return;
            }
            // The item type comes from the first non-null item that is not a group header; group
            // objects are skipped. If no such item exists, for example in an empty collection, the
            // item type reported by the source is used instead, so columns can still be generated.
            Type itemType = _dataCollection.FirstOrDefault(item => item != null && !(item is IDataCollectionGroup<object, object>))?.GetType()
                            ?? _dataCollection.GetSource()?.GetItemType();
            if (itemType == null)
            {
                return;
            }
            foreach (var property in itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Write-only properties and indexers are skipped, as is any name already bound by
                // a declared or just-generated column. This keeps regeneration from duplicating
                // columns.
                if (!property.CanRead || property.GetIndexParameters().Length > 0
                    || _columns.Any(c => c.Binding == property.Name))
                {
                    continue;
                }
                // Nullable types are unwrapped, so int? is right-aligned like int and bool? gets a
                // check box column like bool.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                GridColumn column = type == typeof(bool) ? new GridCheckBoxColumn() : new GridColumn();
                column.Binding = property.Name;
                column.Header = property.Name;
                column.IsAutoGenerated = true;
                if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                {
                    column.Format = "d";
                }
                else if (type != typeof(bool) && type != typeof(char) && type.IsPrimitive || type == typeof(decimal))
                {
                    column.HorizontalAlignment = C1HorizontalAlignment.Right;
                    column.HeaderHorizontalAlignment = C1HorizontalAlignment.Right;
                }
                // The handler may cancel the column or replace it. The flag is set again on the
                // replacement, so the next regeneration removes it as well.
                var args = new GridAutoGeneratingColumnEventArgs(property, column);
                OnAutoGeneratingColumn(args);
                if (!args.Cancel && args.Column != null)
                {
                    args.Column.IsAutoGenerated = true;
                    _columns.Add(args.Column);
                }
            }
        }

        #endregion

        #region changes

        private void OnHeadersVisibilityChanging()
        {
            if (!IsModelReady)
            {
                return;
            }
            // Header visibility shifts the position of every cell, so both rows and columns of the
            // cells panel are reset, once before the change and once after it.
            CellFactory.OnRowsChanging(GridCellFactoryNotifyChange.CreateResetChange(GridRowColType.Cell));
            CellFactory.OnColumnsChanging(GridCellFactoryNotifyChange.CreateResetChange(GridRowColType.Cell));
        }

        private void OnHeadersVisibilityChanged()
        {
            // The actual visibility is updated before the readiness check, so IsHiddenHeader sees
            // the current value even while the model is not ready.
            ActualHeadersVisibility = HeadersVisibility;
            if (!IsModelReady)
            {
                return;
            }
            CellFactory.OnRowsChanged(GridCellFactoryNotifyChange.CreateResetChange(GridRowColType.Cell));
            CellFactory.OnColumnsChanged(GridCellFactoryNotifyChange.CreateResetChange(GridRowColType.Cell));
        }

        private void OnIsReadOnlyChanged()
        {
            if (!IsModelReady)
            {
                return;
            }
            // The returned task is discarded, so the new-row update and Refresh run without
            // waiting for the row edit to finish.
            _ = FinishRowEditing(IsReadOnly, false);
            _rows.UpdateNewRowVisibility();
            Refresh();
        }

        private void InvalidateAllColumnsDimensions()
        {
            if (IsModelReady)
            {
                // A dimension change with index -1 is passed to CellFactory for every column; row
                // dimensions below use the same form.
                CellFactory.OnColumnsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(-1));
            }
        }

        private void InvalidateAllRowsDimensions()
        {
            if (IsModelReady)
            {
                CellFactory.OnRowsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(-1));
            }
        }

        /// <summary>
        /// Each action becomes a matching change only when the item lists it needs are present;
        /// anything else becomes a reset. For example, Add with NewStartingIndex 3 and two new
        /// items becomes an add change at 3 for 2 items. Replace carries both the old and new
        /// counts but no animation flag.
        /// </summary>
        private static GridCellFactoryNotifyChange ToNotifyChange(GridRowColType type, NotifyCollectionChangedEventArgs e, bool animated)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null:
                    return GridCellFactoryNotifyChange.CreateAddChange(type, e.NewStartingIndex, e.NewItems.Count, animated);
                case NotifyCollectionChangedAction.Remove when e.OldItems != null:
                    return GridCellFactoryNotifyChange.CreateRemoveChange(type, e.OldStartingIndex, e.OldItems.Count, animated);
                case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.OldItems != null:
                    return GridCellFactoryNotifyChange.CreateReplaceChange(type, e.NewStartingIndex, e.OldItems.Count, e.NewItems.Count);
                case NotifyCollectionChangedAction.Move when e.NewItems != null:
                    return GridCellFactoryNotifyChange.CreateMoveChange(type, e.OldStartingIndex, e.NewStartingIndex, e.NewItems.Count, animated);
                default:
                    return GridCellFactoryNotifyChange.CreateResetChange(type);
            }
        }

        /// <summary>
        /// Row header columns and column header rows both belong to the header panel, footer rows
        /// to the footer, and everything else to the cells panel.
        /// </summary>
        private GridRowColType GetCollectionType(object collection)
        {
            return collection == _rowHeaderColumns || collection == _columnHeaderRows ? GridRowColType.Header
                : collection == _columnFooterRows ? GridRowColType.Footer
                : GridRowColType.Cell;
        }

        // a change of the column headers while they are hidden does not move any visible cell
        private bool IsHiddenHeader(object collection)
        {
            return (collection == _columnHeaderRows && !ActualHeadersVisibility.HasFlag(GridHeadersVisibility.Column))
                || (collection == _rowHeaderColumns && !ActualHeadersVisibility.HasFlag(GridHeadersVisibility.Row));
        }

        private void OnColumnsChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsModelReady && !IsHiddenHeader(sender))
            {
                // The sender must be a GridColumnCollection here, or the cast throws
                // InvalidCastException; the row handlers likewise need a GridRowCollection.
                CellFactory.OnColumnsChanging(ToNotifyChange(GetCollectionType(sender), e, ((GridColumnCollection)sender).AnimationsEnabled));
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsModelReady && !IsHiddenHeader(sender))
            {
                // The changed notification is followed by Invalidate, so the grid redraws after
                // the factory has updated its layout. The changing notification has no Invalidate.
                CellFactory.OnColumnsChanged(ToNotifyChange(GetCollectionType(sender), e, ((GridColumnCollection)sender).AnimationsEnabled));
                Invalidate();
            }
        }

        private void OnRowsChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsModelReady && !IsHiddenHeader(sender))
            {
                CellFactory.OnRowsChanging(ToNotifyChange(GetCollectionType(sender), e, ((GridRowCollection)sender).AnimationsEnabled));
            }
        }

        private void OnRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IsModelReady && !IsHiddenHeader(sender))
            {
                CellFactory.OnRowsChanged(ToNotifyChange(GetCollectionType(sender), e, ((GridRowCollection)sender).AnimationsEnabled));
                Invalidate();
            }
        }

        private void RemovingRows(IList<int> rowIndices)
        {
            // Indices are recorded and the state switches to Removing until RemovedRows is called
            // with the same indices. The header of each affected row is refreshed while the
            // removal is pending.
            _removingRows.AddRange(rowIndices);
            _editingRowState = GridRowEditingState.Removing;
            foreach (int row in rowIndices)
            {
                Refresh(GridCellType.RowHeader, new GridCellRange(row, -1));
            }
        }

        private void RemovedRows(IList<int> rowIndices, Exception ex = null)
        {
            foreach (int row in rowIndices)
            {
                // Each call removes one occurrence, so indices added twice by overlapping removals
                // need two calls to clear.
                _removingRows.Remove(row);
            }
            // The state goes back to Editing if a row is still being edited, and to Normal
            // otherwise.
            _editingRowState = _editingRow >= 0 ? GridRowEditingState.Editing : GridRowEditingState.Normal;
            Refresh(GridCellType.RowHeader);
            if (ex != null)
            {
                // The failure is rethrown only after the state and headers are restored, and
                // ExceptionDispatchInfo keeps its original stack trace.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        #endregion

        #region cells

        internal GridRow GetRow(GridCellType cellType, int row)
        {
            return GetRow(cellType.GetRowType(), row);
        }

        internal GridRow GetRow(GridRowColType rowType, int row)
        {
            // Header rows map to the column header rows and footer rows to the column footer rows.
            // Any other type, including the cells panel, maps to the data rows.
            switch (rowType)
            {
                case GridRowColType.Header:
                    return ColumnHeaderRows[row];
                case GridRowColType.Footer:
                    return ColumnFooterRows[row];
                default:
                    return Rows[row];
            }
        }

        internal GridColumn GetColumn(GridCellType cellType, int column)
        {
            return GetColumn(cellType.GetColumnType(), column);
        }

        internal GridColumn GetColumn(GridRowColType columnType, int column)
        {
            // Only header columns come from the row header columns. Footer and cell columns both
            // map to the data columns.
            return columnType == GridRowColType.Header ? RowHeaderColumns[column] : Columns[column];
        }

        /// <summary>
        /// Gets the text shown in a cell.
        /// </summary>
        /// <param name="cellType">The panel of the cell.</param>
        /// <param name="range">The cell.</param>
        public string GetCellText(GridCellType cellType, GridCellRange range)
        {
            return GetRow(cellType, range.Row).GetCellText(cellType, GetColumn(cellType, range.Column));
        }

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        /// <param name="cellType">The panel of the cell.</param>
        /// <param name="range">The cell.</param>
        public object GetCellValue(GridCellType cellType, GridCellRange range)
        {
            return GetCellValue(cellType, GetRow(cellType, range.Row), GetColumn(cellType, range.Column));
        }

        /// <summary>
        /// Gets the value of a cell.
        /// </summary>
        /// <param name="cellType">The panel of the cell.</param>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        public object GetCellValue(GridCellType cellType, GridRow row, GridColumn column)
        {
            return row.GetCellValue(cellType, column);
        }

        internal T GetCellDisplayValue<T>(GridCellType cellType, GridRow row, GridColumn column)
        {
            // Conversion steps: a value that is already T is returned as is, null gives default,
            // and anything else goes through Convert.ChangeType with the non-nullable type. For
            // example, an int 5 read as double gives 5.0, a long 3 read as int? gives 3, and "abc"
            // read as int? fails and gives null.
            var value = GetCellValue(cellType, row, column);
            if (value is T t)
            {
                return t;
            }
            if (value == null)
            {
                return default;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return default;
            }
        }

        // sets every editable cell of a range of the cells panel (cut, paste, delete)
        internal void SetCellValue(GridCellRange range, object value)
        {
            // Cells that CellFactory does not allow to edit are skipped without notice. The whole
            // range is refreshed once, after all writes.
            foreach (var cell in range.Cells)
            {
                if (CellFactory.AllowEditing(cell))
                {
                    Columns[cell.Column].SetCellValue(Rows[cell.Row].DataItem, value);
                }
            }
            Refresh(GridCellType.Cell, range);
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="cellType">The panel of the cell.</param>
        /// <param name="range">The cell.</param>
        /// <param name="value">The new value.</param>
        public void SetCellValue(GridCellType cellType, GridCellRange range, object value)
        {
            SetCellValue(cellType, GetRow(cellType, range.Row), GetColumn(cellType, range.Column), value);
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="cellType">The panel of the cell.</param>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <param name="value">The new value.</param>
        public void SetCellValue(GridCellType cellType, GridRow row, GridColumn column, object value)
        {
            // Data cells write into the bound data item; cells of other panels let the column
            // decide, given the panel and the row.
            if (cellType == GridCellType.Cell)
            {
                column.SetCellValue(row.DataItem, value);
            }
            else
            {
                column.SetCellValue(cellType, row, value);
            }
            // A row or column with a negative index has no position in the grid, so the value is
            // set but nothing is refreshed.
            if (row.Index >= 0 && column.Index >= 0)
            {
                Refresh(cellType, new GridCellRange(row.Index, column.Index));
            }
        }

        #endregion

        #region dragging

        internal bool CanDragColumn(GridRowColType columnType, int column)
        {
            // Dragging needs both the grid-level setting and the column's own AllowDragging.
            return (AllowDragging == GridAllowDragging.Columns || AllowDragging == GridAllowDragging.Both)
                && GetColumn(columnType, column).AllowDragging;
        }

        internal bool CanDropColumn(GridRowColType columnType, int from, int to)
        {
            var columns = columnType == GridRowColType.Header ? RowHeaderColumns : Columns;
            // The target must be an existing position in the same collection, for example 0
            // through 4 for five columns.
            return CanDragColumn(columnType, from) && to >= 0 && to < columns.Count;
        }

        internal Task DropColumnAsync(GridRowColType columnType, int from, int to)
        {
            var columns = columnType == GridRowColType.Header ? RowHeaderColumns : Columns;
            // The move is synchronous, so a completed task is returned.
            if (from != to)
            {
                columns.Move(from, to);
            }
            return Task.CompletedTask;
        }

        internal bool CanDragRow(GridRowColType rowType, int row)
        {
            // Rows can be dragged only in the cells panel, never in the header or footer panels.
            return rowType == GridRowColType.Cell
                && (AllowDragging == GridAllowDragging.Rows || AllowDragging == GridAllowDragging.Both)
                && Rows[row].AllowDragging;
        }

        internal bool CanDropRow(GridRowColType rowType, int from, int to)
        {
            // The row items decide whether the move is possible, after the grid and row
            // permissions are checked.
            return CanDragRow(rowType, from) && _rows.Items.CanMove(from, to);
        }

        internal Task DropRowAsync(GridRowColType rowType, int from, int to)
        {
            return from != to ? _rows.Items.MoveAsync(from, to) : Task.CompletedTask;
        }

        #endregion

        #region view

        /// <summary>
        /// Refreshes cells: the whole grid, the cells of a panel, or a range of cells of a panel.
        /// </summary>
        /// <param name="cellType">The panel to refresh (null: all).</param>
        /// <param name="cellRange">The range to refresh (null: the whole panel).</param>
        public void Refresh(GridCellType? cellType = null, GridCellRange cellRange = null)
        {
            // Without a ready model there is no factory to convert ranges, so nothing is
            // refreshed.
            if (!IsModelReady)
            {
                return;
            }
            // With neither a panel nor a range the whole grid is refreshed. Otherwise CellFactory
            // converts the pair to a global range, including a range given without a panel.
            if (cellType == null && cellRange == null)
            {
                base.Refresh();
            }
            else
            {
                base.Refresh(CellFactory.ConvertToGlobalRange(cellType, cellRange));
            }
        }

        /// <summary>
        /// Scrolls a cell of the cells panel into view.
        /// </summary>
        /// <param name="row">Index of the row (-1: keep the vertical position).</param>
        /// <param name="column">Index of the column (-1: keep the horizontal position).</param>
        public void ScrollIntoView(int row, int column)
        {
            ScrollIntoView(new GridCellRange(row, column));
        }

        /// <summary>
        /// Scrolls a range of the cells panel into view.
        /// </summary>
        /// <param name="range">The range.</param>
        public void ScrollIntoView(GridCellRange range)
        {
            // A null range is ignored. Other ranges are always treated as ranges of the cells
            // panel.
            if (range == null)
            {
                return;
            }
            base.ScrollIntoView(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range));
        }

        internal (GridCellType?, GridCellRange) ExpandToMergedRanges(GridCellType cellType, GridCellRange range)
        {
            // The range is converted to global coordinates, expanded by the base control over
            // merged cells, and converted back. The returned panel can be null.
            return CellFactory.ConvertToPanelRange(base.ExpandToMergedRanges(CellFactory.ConvertToGlobalRange(cellType, range)));
        }

        #endregion

        #region events of the grid control

        /// <inheritdoc/>
        protected internal override void OnSelectionChanging(GridControlSelectionEventArgs e)
        {
            // The handler's cancellation is copied back, so the base control can stop the
            // selection change.
            var args = new GridSelectionEventArgs(e.Cancellable, ToPanelRanges(e.CellRanges));
            OnSelectionChanging(args);
            e.Cancel = args.Cancel;
        }

        /// <inheritdoc/>
        protected internal override void OnSelectionChanged(GridControlSelectionEventArgs e)
        {
            OnSelectionChanged(new GridSelectionEventArgs(false, ToPanelRanges(e.CellRanges)));
        }

        /// <inheritdoc/>
        protected internal override void OnCellEditEnded(GridControlEditEventArgs e)
        {
            var range = CellFactory.ConvertToPanelRange(e.CellRange);
            // A range that maps to no panel is reported as a range of the cells panel.
            CellEditEnded?.Invoke(this, new GridCellEditEventArgs(false, range.Item1 ?? GridCellType.Cell, range.Item2, e.Editor, e.CancelEdits));
        }

        private IReadOnlyList<GridCellRange> ToPanelRanges(IReadOnlyList<GridControlRange> ranges)
        {
            // A null list is treated as empty, and ranges that map to no panel are dropped. For
            // example, three ranges with one outside every panel give a list of two.
            return (ranges ?? Array.Empty<GridControlRange>()).Select(r => CellFactory.ConvertToPanelRange(r).Item2).Where(r => r != null).ToList();
        }

        #endregion
    }
}
