using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Provides the ability to customize grid-specific GridControl adapter behavior.
    /// </summary>
    public class GridCellFactory : GridControlAdapter
    {
        #region Constructor

        /// <summary>
        /// Creates an instance of GridCellFactory class.
        /// </summary>
        public GridCellFactory()
        {
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="FlexGrid" /> this factory works with.
        /// </summary>
        public new virtual FlexGrid? Grid
        {
            // A nested factory takes its parent's grid. Otherwise it uses the base grid, which is
            // null when that grid is not a FlexGrid. Members below use Grid! and need it to be
            // set.
            get => Parent?.Grid ?? base.Grid as FlexGrid;
        }
        /// <summary>
        /// Gets the parent <see cref="GridCellFactory" />.
        /// </summary>
        protected internal GridCellFactory? Parent
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the number of columns in a component.
        /// </summary>
        /// <remarks>
        /// Used by GridControl and its components to determine the number of columns in the component.
        /// </remarks>
        public sealed override int ColumnsCount
        {
            get
            {
                // There is no footer column band, so the column count is row header columns plus
                // data columns.
                return CellsColumnsCount + RowHeaderColumnsCount;
            }
        }

        /// <summary>
        /// Gets the number of rows in a component.
        /// </summary>
        /// <remarks>
        /// Used by GridControl and its components to determine the number of rows in the component.
        /// </remarks>
        public sealed override int RowsCount
        {
            get
            {
                // Rows stack in order: column headers, data rows, column footers.
                return CellsRowsCount + ColumnHeaderRowsCount + ColumnFooterRowsCount;
            }
        }

        /// <summary>
        /// Gets the range of cells where the active cell can be moved using the keyboard.
        /// </summary>
        /// <remarks>
        /// Used by GridControl and its components to determine the range of cells that the active cell can move.
        /// </remarks>
        public sealed override GridControlRange? NavigableRange
        {
            get
            {
                // Only data cells are navigable. With 2 header rows, 1 row header column and 10 by
                // 5 data cells, the range is row 2, column 1, 10 rows and 5 columns.
                return new GridControlRange(ColumnHeaderRowsCount, RowHeaderColumnsCount, CellsRowsCount, CellsColumnsCount);
            }
        }

        /// <summary>
        /// Gets the information about a column in a component.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to get the information about a certain column.
        /// </remarks>
        protected internal sealed override ColumnInfo GetColumnInfo(int column)
        {
            (GridRowColType columnType, int col) = ConvertToPanelColumnIndex(column);
            return GetColumnInfo(columnType, col);
        }

        /// <summary>
        /// Gets the information about a row in a component.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to get the information about a certain row.
        /// </remarks>
        protected internal sealed override RowInfo GetRowInfo(int row)
        {
            (GridRowColType rowType, int r) = ConvertToPanelRowIndex(row);
            return GetRowInfo(rowType, r);
        }

        /// <summary>
        /// Gets the merged range of a range.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        protected internal sealed override GridControlRange GetMergedRange(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            // The merge manager works in panel coordinates. The range is converted in, merged, and
            // converted back with the same cell type. It needs a non-empty range.
            var mergedPanelRange = Grid!.MergeManager.GetMergedRange(cellType!.Value, panelRange);
            return ConvertToGlobalRange(cellType, mergedPanelRange);
        }

        /// <summary>
        /// Determines whether the width of a column can be manually modified by resizing it.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns>true if the width of a column can be manually modified by resizing it; otherwise, false.</returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether the width of a column can be manually modified by resizing it.
        /// </remarks>
        protected internal sealed override bool CanSetColumnWidth(int row, int column)
        {
            // need to process two cases together when 'row < 0 && column < 0'
            // so that row and column both can set row height and column width
            if (row < 0 && column < 0)
                return Grid!.AllowResizing.HasFlag(GridAllowResizing.Columns);

            // Column widths can be changed only from column header rows. A grip in data or footer
            // rows returns false.
            if (row >= Grid!.ColumnHeaders.VisibleRowsCount)
                return false;

            (GridRowColType columnType, int col) = ConvertToPanelColumnIndex(column);
            return CanSetColumnWidth(columnType, col);
        }

        /// <summary>
        /// Sets the width of a column.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="width"></param>
        /// <remarks>
        /// Used by GridControl and its components to set the width of a column.
        /// </remarks>
        protected internal sealed override void SetColumnWidth(int column, double width)
        {
            (GridRowColType columnType, int col) = ConvertToPanelColumnIndex(column);
            SetColumnWidth(columnType, col, width);
        }

        /// <summary>
        /// Determines whether the height of a row can be manually modified by resizing it.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns>true if the height of a row can be manually modified by resizing it; otherwise false.</returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether the height of a row can be manually modified by resizing it.
        /// </remarks>
        protected internal sealed override bool CanSetRowHeight(int row, int column)
        {
            // need to process two cases together when 'row < 0 && column < 0'
            // so that row and column both can set row height and column width
            if (row < 0 && column < 0)
                return Grid!.AllowResizing.HasFlag(GridAllowResizing.Rows);

            // Row heights can be changed only from row header columns. A grip in data columns
            // returns false.
            if (column >= Grid!.RowHeaders.VisibleColumnsCount)
                return false;

            (GridRowColType rowType, int r) = ConvertToPanelRowIndex(row);
            return CanSetRowHeight(rowType, r);
        }

        /// <summary>
        /// Sets the height of a row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="height"></param>
        /// <remarks>
        /// Used by GridControl and its components to set the height of a row.
        /// </remarks>
        protected internal sealed override void SetRowHeight(int row, double height)
        {
            (GridRowColType rowType, int r) = ConvertToPanelRowIndex(row);
            SetRowHeight(rowType, r, height);
        }

        /// <summary>
        /// Determines whether to save desired cell size.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether to save desired cell size.
        /// </remarks>
        protected internal sealed override bool SaveDesiredCellSize(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            return SaveDesiredCellSize(cellType!.Value, panelRange);
        }

        #region ** tooltip

        /// <summary>
        /// Gets the tooltip of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by <see cref="GridPanel" /> to get the tooltip of a cell.
        /// </remarks>
        public override string GetCellTitle(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            return GetCellTitle(cellType!.Value, panelRange);
        }

        #endregion

        #region ** style

        /// <summary>
        /// Prepares the style of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="style"></param>
        /// <param name="internalBorders"></param>
        /// <remarks>
        /// Used by <see cref="GridPanel" /> to prepare the style of a cell.
        /// </remarks>
        public override void PrepareCellStyle(GridControlRange range, C1Style style, C1Thickness internalBorders)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            PrepareCellStyle(cellType!.Value, panelRange, style, internalBorders);
        }

        /// <summary>
        /// Gets CSS classes of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="internalBorders"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by <see cref="GridPanel" /> to get CSS classes of a cell.
        /// </remarks>
        public override IEnumerable<string> GetCellCssClasses(GridControlRange range, C1Thickness internalBorders)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            return GetCellCssClasses(cellType!.Value, panelRange, internalBorders);
        }

        /// <summary>
        /// Gets the render fragment of cell content.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by <see cref="GridPanel" /> to get the render fragment of cell content.
        /// </remarks>
        public override RenderFragment? GetCellContentRenderFragment(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            return GetCellContentRenderFragment(cellType!.Value, panelRange);
        }

        /// <summary>
        /// Applies the selection state to a cell's style.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="style"></param>
        /// <remarks>
        /// Used by <see cref="GridPanel" /> to apply the selection state to a cell's style.
        /// </remarks>
        protected internal override void ApplySelectionState(GridControlRange range, C1Style style)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            ApplySelectionState(cellType!.Value, panelRange, style);
        }

        #endregion

        #region ** data

        /// <summary>
        /// Gets the string value of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to get the string value of a cell.
        /// </remarks>
        public sealed override string GetCellText(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            return GetCellText(cellType!.Value, panelRange);
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="value"></param>
        /// <remarks>
        /// Used by GridControl and its components to set the value of a cell.
        /// </remarks>
        public sealed override void SetCellValue(GridControlRange range, object value)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            SetCellValue(cellType!.Value, panelRange, value);
        }

        #endregion

        #region ** editing

        /// <summary>
        /// Determines whether a cell can be edited.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether a cell can be edited.
        /// </remarks>
        public sealed override bool AllowEditing(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            // Only data cells can be edited. Headers, footers and corners return false before any
            // lookup.
            if (cellType != GridCellType.Cell)
                return false;

            return AllowEditing(panelRange);
        }

        /// <summary>
        /// Gets a render fragment of the editor of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to get the editor of a cell.
        /// </remarks>
        protected internal sealed override RenderFragment GetCellEditorFragment(GridControlRange range, Action<ComponentBase> editorCreated)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            // The cell type is not checked. The range is treated as data-cell coordinates, so
            // callers should pass only ranges that AllowEditing accepted.
            return GetCellEditorFragment(panelRange, editorCreated);
        }

        #endregion

        #region ** dragging

        /// <summary>
        /// Determines whether a column can be dragged.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether a column can be dragged.
        /// </remarks>
        protected internal override bool CanDragColumn(int row, int column)
        {
            if ((Grid!.AllowDragging & GridAllowDragging.Columns) != GridAllowDragging.Columns)
                return false;

            // Columns can be dragged only from column header rows, and only while AllowDragging
            // includes Columns.
            if (row >= Grid!.ColumnHeaders.VisibleRowsCount)
                return false;

            (GridRowColType columnType, int col) = ConvertToPanelColumnIndex(column);
            return CanDragColumn(columnType, col);
        }

        /// <summary>
        /// Determines whether a column can be dropped to a destination position.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether a column can be dropped to a destination position.
        /// </remarks>
        protected internal override bool CanDropColumn(int from, int to)
        {
            (GridRowColType fromColumnType, int fromCol) = ConvertToPanelColumnIndex(from);
            (GridRowColType toColumnType, int toCol) = ConvertToPanelColumnIndex(to);
            // A column moves only within its own panel. A drop across the row header edge is
            // refused before the grid is asked.
            return fromColumnType == toColumnType
                && CanDropColumn(fromColumnType, fromCol, toCol);
        }

        /// <summary>
        /// Determines whether a row can be dragged.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether a row can be dragged.
        /// </remarks>
        protected internal override bool CanDragRow(int row, int column)
        {
            if ((Grid!.AllowDragging & GridAllowDragging.Rows) != GridAllowDragging.Rows)
                return false;

            // Rows can be dragged only from row header columns, and only while AllowDragging
            // includes Rows.
            if (column >= Grid!.RowHeaders.VisibleColumnsCount)
                return false;

            (GridRowColType rowType, int r) = ConvertToPanelRowIndex(row);
            return CanDragRow(rowType, r);
        }

        /// <summary>
        /// Determines whether a row can be dropped to a destination position.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to determine whether a row can be dropped to a destination position.
        /// </remarks>
        protected internal override bool CanDropRow(int from, int to)
        {
            (GridRowColType fromRowType, int fromRow) = ConvertToPanelRowIndex(from);
            (GridRowColType toRowType, int toRow) = ConvertToPanelRowIndex(to);
            // A row moves only within its own panel. Header, data and footer rows cannot trade
            // places.
            return fromRowType == toRowType
                && CanDropRow(fromRowType, fromRow, toRow);
        }

        /// <summary>
        /// Moves a column to a destination position.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to move a column to a destination position.
        /// </remarks>
        protected internal override async Task DropColumnAsync(int from, int to)
        {
            (GridRowColType fromColumnType, int fromCol) = ConvertToPanelColumnIndex(from);
            (GridRowColType toColumnType, int toCol) = ConvertToPanelColumnIndex(to);
            // A drop between panels is ignored without an error, matching CanDropColumn.
            if (fromColumnType == toColumnType)
                await DropColumnAsync(fromColumnType, fromCol, toCol);
        }

        /// <summary>
        /// Moves a row to a destination position.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to move a row to a destination position.
        /// </remarks>
        protected internal override async Task DropRowAsync(int from, int to)
        {
            (GridRowColType fromRowType, int fromRow) = ConvertToPanelRowIndex(from);
            (GridRowColType toRowType, int toRow) = ConvertToPanelRowIndex(to);
            // A drop between row panels is ignored without an error, matching CanDropRow.
            if (fromRowType == toRowType)
                await DropRowAsync(fromRowType, fromRow, toRow);
        }

        #endregion

        #region ** on change

        /// <summary>
        /// Call this method to notify GridControl to update when columns changing.
        /// </summary>
        /// <param name="change"></param>
        protected internal void OnColumnsChanging(GridCellFactoryNotifyChange change)
        {
            // Each change arrives in panel coordinates and is passed on in control-wide
            // coordinates through ConvertToGlobalColumn. Starting indexes are converted; counts
            // pass through unchanged. Actions not listed are dropped.
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateAddChange(
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateRemoveChange(
                        ConvertToGlobalColumn(change.Type, change.OldStartingIndex),
                        change.OldItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    // A replace is placed at the new starting index and carries both the old and
                    // the new count.
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateReplaceChange(ConvertToGlobalColumn(change.Type, change.NewStartingIndex),
                        change.OldItemsCount,
                        change.NewItemsCount)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    // Both ends of a move are converted with the same panel type. The moved count
                    // is taken from NewItemsCount.
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateMoveChange(
                        ConvertToGlobalColumn(change.Type, change.OldStartingIndex),
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex),
                        change.NewItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Reset:
                    // A reset has no position, so nothing is converted.
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateResetChange());
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateVisibilityChange(
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsVisible, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    // A dimension change always covers exactly one column, whatever counts the
                    // change holds.
                    OnColumnsChanging(GridControlAdapterNotifyChange.CreateDimensionChange(ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 1));
                    break;
            }
        }

        /// <summary>
        /// Call this method to notify GridControl to update when columns changed.
        /// </summary>
        /// <param name="change"></param>
        protected internal void OnColumnsChanged(GridCellFactoryNotifyChange change)
        {
            // Same mapping as OnColumnsChanging. Offsets are read at the time of this call.
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateAddChange(
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateRemoveChange(
                        ConvertToGlobalColumn(change.Type, change.OldStartingIndex), 
                        change.OldItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateReplaceChange(ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 
                        change.OldItemsCount, 
                        change.NewItemsCount)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateMoveChange(
                        ConvertToGlobalColumn(change.Type, change.OldStartingIndex),
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex),
                        change.NewItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Reset:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateResetChange());
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateVisibilityChange(
                        ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsVisible, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    OnColumnsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(ConvertToGlobalColumn(change.Type, change.NewStartingIndex), 1));
                    break;
            }
        }

        /// <summary>
        /// Call this method to notify GridControl to update when rows changing.
        /// </summary>
        /// <param name="change"></param>
        protected internal void OnRowsChanging(GridCellFactoryNotifyChange change)
        {
            // Mirror of the column version. Row indexes go through ConvertToGlobalRow, so a footer
            // index is shifted past both the column headers and the data rows.
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateAddChange(
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateRemoveChange(
                        ConvertToGlobalRow(change.Type, change.OldStartingIndex), 
                        change.OldItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateReplaceChange(ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.OldItemsCount, 
                        change.NewItemsCount)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateMoveChange(
                        ConvertToGlobalRow(change.Type, change.OldStartingIndex),
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex),
                        change.NewItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Reset:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateResetChange());
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateVisibilityChange(
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount,
                        change.IsVisible,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    // A dimension change always covers exactly one row.
                    OnRowsChanging(GridControlAdapterNotifyChange.CreateDimensionChange(ConvertToGlobalRow(change.Type, change.NewStartingIndex), 1));
                    break;
            }
        }

        /// <summary>
        /// Call this method to notify GridControl to update when rows changed.
        /// </summary>
        /// <param name="change"></param>
        protected internal void OnRowsChanged(GridCellFactoryNotifyChange change)
        {
            // Same mapping as OnRowsChanging. Offsets are read at the time of this call.
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateAddChange(
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateRemoveChange(
                        ConvertToGlobalRow(change.Type, change.OldStartingIndex), 
                        change.OldItemsCount, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateReplaceChange(ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.OldItemsCount, 
                        change.NewItemsCount)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateMoveChange(
                        ConvertToGlobalRow(change.Type, change.OldStartingIndex),
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex),
                        change.NewItemsCount,
                        change.IsAnimated
                        )
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Reset:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateResetChange());
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateVisibilityChange(
                        ConvertToGlobalRow(change.Type, change.NewStartingIndex), 
                        change.NewItemsCount, 
                        change.IsVisible, 
                        change.IsAnimated)
                    );
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    OnRowsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(ConvertToGlobalRow(change.Type, change.NewStartingIndex), 1));
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Gets number of columns in cells panel.
        /// </summary>
        public virtual int CellsColumnsCount
        {
            get
            {
                return Grid!.Cells.VisibleColumnsCount;
            }
        }

        /// <summary>
        /// Gets number of rows in cells panel.
        /// </summary>
        public virtual int CellsRowsCount
        {
            get
            {
                return Grid!.Cells.VisibleRowsCount;
            }
        }

        /// <summary>
        /// Gets number of columns in row header panel.
        /// </summary>
        public virtual int RowHeaderColumnsCount
        {
            get
            {
                return Grid!.RowHeaders.VisibleColumnsCount;
            }
        }

        /// <summary>
        /// Gets number of rows in column header panel.
        /// </summary>
        public virtual int ColumnHeaderRowsCount
        {
            get
            {
                return Grid!.ColumnHeaders.VisibleRowsCount;
            }
        }

        /// <summary>
        /// Gets number of rows in column footer panel.
        /// </summary>
        public virtual int ColumnFooterRowsCount
        {
            get
            {
                return Grid!.ColumnFooters.VisibleRowsCount;
            }
        }

        #region ** metadata

        /// <summary>
        /// Gets the metadata of a column.
        /// </summary>
        /// <returns></returns>
        public override ColumnInfo GetDefaultColumn()
        {
            return new ColumnInfo(
                new GridLength(GridColumn.DEFAULT_COLUMN_WIDTH),
                Grid!.ActualMinColumnWidth,
                Grid!.ActualMaxColumnWidth,
                true
                );
        }

        /// <summary>
        /// Gets the metadata of a row.
        /// </summary>
        /// <returns></returns>
        public override RowInfo GetDefaultRow()
        {
            var height = DEFAULT_ROW_HEIGHT;
            // Only an absolute default height is used. Any other kind of length keeps
            // DEFAULT_ROW_HEIGHT.
            if(Grid!.ActualDefaultRowHeight.IsAbsolute)
                height = Grid!.ActualDefaultRowHeight.Value;

            return new RowInfo(
                new GridLength(height),
                Grid!.ActualMinRowHeight,
                Grid!.ActualMaxRowHeight,
                true
                );
        }

        /// <summary>
        /// Gets the metadata of a column.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        protected internal virtual ColumnInfo GetColumnInfo(GridRowColType columnType, int column)
        {
            GridColumn col = Grid!.GetColumn(columnType, column);

            return new ColumnInfo(
                col.ActualDefaultWidth,
                col.ActualMinWidth,
                col.ActualMaxWidth,
                col.IsVisible
                );
        }

        /// <summary>
        /// Gets the metadata of a row.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        protected internal virtual RowInfo GetRowInfo(GridRowColType rowType, int row)
        {
            GridRow r = Grid!.GetRow(rowType, row);

            return new RowInfo(
                r.ActualDefaultHeight,
                r.ActualMinHeight,
                r.ActualMaxHeight,
                r.ActualIsVisible
                );
        }

        /// <summary>
        /// Determines whether the width of a column can be manually modified by resizing it.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="column"></param>
        /// <returns>true if the width of a column can be manually modified by resizing it; otherwise, false.</returns>
        protected internal virtual bool CanSetColumnWidth(GridRowColType columnType, int column)
        {
            return Grid!.GetColumn(columnType, column).ActualAllowResizing;
        }

        /// <summary>
        /// Sets the width of a column.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="column"></param>
        /// <param name="width"></param>
        protected internal virtual void SetColumnWidth(GridRowColType columnType, int column, double width)
        {
            Grid!.GetColumn(columnType, column).Width = new GridLength(width);
        }

        /// <summary>
        /// Determines whether the height of a row can be manually modified by resizing it.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="row"></param>
        /// <returns>true if the height of a row can be manually modified by resizing it; otherwise false.</returns>
        protected internal virtual bool CanSetRowHeight(GridRowColType rowType, int row)
        {
            return Grid!.GetRow(rowType, row).ActualAllowResizing;
        }

        /// <summary>
        /// Sets the height of a row.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="row"></param>
        /// <param name="height"></param>
        protected internal virtual void SetRowHeight(GridRowColType rowType, int row, double height)
        {
            Grid!.GetRow(rowType, row).Height = new GridLength(height);
        }

        /// <summary>
        /// Determines whether to save desired cell size.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        protected internal virtual bool SaveDesiredCellSize(GridCellType cellType, GridCellRange range)
        {
            // Data cells follow the Cells flag. Every other panel, footers and corners included,
            // follows the Headers flag.
            return cellType == GridCellType.Cell
                ? (Grid!.ActualAutoSizeMode & GridAutoSizeMode.Cells) == GridAutoSizeMode.Cells
                : (Grid!.ActualAutoSizeMode & GridAutoSizeMode.Headers) == GridAutoSizeMode.Headers;
        }

        /// <summary>
        /// Gets row count of frozen column header panel and cell panel.
        /// </summary>
        /// <returns>row count</returns>
        public override int GetFrozenRows()
        {
            // Column header rows are always frozen. FrozenRows is passed with limits 0 and the
            // data row count. With 2 header rows and FrozenRows 3, the result is 5.
            return ColumnHeaderRowsCount + MathEx.Between(0, CellsRowsCount, Grid!.FrozenRows);
        }

        /// <summary>
        /// Gets row count of frozen bottom cell panel.
        /// </summary>
        /// <returns>row count</returns>
        public override int GetFrozenBottomRows()
        {
            // The upper limit passed is the data row count minus FrozenRows, the rows not already
            // frozen at the top. Column footer rows are always counted as frozen.
            return ColumnFooterRowsCount + MathEx.Between(0, CellsRowsCount - Grid!.FrozenRows, Grid!.FrozenBottomRows, false);
        }

        /// <summary>
        /// Gets column count of frozen row header panel and cell panel.
        /// </summary>
        /// <returns>column count</returns>
        public override int GetFrozenColumns()
        {
            return RowHeaderColumnsCount + MathEx.Between(0, CellsColumnsCount, Grid!.FrozenColumns);
        }

        /// <summary>
        /// Determines whether the top freeze dragger is visible.
        /// </summary>
        /// <returns>true if visible; false otherwise</returns>
        public override bool IsTopFreezingSeparatorVisible()
        {
            // Shows only when at least one data row is frozen at the top. Header rows alone do not
            // count.
            return Math.Min(CellsRowsCount, Grid!.FrozenRows) > 0;
        }

        /// <summary>
        /// Determines whether the bottom freeze dragger is visible.
        /// </summary>
        /// <returns>true if visible; false otherwise</returns>
        public override bool IsBottomFreezingSeparatorVisible()
        {
            // Example: 10 data rows, 3 frozen at the top and 9 at the bottom gives min(7, 9) = 7,
            // so the separator shows. FrozenRows 10 gives 0 and hides it.
            return Math.Min(CellsRowsCount - Grid!.FrozenRows, Grid!.FrozenBottomRows) > 0;
        }

        /// <summary>
        /// Determines whether the left freeze dragger is visible.
        /// </summary>
        /// <returns>true if visible; false otherwise</returns>
        public override bool IsLeftFreezingSeparatorVisible()
        {
            // Row header columns alone do not show the separator. At least one data column must be
            // frozen.
            return Math.Min(CellsColumnsCount, Grid!.FrozenColumns) > 0;
        }

        #endregion

        #region ** tooltip

        /// <summary>
        /// Gets the tooltip of a cell.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public virtual string GetCellTitle(GridCellType cellType, GridCellRange range)
        {
            // Tooltips carry only validation errors, for row headers and data cells, and only
            // while ShowErrors is on. In every other case the result is an empty string.
            if (cellType == GridCellType.RowHeader || cellType == GridCellType.Cell)
            {
                if (Grid!.ShowErrors)
                {
                    GridRow row = Grid!.GetRow(cellType, range.Row);
                    if (row.HasErrors)
                    {
                        // A row header lists all errors of the row. A data cell lists only the
                        // errors of its column.
                        if (cellType == GridCellType.RowHeader)
                            return GetErrorsMessage(row.GetErrors());

                        GridColumn column = Grid!.GetColumn(cellType, range.Column);
                        if (row.HasColumnErrors(column))
                            return GetErrorsMessage(row.GetColumnErrors(column));
                    }
                }
            }
            return string.Empty;
        }

        #endregion

        #region ** style

        /// <summary>
        /// Gets CSS classes of a cell.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <param name="internalBorders"></param>
        /// <returns></returns>
        public virtual IEnumerable<string> GetCellCssClasses(GridCellType cellType, GridCellRange range, C1Thickness internalBorders)
        {
            GridRow row = Grid!.GetRow(cellType, range.Row);
            GridColumn column = Grid!.GetColumn(cellType, range.Column);

            IEnumerable<string> cssClasses = row.GetCellCssClasses(cellType, column, internalBorders);

            // Each panel adds border classes from its own gridline visibility. Any other cell type
            // gets only the row's classes.
            if (cellType == GridCellType.Cell)
                return cssClasses.Concat(GetBorderClasses(Grid!.GridLinesVisibility, internalBorders));
            if (cellType == GridCellType.ColumnHeader)
                return cssClasses.Concat(GetBorderClasses(Grid!.ColumnHeaderGridLinesVisibility, internalBorders));
            if (cellType == GridCellType.ColumnFooter)
                return cssClasses.Concat(GetBorderClasses(Grid!.ColumnFooterGridLinesVisibility, internalBorders));
            if (cellType == GridCellType.RowHeader)
                return cssClasses.Concat(GetBorderClasses(Grid!.RowHeaderGridLinesVisibility, internalBorders));
            if (cellType == GridCellType.TopLeft)
                return cssClasses.Concat(GetBorderClasses(Grid!.TopLeftHeaderGridLinesVisibility, internalBorders));
            if (cellType == GridCellType.BottomLeft)
                return cssClasses.Concat(GetBorderClasses(Grid!.BottomLeftHeaderGridLinesVisibility, internalBorders));

            return cssClasses;
        }

        /// <summary>
        /// Prepares the style of a cell.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <param name="style"></param>
        /// <param name="internalBorders"></param>
        public virtual void PrepareCellStyle(GridCellType cellType, GridCellRange range, C1Style style, C1Thickness internalBorders)
        {
            // merge panel style
            switch (cellType)
            {
                // Merge order sets precedence. The panel style comes first, then row and column
                // styles, then error styles, and each can override the ones before it.
                case GridCellType.Cell:
                    style.Merge(Grid!.ActualCellStyle);
                    var gridlinesWidth = Grid!.GridLinesWidth;
                    // Inline borders are written only when the width differs from 1.0. Otherwise
                    // borders come from the classes added in GetCellCssClasses. Every panel reads
                    // GridLinesWidth; only visibility and brush vary by panel.
                    if (gridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.GridLinesVisibility, gridlinesWidth, internalBorders);
                    style.BorderColor = Grid!.GridLinesBrush;
                    break;
                case GridCellType.ColumnHeader:
                    style.Merge(Grid!.ActualColumnHeaderStyle);
                    var columnHeaderGridlinesWidth = Grid!.GridLinesWidth;
                    if (columnHeaderGridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.ColumnHeaderGridLinesVisibility, columnHeaderGridlinesWidth, internalBorders);
                    // An unset panel brush falls back to GridLinesBrush.
                    style.BorderColor = Grid!.ColumnHeaderGridLinesBrush ?? Grid!.GridLinesBrush;
                    break;
                case GridCellType.ColumnFooter:
                    style.Merge(Grid!.ActualColumnFooterStyle);
                    var columnFooterGridlinesWidth = Grid!.GridLinesWidth;
                    if (columnFooterGridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.ColumnFooterGridLinesVisibility, columnFooterGridlinesWidth, internalBorders);
                    style.BorderColor = Grid!.ColumnFooterGridLinesBrush ?? Grid!.GridLinesBrush;
                    break;
                case GridCellType.RowHeader:
                    style.Merge(Grid!.ActualRowHeaderStyle);
                    var rowHeaderGridlinesWidth = Grid!.GridLinesWidth;
                    if (rowHeaderGridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.RowHeaderGridLinesVisibility, rowHeaderGridlinesWidth, internalBorders);
                    style.BorderColor = Grid!.RowHeaderGridLinesBrush ?? Grid!.GridLinesBrush;
                    break;
                case GridCellType.TopLeft:
                    style.Merge(Grid!.ActualTopLeftHeaderStyle);
                    var topLeftGridlinesWidth = Grid!.GridLinesWidth;
                    if (topLeftGridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.TopLeftHeaderGridLinesVisibility, topLeftGridlinesWidth, internalBorders);
                    // Corner cells fall back first to the column header brush, then to
                    // GridLinesBrush.
                    style.BorderColor = Grid!.TopLeftHeaderGridLinesBrush ?? Grid!.ColumnHeaderGridLinesBrush ?? Grid!.GridLinesBrush;
                    break;
                case GridCellType.BottomLeft:
                    style.Merge(Grid!.ActualBottomLeftHeaderStyle);
                    var bottomLeftGridlinesWidth = Grid!.GridLinesWidth;
                    if (bottomLeftGridlinesWidth != 1.0)
                        GridControlAdapter.ApplyBorderStyle(style, Grid!.BottomLeftHeaderGridLinesVisibility, bottomLeftGridlinesWidth, internalBorders);
                    style.BorderColor = Grid!.BottomLeftHeaderGridLinesBrush ?? Grid!.ColumnHeaderGridLinesBrush ?? Grid!.GridLinesBrush;
                    break;
            }

            GridRow row = Grid!.GetRow(cellType, range.Row);
            GridColumn column = Grid!.GetColumn(cellType, range.Column);

            // merge row and column style
            row.PrepareCellStyle(cellType, column, style, internalBorders);

            // tree padding
            double treeleft = cellType == GridCellType.Cell && range.Column == Grid.ActualTreeColumnIndex
                ? row.Level * Grid.ActualTreeIndent
                : 0.0;
            // Tree indent applies only to data cells in the tree column. Level 2 with an indent of
            // 14 adds 28 to the left padding and keeps the other three sides.
            if (treeleft != 0.0)
            {
                var margin = style.Padding.GetValueOrDefault();
                style.Padding = ThicknessEx.Create(
                    margin.Left + treeleft, margin.Top, margin.Right, margin.Bottom);
            }

            // merge custom error style
            if (cellType == GridCellType.RowHeader || cellType == GridCellType.Cell)
            {
                if (Grid!.ShowErrors)
                {
                    // A row header gets the row header error style for any row error. A data cell
                    // gets ActualErrorStyle when its own column has errors, and
                    // ActualRowErrorStyle otherwise.
                    if (row.HasErrors)
                    {
                        if (cellType == GridCellType.RowHeader)
                        {
                            style.Merge(Grid!.ActualRowHeaderErrorStyle);
                        }
                        else if (row.HasColumnErrors(column))
                        {
                            style.Merge(Grid!.ActualErrorStyle);
                        }
                        else
                        {
                            style.Merge(Grid!.ActualRowErrorStyle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the render fragment of cell content.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public virtual RenderFragment? GetCellContentRenderFragment(GridCellType cellType, GridCellRange range)
        {
            GridRow row = Grid!.GetRow(cellType, range.Row);
            GridColumn column = Grid!.GetColumn(cellType, range.Column);

            return row.GetCellContentRenderFragment(cellType, column);
        }

        /// <summary>
        /// Applies the selection state to a cell's style.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <param name="style"></param>
        protected internal virtual void ApplySelectionState(GridCellType cellType, GridCellRange range, C1Style style)
        {
            bool isSelected = false;

            if (cellType == GridCellType.Cell)
            {
                isSelected = Grid!.GetSelectedState(range) == GridSelectedState.Selected;
                if (isSelected)
                {
                    // The cell under the cursor gets the cursor style instead of the selection
                    // style, and no selected-times effect is applied to it.
                    if (range.Intersects(Grid!.CursorRange))
                        style.Merge(Grid!.ActualCursorStyle);
                    else
                    {
                        style.Merge(Grid!.ActualSelectionStyle);
                        ApplySelectedTimesVisualEffect(Grid!.GetSelectedTimes(range), style);
                    }
                }
            }
            else if (cellType == GridCellType.ColumnHeader)
            {
                // A column header counts as selected when any of its columns is selected. The
                // query uses -1 for the row and panel-relative column indexes.
                isSelected = range.Columns.Any(c => Grid!.GetSelectedState(-1, c) == GridSelectedState.Selected);
                if (isSelected)
                    style.Merge(Grid!.ActualColumnHeaderSelectedStyle);
            }
            else if (cellType == GridCellType.RowHeader)
            {
                isSelected = range.Rows.Any(r => Grid!.GetSelectedState(r, -1) == GridSelectedState.Selected);
                if (isSelected)
                    style.Merge(Grid!.ActualRowHeaderSelectedStyle);
            }

            // Selected cells, and every data cell when selection is off, get user-select set to
            // text in the standard and prefixed forms, so the browser allows text selection there.
            if (isSelected || (Grid!.SelectionMode == GridSelectionMode.None && cellType == GridCellType.Cell))
            {
                style["user-select"]
                    = style["-webkit-user-select"]
                    = style["-moz-user-select"]
                    = style["-ms-user-select"] = "text";
            }
        }

        /// <summary>
        /// Each result's string form goes on its own line.
        /// </summary>
        private static string GetErrorsMessage(IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> errors)
        {
            return string.Join(Environment.NewLine, errors);
        }

        #endregion

        #region ** data

        /// <summary>
        /// Gets the string value of a cell.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public virtual string? GetCellText(GridCellType cellType, GridCellRange range)
        {
            return Grid!.GetCellText(cellType, range);
        }

        /// <summary>
        /// Sets the value of a cell.
        /// </summary>
        /// <param name="cellType"></param>
        /// <param name="range"></param>
        /// <param name="value"></param>
        public virtual void SetCellValue(GridCellType cellType, GridCellRange range, object value)
        {
            Grid!.SetCellValue(cellType, range, value);
        }

        #endregion

        #region ** selection

        /// <summary>
        /// Gets the selection mode of GridControl.
        /// </summary>
        protected internal virtual GridSelectionMode SelectionMode
        {
            get { return Grid!.SelectionMode; }
        }

        /// <summary>
        /// Gets the number of times the range is selected in a component.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to get the number of times a range is selected.
        /// </remarks>
        public override int GetSelectedTimes(GridControlRange range)
        {
            // With no selected ranges, every range counts as selected zero times.
            if (Grid!.SelectedRanges == null)
                return 0;

            // A negative row stands for a whole column. The count is the number of selected ranges
            // containing that column, taken only when the mode selects cells or columns.
            if (range.Row < 0)
            {
                if (!(GridSelectionModeEx.IsCellSelection(SelectionMode) || GridSelectionModeEx.IsColumnSelection(SelectionMode)))
                    return 0;

                return ((C1GridControl)Grid!).SelectedRanges.Count(r => r.ContainsColumn(range.Column));
            }
            // A negative column stands for a whole row, counted only when the mode selects cells
            // or rows.
            if (range.Column < 0)
            {
                if (!(GridSelectionModeEx.IsCellSelection(SelectionMode) || GridSelectionModeEx.IsRowSelection(SelectionMode)))
                    return 0;

                return ((C1GridControl)Grid!).SelectedRanges.Count(r => r.ContainsRow(range.Row));
            }

            if (range == null)
                return 0;

            // Counts every selected range that overlaps the range, so overlapping selections can
            // give a count above 1.
            return ((C1GridControl)Grid!).SelectedRanges.Count(r => r.Intersects(range));
        }

        /// <summary>
        /// Computes a valid selection range based on the specified range.
        /// </summary>
        /// <param name="rng"></param>
        /// <returns></returns>
        /// <remarks>
        /// Used by GridControl and its components to compute a valid selection range based on the specified range.
        /// </remarks>
        public override GridControlRange? GetSelectionRange(GridControlRange rng)
        {
            if (rng == null)
                return null;

            // Widens or narrows the requested range to what the mode selects. With 1 row header
            // column and 5 data columns, Row mode turns (4, 2) into row 4, column 1, 1 row and 5
            // columns. Row and column modes span NavigableRange, so header and footer cells are
            // never included.
            switch (SelectionMode)
            {
                // None leaves the switch and returns null, as does any mode not listed.
                case GridSelectionMode.None:
                    break;
                case GridSelectionMode.Cell:
                    return new GridControlRange(rng.Row, rng.Column);
                case GridSelectionMode.CellRange:
                case GridSelectionMode.MultiRange:
                    return rng;
                case GridSelectionMode.Row:
                    return new GridControlRange(rng.Row, NavigableRange!.Column, 1, NavigableRange!.ColumnsCount);
                case GridSelectionMode.RowRange:
                case GridSelectionMode.ListBox:
                    // Range and list-box row modes keep the requested row count but always take
                    // the full data width.
                    return new GridControlRange(rng.Row, NavigableRange!.Column, rng.RowsCount, NavigableRange!.ColumnsCount);
                case GridSelectionMode.Column:
                    return new GridControlRange(NavigableRange!.Row, rng.Column, NavigableRange!.RowsCount, 1);
                case GridSelectionMode.ColumnRange:
                case GridSelectionMode.MultiColumns:
                    return new GridControlRange(NavigableRange!.Row, rng.Column, NavigableRange!.RowsCount, rng.ColumnsCount);
            }

            return null;
        }

        /// <summary>
        /// Re-renders the selection state of selected ranges.
        /// </summary>
        /// <param name="ranges"></param>
        public override void RefreshSelectedRanges(IReadOnlyList<GridControlRange> ranges)
        {
            // ranges[0] is taken as the latest range, so the list must hold at least one item. An
            // empty list throws.
            GridControlRange lastRange = ranges[0];
            switch (SelectionMode)
            {
                case GridSelectionMode.Cell:
                case GridSelectionMode.CellRange:
                    // The full row strip and the full column strip are both refreshed, not only
                    // the selected cells, because header styles depend on selection state (see
                    // ApplySelectionState).
                    Grid!.Refresh(new GridControlRange(lastRange.Row, 0, lastRange.RowsCount, Grid!.Adapter.ColumnsCount), true);
                    Grid!.Refresh(new GridControlRange(0, lastRange.Column, Grid!.Adapter.RowsCount, lastRange.ColumnsCount), true);
                    break;
                case GridSelectionMode.Row:
                case GridSelectionMode.RowRange:
                    Grid!.Refresh(new GridControlRange(lastRange.Row, 0, lastRange.RowsCount, Grid!.Adapter.ColumnsCount), true);
                    break;
                case GridSelectionMode.Column:
                case GridSelectionMode.ColumnRange:
                    Grid!.Refresh(new GridControlRange(0, lastRange.Column, Grid!.Adapter.RowsCount, lastRange.ColumnsCount), true);
                    break;
                case GridSelectionMode.MultiRange:
                    // Every range is refreshed, since each one can change the selected-times count
                    // of the cells it overlaps.
                    foreach (GridControlRange rng in ranges)
                    {
                        Grid!.Refresh(new GridControlRange(rng.Row, 0, rng.RowsCount, Grid!.Adapter.ColumnsCount), true);
                        Grid!.Refresh(new GridControlRange(0, rng.Column, Grid!.Adapter.RowsCount, rng.ColumnsCount), true);
                    }
                    break;
                case GridSelectionMode.ListBox:
                    foreach (GridControlRange rng in ranges)
                    {
                        Grid!.Refresh(new GridControlRange(rng.Row, 0, rng.RowsCount, Grid!.Adapter.ColumnsCount), true);
                    }
                    break;
                case GridSelectionMode.MultiColumns:
                    foreach (GridControlRange rng in ranges)
                    {
                        Grid!.Refresh(new GridControlRange(0, rng.Column, Grid!.Adapter.RowsCount, rng.ColumnsCount), true);
                    }
                    break;
                // None and any unlisted mode refresh nothing.
                default:
                    return;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to select.
        /// </summary>
        public override bool IsSelectionEnabled
        {
            get { return SelectionMode != GridSelectionMode.None; }
        }

        /// <summary>
        /// Gets a value indicating whether multiple items can be selected.
        /// </summary>
        public override bool IsMultipleSelection
        {
            get { return GridSelectionModeEx.IsMultiple(SelectionMode); }
        }

        /// <summary>
        /// Gets a value indicating whether multiple ranges can be selected.
        /// </summary>
        public override bool IsMultiRangeSelection
        {
            get { return GridSelectionModeEx.IsMultiRange(SelectionMode); }
        }

        /// <summary>
        /// Gets a value that indicates whether cell is selected.
        /// </summary>
        public override bool IsCellSelection
        {
            get { return GridSelectionModeEx.IsCellSelection(SelectionMode); }
        }

        /// <summary>
        /// Gets a value that indicates whether row is selected.
        /// </summary>
        public override bool IsRowSelection
        {
            get { return GridSelectionModeEx.IsRowSelection(SelectionMode); }
        }

        /// <summary>
        /// Gets a value that indicates whether column is selected.
        /// </summary>
        public override bool IsColumnSelection
        {
            get { return GridSelectionModeEx.IsColumnSelection(SelectionMode); }
        }

        /// <summary>
        /// Gets a value indicating whether the cells under the mouse are highlighted (see <see cref="FlexGrid.MouseOverMode"/>).
        /// </summary>
        public override bool IsMouseOverEnabled
        {
            // The Selection hover mode is active only while selection is enabled. Every mode other
            // than None and Selection is always active.
            get { return Grid!.MouseOverMode != GridMouseOverMode.None && (Grid!.MouseOverMode != GridMouseOverMode.Selection || IsSelectionEnabled); }
        }

        /// <summary>
        /// Gets the data cells highlighted under the mouse: the (merged) cell, its row or its column as <see cref="FlexGrid.MouseOverMode"/>
        /// says (Selection: as <see cref="FlexGrid.SelectionMode"/> selects); null over header and footer cells.
        /// </summary>
        /// <param name="hoverRow">The row of the hovered cell.</param>
        /// <param name="hoverColumn">The column of the hovered cell.</param>
        /// <returns>The range of the highlighted cells.</returns>
        public override GridControlRange GetHoverRange(int hoverRow, int hoverColumn)
        {
            var range = new GridControlRange(hoverRow, hoverColumn);
            // Selection hover follows the kind of selection: rows first, then columns, otherwise
            // single cells.
            var mode = Grid!.MouseOverMode != GridMouseOverMode.Selection ? Grid!.MouseOverMode
                : IsRowSelection ? GridMouseOverMode.Row : IsColumnSelection ? GridMouseOverMode.Column : GridMouseOverMode.Cell;
            // Only data cells highlight. Headers, footers and corners return null.
            if (ConvertToPanelRange(range).Item1 != GridCellType.Cell)
            {
                return null;
            }
            switch (mode)
            {
                case GridMouseOverMode.Row:
                    // Row hover spans every data column and leaves the row headers out.
                    return new GridControlRange(hoverRow, RowHeaderColumnsCount, 1, CellsColumnsCount);
                case GridMouseOverMode.Column:
                    return new GridControlRange(ColumnHeaderRowsCount, hoverColumn, CellsRowsCount, 1);
                default:
                    // The merged range is used so that a merged block highlights as one.
                    return GetMergedRange(range);
            }
        }

        #endregion

        #region ** ICellEditable

        internal RenderFragment GetCellEditorFragment(GridControlRange range)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            // Same as the protected overload, with OnCellEditorCreated supplied as the callback.
            return GetCellEditorFragment(panelRange, OnCellEditorCreated);
        }

        /// <summary>
        /// Ends editing a cell with the specified editor.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="editor"></param>
        /// <param name="editCancelled"></param>
        /// <remarks>
        /// Used by GridControl and its components to end editing a cell with the specified editor.
        /// </remarks>
        public override void OnEditEnded(GridControlRange range, ComponentBase editor, bool editCancelled)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(range);
            OnEditEnded(panelRange, editor, editCancelled);
        }

        /// <summary>
        /// Determines whether a cell can be edited.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public virtual bool AllowEditing(GridCellRange range)
        {
            // The read-only check comes before any row or column lookup.
            if (Grid!.IsReadOnly)
                return false;

            // Rows and Columns are indexed by data-panel position, which is why the range must be
            // panel-relative here.
            GridRow row = Grid!.Rows[range.Row];
            GridColumn column = Grid!.Columns[range.Column];
            return row.AllowEditing(column);
        }

        /// <summary>
        /// Gets a render fragment of the editor of a cell.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        protected internal virtual RenderFragment GetCellEditorFragment(GridCellRange range, Action<ComponentBase> editorCreated)
        {
            GridRow row = Grid!.Rows[range.Row];
            GridColumn column = Grid!.Columns[range.Column];
            return row.GetCellEditorFragment(column, editorCreated);
        }

        /// <summary>
        /// Ends editing a cell with the specified editor.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="editor"></param>
        /// <param name="editCancelled"></param>
        public virtual void OnEditEnded(GridCellRange range, ComponentBase editor, bool editCancelled)
        {
            GridRow row = Grid!.Rows[range.Row];
            GridColumn column = Grid!.Columns[range.Column];
            row.OnEditEnded(range, column, editor, editCancelled);
        }

        #endregion

        #region ** dragging

        /// <summary>
        /// Determines whether a column can be dragged.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        protected internal virtual bool CanDragColumn(GridRowColType columnType, int column)
        {
            return Grid!.CanDragColumn(columnType, column);
        }

        /// <summary>
        /// Determines whether a column can be dropped to a destination position.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected internal virtual bool CanDropColumn(GridRowColType columnType, int from, int to)
        {
            return Grid!.CanDropColumn(columnType, from, to);
        }

        /// <summary>
        /// Determines whether a row can be dragged.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        protected internal virtual bool CanDragRow(GridRowColType rowType, int row)
        {
            return Grid!.CanDragRow(rowType, row);
        }

        /// <summary>
        /// Determines whether a row can be dropped to a destination position.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected internal virtual bool CanDropRow(GridRowColType rowType, int from, int to)
        {
            return Grid!.CanDropRow(rowType, from, to);
        }

        /// <summary>
        /// Moves a column to a destination position.
        /// </summary>
        /// <param name="columnType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected internal virtual Task DropColumnAsync(GridRowColType columnType, int from, int to)
        {
            return Grid!.DropColumnAsync(columnType, from, to);
        }

        /// <summary>
        /// Moves a row to a destination position.
        /// </summary>
        /// <param name="rowType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        protected internal virtual Task DropRowAsync(GridRowColType rowType, int from, int to)
        {
            return Grid!.DropRowAsync(rowType, from, to);
        }

        #endregion

        #region ** event

        /// <summary>
        /// Occurs when starts resizing a column.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnResizingColumn(GridControlRangeEventArgs e)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(e.CellRange);
            // Cancel is copied back, so a handler that cancels the panel-level event also cancels
            // the control's operation.
            GridCellRangeEventArgs args = new(e.Cancellable, cellType!.Value, panelRange);
            OnResizingColumn(args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// Occurs when starts resizing a row.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnResizingRow(GridControlRangeEventArgs e)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(e.CellRange);
            GridCellRangeEventArgs args = new(e.Cancellable, cellType!.Value, panelRange);
            OnResizingRow(args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// Occurs when resized a column.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnResizedColumn(GridControlRangeEventArgs e)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(e.CellRange);
            GridCellRangeEventArgs args = new(e.Cancellable, cellType!.Value, panelRange);
            OnResizedColumn(args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// Occurs when resized a row.
        /// </summary>
        /// <param name="e"></param>
        protected internal override void OnResizedRow(GridControlRangeEventArgs e)
        {
            (GridCellType? cellType, GridCellRange panelRange) = ConvertToPanelRange(e.CellRange);
            GridCellRangeEventArgs args = new(e.Cancellable, cellType!.Value, panelRange);
            OnResizedRow(args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// Occurs when starts resizing a column.
        /// </summary>
        /// <param name="e"></param>
        protected internal virtual void OnResizingColumn(GridCellRangeEventArgs e)
        {
            Grid!.OnResizingColumn(e);
        }

        /// <summary>
        /// Occurs when starts resizing a row.
        /// </summary>
        /// <param name="e"></param>
        protected internal virtual void OnResizingRow(GridCellRangeEventArgs e)
        {
            Grid!.OnResizingRow(e);
        }

        /// <summary>
        /// Occurs when resized a column.
        /// </summary>
        /// <param name="e"></param>
        protected internal virtual void OnResizedColumn(GridCellRangeEventArgs e)
        {
            Grid!.OnResizedColumn(e);
        }

        /// <summary>
        /// Occurs when resized a row.
        /// </summary>
        /// <param name="e"></param>
        protected internal virtual void OnResizedRow(GridCellRangeEventArgs e)
        {
            Grid!.OnResizedRow(e);
        }

        #endregion

        #region ** converter

        /// <summary>
        /// Maps a control-wide range to the panel that holds its top-left cell, in coordinates
        /// inside that panel. Rows run column headers, then data cells, then column footers.
        /// Columns run row headers, then data cells. Only the start cell picks the panel, so a
        /// range crossing a panel edge keeps its size and reaches past that panel. A null or empty
        /// range yields (null, null), so every caller that reads cellType!.Value needs a non-empty
        /// range.
        /// </summary>
        internal virtual (GridCellType?, GridCellRange?) ConvertToPanelRange(GridControlRange range)
        {
            if (range == null || range.IsEmpty)
                return (null, null);

            // These boundary tests must match ConvertToPanelRowIndex and
            // ConvertToPanelColumnIndex, so that single indexes and ranges resolve to the same
            // panel.
            bool rowIsHeader = range.Row < Grid!.ColumnHeaders.VisibleRowsCount;
            bool rowIsFooter = range.Row >= Grid!.ColumnHeaders.VisibleRowsCount + Grid!.Cells.VisibleRowsCount;
            bool columnIsHeader = range.Column < Grid!.RowHeaders.VisibleColumnsCount;
            GridCellType cellType = columnIsHeader
                ? rowIsHeader ? GridCellType.TopLeft
                              : rowIsFooter ? GridCellType.BottomLeft
                                            : GridCellType.RowHeader
                : rowIsHeader ? GridCellType.ColumnHeader
                              : rowIsFooter ? GridCellType.ColumnFooter
                                            : GridCellType.Cell;

            // Example with 2 column header rows, 10 data rows and 1 row header column: global row
            // 13, column 3 lands in ColumnFooter at row 13 - 2 - 10 = 1 and column 3 - 1 = 2.
            var row = rowIsHeader ? range.Row 
                           : rowIsFooter ? range.Row - Grid!.ColumnHeaders.VisibleRowsCount - Grid!.Cells.VisibleRowsCount
                                         : range.Row - Grid!.ColumnHeaders.VisibleRowsCount;
            var col = columnIsHeader ? range.Column : range.Column - Grid!.RowHeaders.VisibleColumnsCount;
            // GridCellRange holds inclusive end indexes, so a 3-row range starting at panel row 4
            // ends at row 6.
            var row2 = row + range.RowsCount - 1;
            var col2 = col + range.ColumnsCount - 1;

            return (cellType, new GridCellRange(row, col, row2, col2));
        }

        /// <summary>
        /// Inverse of ConvertToPanelRange. A negative row or column in the panel range, or a null
        /// range, means the whole extent of the panel along that axis. With no cell type given, it
        /// means the whole control.
        /// </summary>
        internal virtual GridControlRange ConvertToGlobalRange(GridCellType? cellType, GridCellRange
 range)
        {
            var rowType = cellType != null
                ? cellType.Value.GetRowType()
                : range != null && range.Row >= 0 ? GridRowColType.Cell : (GridRowColType?)null;
            var columnType = cellType != null
                ? cellType.Value.GetColumnType()
                : range != null && range.Column >= 0 ? GridRowColType.Cell : (GridRowColType?)null;

            // Negative indexes are clamped to 0 before the panel offset is added, so a whole-panel
            // span starts at the panel's first row or column.
            var row = Math.Max(0, range?.Row ?? 0);
            var col = Math.Max(0, range?.Column ?? 0);
            var nrows = range?.RowsCount ?? 0;
            var ncols = range?.ColumnsCount ?? 0;
            
            // cell type
            if (rowType.HasValue) // row panel
            {
                if (rowType != GridRowColType.Header) // column header if header
                    row += Grid!.ColumnHeaders.VisibleRowsCount;
                if (rowType == GridRowColType.Footer) // cell if footer
                    row += Grid!.Cells.VisibleRowsCount;
            }
            if (columnType.HasValue) // column panel
            {
                if (columnType != GridRowColType.Header) // row header if header
                    col += Grid!.RowHeaders.VisibleColumnsCount;
            }

            // range
            if (range == null || range.Row < 0)
            {
                nrows = Grid!.ColumnHeaders.VisibleRowsCount; // select column headers
                if (rowType != GridRowColType.Header)
                {
                    nrows += Grid!.Cells.VisibleRowsCount; // and cells
                    if (rowType != GridRowColType.Cell)
                    {
                        nrows += Grid!.ColumnFooters.VisibleRowsCount; // and column footers
                    }
                }
                // Subtracting the start row leaves only the rows of the target panel. Example with
                // 2 header rows, 10 data rows and 1 footer row: Cell gives row 2 and 2 + 10 - 2 =
                // 10 rows. Footer gives row 12 and 2 + 10 + 1 - 12 = 1 row. No type gives row 0
                // and all 13 rows.
                nrows -= row;
            }
            if (range == null || range.Column < 0)
            {
                ncols = Grid!.RowHeaders.VisibleColumnsCount; // select row headers
                if (columnType != GridRowColType.Header)
                {
                    ncols += Grid!.Cells.VisibleColumnsCount; // and cells
                }
                // Columns work the same way. A Cell column type with 1 row header column and 5
                // data columns gives column 1 and 1 + 5 - 1 = 5 columns.
                ncols -= col;
            }

            return new GridControlRange(row, col, nrows, ncols);
        }

        /// <summary>
        /// Adds the offset of the panel's first row. With 2 header rows and 10 data rows, Footer
        /// row 1 becomes 2 + 10 + 1 = 13. The counts are read at the time of the call, so the
        /// result follows the panel sizes current at that moment.
        /// </summary>
        internal virtual int ConvertToGlobalRow(GridRowColType rowType, int row)
        {
            int newRow = rowType == GridRowColType.Header ? 0
                       : rowType == GridRowColType.Cell ? Grid!.ColumnHeaders.VisibleRowsCount
                                                        : Grid!.Cells.VisibleRowsCount + Grid!.ColumnHeaders.VisibleRowsCount;
            return newRow + row;
        }

        /// <summary>
        /// Row header columns come first. Any other column type is shifted right by the visible row
        /// header column count.
        /// </summary>
        internal virtual int ConvertToGlobalColumn(GridRowColType columnType, int col)
        {
            return (columnType == GridRowColType.Header ? 0
                                                        : Grid!.RowHeaders.VisibleColumnsCount) + col;
        }

        /// <summary>
        /// Any index below the row header count is reported as a row header column and returned
        /// unchanged. This includes a negative index.
        /// </summary>
        internal virtual (GridRowColType, int) ConvertToPanelColumnIndex(int column)
        {
            bool isRowHeader = column < Grid!.RowHeaders.VisibleColumnsCount;
            var columnType = isRowHeader ? GridRowColType.Header : GridRowColType.Cell;
            var col = isRowHeader ? column : column - Grid!.RowHeaders.VisibleColumnsCount;
            return (columnType, col);
        }

        /// <summary>
        /// An index is a header row when below the column header count, a footer row when at or
        /// past headers plus data rows, and a data row otherwise. A negative index stays negative
        /// in the header band.
        /// </summary>
        internal virtual (GridRowColType, int) ConvertToPanelRowIndex(int row)
        {
            bool isColumnHeader = row < Grid!.ColumnHeaders.VisibleRowsCount;
            bool isColumnFooter = row >= Grid!.ColumnHeaders.VisibleRowsCount + Grid!.Cells.VisibleRowsCount;
            var rowType = isColumnHeader ? GridRowColType.Header 
                        : isColumnFooter ? GridRowColType.Footer
                                          : GridRowColType.Cell;
            var r = isColumnHeader ? row 
                  : isColumnFooter ? row - Grid!.ColumnHeaders.VisibleRowsCount - Grid!.Cells.VisibleRowsCount
                                   : row - Grid!.ColumnHeaders.VisibleRowsCount;
            return (rowType, r);
        }

        #endregion
    }
}
