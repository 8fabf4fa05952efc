using C1.Blazor.Core;
using C1.CodeGeneration;
using C1.DataCollection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a grid of cells.
    /// </summary>
    /// <remarks>
    /// Provides an equal experience to its Desktop version:
    /// <list type="bullet">
    /// <item>
    /// <description>Binding to data</description>
    /// </item>
    /// <item>
    /// <description>Column binding & generation</description>
    /// </item>
    /// <item>
    /// <description>Bult-in editing</description>
    /// </item>
    /// <item>
    /// <description>Virtual scrolling</description>
    /// </item>
    /// <item>
    /// <description>Column reordering, moving and resizing</description>
    /// </item>
    /// <item>
    /// <description>Cell data validation</description>
    /// </item>
    /// <item>
    /// <description>Grouping</description>
    /// </item>
    /// <item>
    /// <description>Rich item templates</description>
    /// </item>
    /// <item>
    /// <description>Sorting</description>
    /// </item>
    /// </list> 
    /// </remarks>
    [C1Control(GenerateTheme = true)]
    public partial class FlexGrid : C1GridControl
    {
        #region reactive

        /// <summary>
        /// Gets the actual style for new rows.
        /// </summary>
        public C1Style ActualNewRowStyle
        {
            get => _actualNewRowStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for group rows.
        /// </summary>
        public C1Style ActualGroupRowStyle
        {
            get => _actualGroupRowStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for column headers.
        /// </summary>
        public C1Style ActualColumnHeaderStyle
        {
            get => _actualColumnHeaderStyle.Value!;
        }
        /// <summary>
        /// Gets the actual style for column footers.
        /// </summary>
        public C1Style ActualColumnFooterStyle
        {
            get => _actualColumnFooterStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for row headers.
        /// </summary>
        public C1Style ActualRowHeaderStyle
        {
            get => _actualRowHeaderStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for the area at the top left of the grid.
        /// </summary>
        public C1Style ActualTopLeftHeaderStyle
        {
            get => _actualTopLeftHeaderStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for the area at the bottom left of the grid.
        /// </summary>
        public C1Style ActualBottomLeftHeaderStyle
        {
            get => _actualBottomLeftHeaderStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for selected column headers.
        /// </summary>
        public C1Style ActualColumnHeaderSelectedStyle
        {
            get => _actualColumnHeaderSelectedStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for selected column footers.
        /// </summary>
        public C1Style ActualColumnFooterSelectedStyle
        {
            get => _actualColumnFooterSelectedStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style for selected row headers.
        /// </summary>
        public C1Style ActualRowHeaderSelectedStyle
        {
            get => _actualRowHeaderSelectedStyle.Value!;
        }

        /// <summary>
        /// Gets the actual style of an error cell.
        /// </summary>
        public C1Style ActualErrorStyle
        {
            get => _actualErrorStyle.Value;
        }

        /// <summary>
        /// Gets the actual style of an error row.
        /// </summary>
        public C1Style ActualRowErrorStyle
        {
            get => _actualRowErrorStyle.Value;
        }

        /// <summary>
        /// Gets the actual style of an error row header.
        /// </summary>
        public C1Style ActualRowHeaderErrorStyle
        {
            get => _actualRowHeaderErrorStyle.Value;
        }

        #endregion

        #region style handling

        /// <summary>
        /// Gets the style for regular rows.
        /// </summary>
        /// <returns>The style for regular rows.</returns>
        protected virtual C1Style GetRowStyle()
        {
            // The cell style is merged first, then the row style, and the explicit
            // Background/Foreground properties are applied last. The same order is used by the
            // other Get...Style methods.
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(RowStyle);
            if (RowBackground != null)
            {
                result.SetBackground(RowBackground);
            }
            if (RowForeground != null)
            {
                result.SetForeground(RowForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for alternating rows.
        /// </summary>
        /// <returns>The style for alternating rows.</returns>
        protected virtual C1Style GetAlternatingRowStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            // This starts from the regular row style rather than the cell style, so alternating
            // rows inherit the row settings and differ only where set here.
            result.Merge(ActualRowStyle);
            result.Merge(AlternatingRowStyle);
            if (AlternatingRowBackground != null)
            {
                result.SetBackground(AlternatingRowBackground);
            }
            if (AlternatingRowForeground != null)
            {
                result.SetForeground(AlternatingRowForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for new rows.
        /// </summary>
        /// <returns>The style for new rows.</returns>
        protected virtual C1Style GetNewRowStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(NewRowStyle);
            if (NewRowBackground != null)
            {
                result.SetBackground(NewRowBackground);
            }
            if (NewRowForeground != null)
            {
                result.SetForeground(NewRowForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for group rows.
        /// </summary>
        /// <returns>The style for group rows.</returns>
        protected virtual C1Style GetGroupRowStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(GroupRowStyle);

            if (GroupRowBackground != null)
            {
                result.SetBackground(GroupRowBackground);
            }

            if (GroupRowForeground != null)
            {
                result.SetForeground(GroupRowForeground);
            }

            if (GroupRowFontFamily != null)
            {
                result.FontFamily = GroupRowFontFamily;
            }

            if (GroupRowFontSize != null)
            {
                result.FontSize = GroupRowFontSize;
            }

            if (GroupRowFontStyle != null)
            {
                result.FontStyle = GroupRowFontStyle;
            }

            if (GroupRowFontWeight != null)
            {
                result.FontWeight = GroupRowFontWeight;
            }

            return result;
        }

        /// <summary>
        /// Gets the style for column headers.
        /// </summary>
        /// <returns>The style for column headers.</returns>
        protected virtual C1Style GetColumnHeaderStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(ColumnHeaderStyle);
            if (ColumnHeaderBackground != null)
            {
                result.SetBackground(ColumnHeaderBackground);
            }
            if (ColumnHeaderForeground != null)
            {
                result.SetForeground(ColumnHeaderForeground);
            }
            if (ColumnHeaderFontFamily != null)
            {
                result.FontFamily = ColumnHeaderFontFamily;
            }
            if (ColumnHeaderFontSize != null)
            {
                result.FontSize = ColumnHeaderFontSize;
            }
            if (ColumnHeaderFontStyle != null)
            {
                result.FontStyle = ColumnHeaderFontStyle;
            }
            if (ColumnHeaderFontWeight != null)
            {
                result.FontWeight = ColumnHeaderFontWeight;
            }
            return result;
        }

        /// <summary>
        /// Gets the style for column footers.
        /// </summary>
        /// <returns>The style for column footers.</returns>
        protected virtual C1Style GetColumnFooterStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(ColumnFooterStyle);
            if (ColumnFooterBackground != null)
            {
                result.SetBackground(ColumnFooterBackground);
            }
            if (ColumnFooterForeground != null)
            {
                result.SetForeground(ColumnFooterForeground);
            }
            if (ColumnFooterFontFamily != null)
            {
                result.FontFamily = ColumnFooterFontFamily;
            }
            if (ColumnFooterFontSize != null)
            {
                result.FontSize = ColumnFooterFontSize;
            }
            if (ColumnFooterFontStyle != null)
            {
                result.FontStyle = ColumnFooterFontStyle;
            }
            if (ColumnFooterFontWeight != null)
            {
                result.FontWeight = ColumnFooterFontWeight;
            }
            return result;
        }

        /// <summary>
        /// Gets the style for row headers.
        /// </summary>
        /// <returns>The style for row headers.</returns>
        protected virtual C1Style GetRowHeaderStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(RowHeaderStyle);
            if (RowHeaderBackground != null)
            {
                result.SetBackground(RowHeaderBackground);
            }
            if (RowHeaderForeground != null)
            {
                result.SetForeground(RowHeaderForeground);
            }
            if (RowHeaderFontFamily != null)
            {
                result.FontFamily = RowHeaderFontFamily;
            }
            if (RowHeaderFontSize != null)
            {
                result.FontSize = RowHeaderFontSize;
            }
            if (RowHeaderFontStyle != null)
            {
                result.FontStyle = RowHeaderFontStyle;
            }
            if (RowHeaderFontWeight != null)
            {
                result.FontWeight = RowHeaderFontWeight;
            }
            return result;
        }

        /// <summary>
        /// Gets the style for the area at the top left of the grid.
        /// </summary>
        /// <returns>The style for the area at the top left of the grid.</returns>
        protected virtual C1Style GetTopLeftHeaderStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(TopLeftHeaderStyle);
            if (TopLeftHeaderBackground != null)
            {
                result.SetBackground(TopLeftHeaderBackground);
            }
            if (TopLeftHeaderForeground != null)
            {
                result.SetForeground(TopLeftHeaderForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for the area at the bottom left of the grid.
        /// </summary>
        /// <returns>The style for the area at the bottom left of the grid.</returns>
        protected virtual C1Style GetBottomLeftHeaderStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualCellStyle);
            result.Merge(BottomLeftHeaderStyle);
            if (BottomLeftHeaderBackground != null)
            {
                result.SetBackground(BottomLeftHeaderBackground);
            }
            if (BottomLeftHeaderForeground != null)
            {
                result.SetForeground(BottomLeftHeaderForeground);
            }
            return result;
        }

        /// <inheritdoc/>
        protected override C1Style GetSelectionStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(base.SelectionStyle);

            // SelectionBackground takes precedence. The default color is used only when neither
            // this property nor the merged base selection style supplies a background.
            if (SelectionBackground != null)
            {
                result.SetBackground(SelectionBackground);
            }
            else if (result.GetBackground() == null)
            {
                // no theme supplies it: a light selection color, the cursor cell gets it a little lighter
                result.SetBackground(ColorEx.FromArgb(255, 204, 228, 247));
            }

            if (SelectionForeground != null)
            {
                result.SetForeground(SelectionForeground);
            }

            return result;
        }

        protected override C1Style GetCursorStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ActualSelectionStyle);
            result.Merge(CursorStyle);

            if (CursorBackground != null)
            {
                result.SetBackground(CursorBackground);
            }
            else if (CursorStyle?.GetBackground() == null)
            {
                var bg = ActualSelectionStyle.GetBackground();
                if (bg != null)
                {
                    // When neither CursorBackground nor CursorStyle sets a background, the cursor
                    // reuses the selection color with alpha 207, about 81% opacity. The default
                    // selection color 255,204,228,247 therefore becomes 207,204,228,247.
                    result.SetBackground(bg.WithAlpha(207));
                }
            }

            if (CursorForeground != null)
            {
                result.SetForeground(CursorForeground);
            }
            else if (SelectionForeground != null && CursorStyle?.GetForeground() == null)
            {
                result.SetForeground(SelectionForeground);
            }

            return result;
        }

        /// <summary>
        /// Gets the style for selected column headers.
        /// </summary>
        /// <returns>The style for selected column headers.</returns>
        protected virtual C1Style GetColumnHeaderSelectedStyle()
        {
            // Unlike GetColumnHeaderStyle, this doesn't start from ActualCellStyle. The result
            // holds only the selected-header settings.
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ColumnHeaderSelectedStyle);
            if (ColumnHeaderSelectedBackground != null)
            {
                result.SetBackground(ColumnHeaderSelectedBackground);
            }
            if (ColumnHeaderSelectedForeground != null)
            {
                result.SetForeground(ColumnHeaderSelectedForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for selected column footers.
        /// </summary>
        /// <returns>The style for selected column footers.</returns>
        protected virtual C1Style GetColumnFooterSelectedStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(ColumnFooterSelectedStyle);
            if (ColumnFooterSelectedBackground != null)
            {
                result.SetBackground(ColumnFooterSelectedBackground);
            }
            if (ColumnFooterSelectedForeground != null)
            {
                result.SetForeground(ColumnFooterSelectedForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style for selected row headers.
        /// </summary>
        /// <returns>The style for selected row headers.</returns>
        protected virtual C1Style GetRowHeaderSelectedStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(RowHeaderSelectedStyle);
            if (RowHeaderSelectedBackground != null)
            {
                result.SetBackground(RowHeaderSelectedBackground);
            }
            if (RowHeaderSelectedForeground != null)
            {
                result.SetForeground(RowHeaderSelectedForeground);
            }
            return result;
        }

        /// <summary>
        /// Gets the style of an error cell.
        /// </summary>
        /// <returns>The style of an error cell.</returns>
        protected virtual C1Style GetErrorStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            // The cell error style builds on the row error style, so row error settings also reach
            // error cells.
            result.Merge(ActualRowErrorStyle);
            result.Merge(ErrorStyle);
            return result;
        }

        /// <summary>
        /// Gets the style of an error row.
        /// </summary>
        /// <returns>The style of an error row.</returns>
        protected virtual C1Style GetRowErrorStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(RowErrorStyle);
            return result;
        }

        /// <summary>
        /// Gets the style of an error row header.
        /// </summary>
        /// <returns>The style of an error row header.</returns>
        protected virtual C1Style GetRowHeaderErrorStyle()
        {
            var result = new C1Style(typeof(GridCellView));
            result.Merge(RowHeaderErrorStyle);
            return result;
        }

        /// <summary>
        /// Invalidates the style for rows.
        /// </summary>
        protected void InvalidateRowStyle()
        {
            _actualRowStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for alternating rows.
        /// </summary>
        protected void InvalidateAlternatingRowStyle()
        {
            _actualAlternatingRowStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for new rows.
        /// </summary>
        protected void InvalidateNewRowStyle()
        {
            _actualNewRowStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for group rows.
        /// </summary>
        protected void InvalidateGroupRowStyle()
        {
            _actualGroupRowStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for column headers.
        /// </summary>
        protected void InvalidateColumnHeaderStyle()
        {
            _actualColumnHeaderStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for column footers.
        /// </summary>
        protected void InvalidateColumnFooterStyle()
        {
            _actualColumnFooterStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for row headers.
        /// </summary>
        protected void InvalidateRowHeaderStyle()
        {
            _actualRowHeaderStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for the area at the top left of the grid.
        /// </summary>
        protected void InvalidateTopLeftHeaderStyle()
        {
            _actualTopLeftHeaderStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for the area at the bottom left of the grid.
        /// </summary>
        protected void InvalidateBottomLeftHeaderStyle()
        {
            _actualBottomLeftHeaderStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for selected column headers.
        /// </summary>
        protected void InvalidateColumnHeaderSelectedStyle()
        {
            _actualColumnHeaderSelectedStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for selected column footers.
        /// </summary>
        protected void InvalidateColumnFooterSelectedStyle()
        {
            _actualColumnFooterSelectedStyle.Invalidate();
        }

        /// <summary>
        /// Invalidates the style for selected row headers.
        /// </summary>
        protected void InvalidateRowHeaderSelectedStyle()
        {
            _actualRowHeaderSelectedStyle.Invalidate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Collapses groups at the specified level.
        /// </summary>
        /// <param name="level">Number of the level to collapse.</param>
        public void CollapseGroups(int level = 0)
        {
            using (Rows.DisableAnimations())
            {
                foreach (var g in Rows.OfType<GridGroupRow>())
                {
                    // This doesn't only collapse: every group at another level is expanded,
                    // because the assignment is false for them. Animations are turned off for the
                    // whole pass.
                    g.IsCollapsed = (g.Level == level);
                }
            }
        }

        internal IValueConverter ActualGroupHeaderConverter
        {
            // The grid falls back to the default converter when no GroupHeaderConverter is set.
            get => GroupHeaderConverter ?? DefaultGroupHeaderConverter;
        }

        private IValueConverter? DefaultGroupHeaderConverter { get; set; }

        internal int ActualFrozenColumns
        {
            // The count is clamped to the existing columns. FrozenColumns = 3 with 2 columns gives
            // 2.
            get => Math.Min(FrozenColumns, Columns.Count);
        }

        internal int ActualFrozenRows
        {
            // The count is clamped to the existing rows, the same way as the columns.
            get => Math.Min(FrozenRows, Rows.Count);
        }

        void OnRowsPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Editing
        /// <summary>
        /// Gets the editor range.
        /// </summary>
        public new GridCellRange EditorRange
        {
            get
            {
                // The base range is in global coordinates. This returns the panel part of the
                // conversion.
                return CellFactory.ConvertToPanelRange(base.EditorRange).Item2;
            }
        }

        public override bool StartEditing(GridControlRange range, bool fullEdit = true, bool focus = true, bool disableAnimation = false)
        {
            // The incoming range is global, so it is converted to cell-panel row and column
            // indexes first.
            var global = CellFactory.ConvertToPanelRange(range).Item2;
            var task = StartEditingAsync(global.Row, global.Column, fullEdit, focus, disableAnimation);
            // The result comes back only if the async path finished synchronously. If any step
            // awaits, such as the semaphore or a data collection call, this returns false while
            // the editing goes on.
            if (task.Status == TaskStatus.RanToCompletion)
            {
                return task.Result;
            }

            return false;
        }

        /// <summary>
        /// Starts editing in the specified cell.
        /// </summary>
        /// <param name="row">Index of the row containing the cell to edit.</param>
        /// <param name="col">Index of the column containing the cell to edit.</param>
        /// <param name="fullEdit">Whether editing begins cell edits or other controls that support full edit (if any).</param>
        /// <param name="focus">Whether to focus the editor control.</param>
        /// <param name="disableAnimation">Whether to disable animations while editing the cell.</param>
        /// <returns>True if editing has started, otherwise false.</returns>
        /// <remarks>
        /// A cell may not enter edit mode if the underlying bound source doesn't support editing the current item
        /// or if the cell's <see cref="GridColumn.IsReadOnly"/> property is set to true.
        /// </remarks>
        public bool StartEditing(int row, int col, bool fullEdit = true, bool focus = true, bool disableAnimation = false)
        {
            var task = StartEditingAsync(row, col, fullEdit, focus, disableAnimation);
            // This works the same way as the overload above: false whenever StartEditingAsync has
            // not completed by the time it returns.
            if (task.Status == TaskStatus.RanToCompletion)
            {
                return task.Result;
            }

            return false;
        }

        /// <summary>
        /// Starts editing in the specified cell asynchronously.
        /// </summary>
        /// <param name="row">Index of the row containing the cell to edit.</param>
        /// <param name="col">Index of the column containing the cell to edit.</param>
        /// <param name="fullEdit">Whether editing begins cell edits or other controls that support full edit (if any).</param>
        /// <param name="focus">Whether to focus the editor control.</param>
        /// <param name="disableAnimation">Whether to disable animations while editing the cell.</param>
        /// <returns>True if editing has started, otherwise false.</returns>
        /// <remarks>
        /// A cell may not enter edit mode if the underlying bound source doesn't support editing the current item
        /// or if the cell's <see cref="GridColumn.IsReadOnly"/> property is set to true.
        /// </remarks>
        public Task<bool> StartEditingAsync(int row, int col, bool fullEdit = true, bool focus = true, bool disableAnimation = false)
        {
            return StartEditingAsync(Rows[row], Columns[col], fullEdit, focus, disableAnimation);
        }

        public async Task<bool> StartEditingAsync(GridRow row, GridColumn col, bool fullEdit = true, bool focus = true, bool disableAnimation = false)
        {
            // This is read before StartRowEditing so that a row edit opened by this call can be
            // told apart from one already running.
            bool wasRowEditing = _editingRow >= 0;
            var (started, columnIndex) = await StartRowEditing(row, col);
            if (!started)
            {
                return false;
            }
            if (row.Index < 0)
            {
                return false;
            }

            bool isCellEditing = base.StartEditing(CellFactory.ConvertToGlobalRange(GridCellType.Cell, new GridCellRange(row.Index, columnIndex)), fullEdit, focus, disableAnimation);
            // A row edit begun here for a cell that then refused to edit is cancelled without a
            // chance to veto, so the row doesn't stay in edit mode with no editor. A row edit that
            // was already running is left alone.
            if (!wasRowEditing && !isCellEditing)
            {
                // exit one row editing
                await FinishRowEditing(true, false);
            }

            return isCellEditing;
        }


        internal async Task AfterCursorChanged(GridCellRange range)
        {
            // Moving the cursor to another row commits the row being edited, without discarding
            // its changes.
            if (_editingRow >= 0  && range != null && range.Row != _editingRow)
            {
                await FinishRowEditing();
            }
        }

        internal GridRowEditingState GetRowEditingState(int row)
        {
            // Rows being removed share _editingRowState, which lets their headers show the
            // Removing state.
            if (row == _editingRow || _removingRows.Contains(row))
            {
                return _editingRowState;
            }

            return GridRowEditingState.Normal;
        }

        /// <summary>
        /// These transitional states block a new row edit from starting while another one is being
        /// set up, committed or removed.
        /// </summary>
        private bool IsBusy => _editingRowState == GridRowEditingState.Finishing || _editingRowState == GridRowEditingState.Beginning || _editingRowState == GridRowEditingState.Removing;

        internal Task<Tuple<bool, int>> StartRowEditing(int row, int col)
        {
            return StartRowEditing(Rows[row], Columns[col]);
        }

        internal async Task<Tuple<bool, int>> StartRowEditing(GridRow row, GridColumn column)
        {
            int colIndex = column.Index;

            if (IsReadOnly || IsBusy)
            {
                return Tuple.Create(false, colIndex);
            }

            if (_editingRow == row.Index)
            {
                return Tuple.Create(true, colIndex);
            }

            // FinishRowEditing takes _editingRowSemaphore itself, so the current row is committed
            // before this method takes the semaphore. If that commit is refused, for example by
            // validation or a cancelled RowEditEnding, no new row edit starts.
            if (!await FinishRowEditing(false, true) || row.Index < 0)
            {
                return Tuple.Create(false, colIndex);
            }

            try
            {
                // prevent multiple reentries
                await _editingRowSemaphore.WaitAsync();
                // This is checked again after the wait because another caller may have begun
                // editing this row while this one waited.
                if (_editingRow == row.Index)
                {
                    return Tuple.Create(true, colIndex);
                }

                if (row.IsReadOnly)
                {
                    return Tuple.Create(false, colIndex);
                }

                GridBoundRow? boundRow = row as GridBoundRow;
                // The new row is always editable here. A bound row is refused only when its
                // collection says it can't replace the item; a null collection doesn't refuse it.
                // These rows report started without entering row edit, and _editingRow stays
                // unchanged.
                if (row != NewRow && (boundRow == null || boundRow.DataCollection?.CanReplace(boundRow.DataIndex, boundRow.DataItem) == false || !CellFactory.AllowEditing(new GridCellRange(row.Index, colIndex))))
                {
                    return Tuple.Create(true, colIndex);
                }

                var args = new GridCellEditEventArgs(true, GridCellType.Cell, new GridCellRange(row.Index, -1));
                OnBeginningRowEdit(args);
                if (!args.Cancel)
                {
                    _editingRow = row.Index;
                    // Beginning is set before the header refresh, so the row header shows the
                    // transitional state while BeginEdit or the new-item setup runs. It also makes
                    // IsBusy reject other row edits in the meantime.
                    _editingRowState = GridRowEditingState.Beginning;
                    this.Refresh(GridCellType.RowHeader, new GridCellRange(_editingRow, -1));
                    try
                    {
                        if (row == NewRow)
                        {
                            StartNewRow(ref colIndex);
                        }
                        else
                        {
                            if (boundRow?.DataItem is System.ComponentModel.IEditableObject edit)
                            {
                                edit.BeginEdit();
                            }
                        }

                        _editingRowState = GridRowEditingState.Editing;
                    }
                    catch
                    {
                        _editingRow = -1;
                        _editingRowState = GridRowEditingState.Normal;
                        return Tuple.Create(false, colIndex);
                    }
                    // This refreshes the header again so it shows the Editing state.
                    this.Refresh(GridCellType.RowHeader, new GridCellRange(_editingRow, -1));
                }

                return Tuple.Create(!args.Cancel, colIndex);
            }
            finally
            {
                _editingRowSemaphore.Release();
            }
        }

        /// <summary>
        /// Finish editing the row that has been set editing previously.
        /// </summary>
        /// <param name="cancelEdits">Whether to discard the modified data instead of updating the data source.</param>
        /// <returns>True if editing is finished and exited, otherwise false.</returns>
        /// <remarks>
        /// A cell may not exit edit mode if the data in the cell fails validation and <see cref="GridValidationMode"/>
        /// is set to <see cref="GridValidationMode.CellValidationSynchronized"/>.
        /// </remarks>
        public async Task<bool> FinishRowEditing(bool cancelEdits = false, bool cancellable = true)
        {
            // Cell editing must end first. A cell that fails validation keeps the row in edit
            // mode, and false is returned before the semaphore is touched.
            if (!FinishEditing(cancelEdits, cancellable))
            {
                return false;
            }

            try
            {
                // prevent multiple reentries
                await _editingRowSemaphore.WaitAsync();
                // With no row in edit there is nothing to commit, and this counts as success.
                if (_editingRow < 0)
                {
                    return true;
                }

                var args = new GridCellEditEventArgs(cancellable, GridCellType.Cell, new GridCellRange(_editingRow, -1), cancel: cancelEdits);
                OnRowEditEnding(args);

                if (args.Cancel)
                {
                    return false;
                }

                // The index is copied because _editingRow is reset to -1 below, while the ended
                // event and the failure path still need the row.
                int editingRow = _editingRow;
                _editingRowState = GridRowEditingState.Finishing;
                this.Refresh(GridCellType.RowHeader, new GridCellRange(editingRow, -1));
                try
                {
                    var row = Rows[editingRow];
                    var boundRow = row as GridBoundRow;
                    if (row == NewRow)
                    {
                        if (!cancelEdits)
                        {
                            // The new item goes to position 0 or to the end of the collection to
                            // match where the new row is shown.
                            await DataCollection!.InsertAsync(NewRowPosition == GridNewRowPosition.Top ? 0 : DataCollection.Count, NewRow.DataItem!);
                        }
                    }
                    else if (!cancelEdits && boundRow?.DataCollection?.CanReplace(boundRow.DataIndex, boundRow.DataItem) == true)
                    {
                        await boundRow.DataCollection.ReplaceAsync(boundRow.DataIndex, boundRow.DataItem!);
                    }
                    // IEditableObject is ended or cancelled after the collection write, so a
                    // failing insert or replace leaves the item's edit open for a retry.
                    if (row.DataItem is System.ComponentModel.IEditableObject edit)
                    {
                        if (cancelEdits)
                        {
                            edit.CancelEdit();
                        }
                        else
                        {
                            edit.EndEdit();
                        }
                    }
                    if (row == NewRow)
                    {
                        // The finished new row lets go of its item, so the next new-row edit
                        // creates a fresh one.
                        NewRow.SetDataItem(null);
                    }

                    _editingRow = -1;
                    _editingRowState = GridRowEditingState.Normal;
                    // After the insert the row may no longer have a valid index, so the refresh is
                    // limited to a non-negative one.
                    if (row.Index >= 0)
                    {
                        var cellRange = new GridCellRange(row.Index, -1);
                        Refresh(cellRange: cellRange);
                    }

                    // scroll the new row created by clicking to the last row
                    if (row == NewRow && CursorRange != null && CursorRange.Row == row.Index)
                    {
                        ScrollIntoView(row.Index, -1);
                    }
                }
                catch
                {
                    // On failure the row goes back to Editing and _editingRow is left as it was,
                    // so the user can correct it and commit again. RowEditEnded is not raised.
                    _editingRowState = GridRowEditingState.Editing;
                    this.Refresh(GridCellType.RowHeader, new GridCellRange(editingRow, -1));
                    return false;
                }
                var e = new GridCellEditEventArgs(false, GridCellType.Cell, new GridCellRange(editingRow, -1), cancel: cancelEdits);
                OnRowEditEnded(e);
                return true;
            }
            finally
            {
                _editingRowSemaphore.Release();
            }
        }
        #endregion Editing

        #region Adding
        private GridNewRow NewRow
        {
            get => _rows.NewRow;
        }

        /// <summary>
        /// Starting at col, this looks for the first column that allows editing the new row,
        /// wrapping past the last column, for at most Columns.Count tries. With 4 columns, col = 2
        /// and only column 0 editable, it checks 2, 3, 0 and leaves col = 0. If no column is
        /// editable, col goes round to its starting value. With no columns the loop doesn't run, so
        /// the modulo never divides by zero.
        /// </summary>
        private void StartNewRow(ref int col)
        {
            int c;
            for (c = 0; c < Columns.Count; c++)
            {
                if (Columns[col].AllowEditing(NewRow))
                {
                    break;
                }
                col = (col + 1) % Columns.Count;
            }

            // With no DataCollection the new row gets a null item.
            var item = this.DataCollection?.CreateNewItem();
            NewRow.SetDataItem(item);
            var cellRange = new GridCellRange(NewRow.Index, -1);
            Refresh(cellRange: cellRange);

        }
        #endregion Adding

        #region Ranges
        internal bool CanDeleteContent(GridCellRange range)
        {
            // Content can be deleted when at least one cell in the range allows editing. A null
            // range can't be deleted.
            return range != null && range.Cells.Any(r => CellFactory.AllowEditing(r));
        }

        internal void DeleteContent(GridCellRange range)
        {
            foreach (GridCellRange r in range.Cells)
            {
                if (CellFactory.AllowEditing(r))
                {
                    // Only editable cells are cleared, by setting them to null. Read-only cells in
                    // the same range are skipped.
                    SetCellValue(r, null);
                }
            }
        }

        internal bool CanDeleteRows(IReadOnlyList<GridCellRange> ranges)
        {
            foreach (GridCellRange range in ranges)
            {
                // Row2 is inclusive. One deletable row in any range is enough to allow the delete.
                for (int i = range.Row; i <= range.Row2; i++)
                {
                    if (CanDeleteRow(i))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool CanDeleteRow(int rowIndex)
        {
            GridRow row = Rows[rowIndex];
            // A row can be removed only when the grid is editable and its own data collection
            // allows removing that data index. A row with no collection can't be removed.
            if (!IsReadOnly && row.DataCollection?.CanRemove(row.DataIndex) == true)
            {
                return true;
            }

            return false;
        }

        internal async Task DeleteRows(IReadOnlyList<GridCellRange> ranges)
        {
            // copy each block before SplitRanges clears it, and remove the last blocks first so the data indexes stay valid
            var blocks = SplitRanges(ranges.SelectMany(range => Rows.GetItemsInRange(range.Row, range.Row2)).Distinct().OrderBy(row => row.Index).ToList())
                .Select(block => (block.source, indices: block.rows.Select(row => row.Index).ToList(), dataIndices: block.rows.Select(row => row.DataIndex).ToList()))
                .Where(block => block.source != null)
                .Reverse().ToList();
            // Every block gets the RemovingRows/RemovedRows pair, even when its removal fails. The
            // exception is caught and passed to RemovedRows instead of being thrown, so later
            // blocks are still processed.
            foreach (var (source, indices, dataIndices) in blocks)
            {
                // The grid indexes are captured before the data collection changes, so both
                // notifications refer to the same rows.
                RemovingRows(indices);
                Exception? error = null!;
                try
                {
                    await source!.RemoveRangeAsync(dataIndices);
                }
                catch (Exception e)
                {
                    error = e;
                }

                RemovedRows(indices, ex: error);
            }
        }

        /// <summary>
        /// Splits rows, already sorted by grid index, into blocks whose data indexes run without
        /// gaps inside one data collection. For example, data indexes 3, 4, 5, 8 in one collection
        /// give (3, [3,4,5]) and (8, [8]), and a change of collection also starts a new block. The
        /// same list instance is yielded for every block and cleared right after, so a caller must
        /// copy a block before moving to the next one.
        /// </summary>
        private static IEnumerable<(int startIndex, IDataCollection<object>? source, IReadOnlyList<GridRow> rows)>
            SplitRanges(IReadOnlyList<GridRow> rows)
        {
            var rowRange = new List<GridRow>();
            int startIndex = -1;
            IDataCollection<object>? currentDataCollection = null!;
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                var rowIndex = row.DataIndex;
                // An empty rowRange means this row starts a block, so its data index and
                // collection become the reference for the rows that follow.
                if (rowRange.Count == 0)
                {
                    startIndex = rowIndex;
                    currentDataCollection = row.DataCollection;
                }

                rowRange.Add(row);
                var next = i + 1 < rows.Count ? rows[i + 1] : null;
                // On the last row next is null, so next?.DataIndex is null and never equals an
                // int. The test is then true, the block is always yielded, and next.DataCollection
                // is never read.
                if (next?.DataIndex != startIndex + rowRange.Count || next.DataCollection != currentDataCollection)
                {
                    yield return (startIndex, currentDataCollection, rowRange);
                    rowRange.Clear();
                }
            }
        }


        internal bool CanDelete(IReadOnlyList<GridCellRange>? ranges)
        {
            if (ranges != null)
            {
                // In cell selection every range needs some editable cell. In row selection
                // AllowDeleting must also be on. Other selection modes never allow deleting.
                if (GridSelectionModeEx.IsCellSelection(SelectionMode))
                {
                    return ranges.All(range => CanDeleteContent(range));
                }
                else if (GridSelectionModeEx.IsRowSelection(SelectionMode))
                {
                    return AllowDeleting && CanDeleteRows(ranges);
                }
            }

            return false;
        }

        internal async Task Delete(IReadOnlyList<GridCellRange>? ranges)
        {
            if (ranges != null)
            {
                if (GridSelectionModeEx.IsCellSelection(SelectionMode))
                {
                    foreach (GridCellRange range in ranges)
                    {
                        DeleteContent(range);
                    }
                }
                else if (GridSelectionModeEx.IsRowSelection(SelectionMode))
                {
                    await DeleteRows(ranges);
                }
            }
        }
        #endregion Ranges

        #region Cursor
        /// <summary>
        /// Gets the range of the cell where the cursor lies in.
        /// </summary>
        public new GridCellRange? CursorRange
        {
            get => CellFactory.ConvertToPanelRange(base.CursorRange).Item2;
        }

        /// <summary>
        /// Sets the cursor to the specified cell.
        /// </summary>
        /// <param name="row">Index of the row containing the cell.</param>
        /// <param name="column">Index of the column containing the cell.</param>
        /// <returns>True if the cursor is moved, otherwise false.</returns>
        public bool SetCursor(int row, int column)
        {
            return SetCursor(new GridCellRange(row, column), true);
        }

        internal bool SetCursor(GridCellRange? range, bool cancellable)
        {
            // Panel cell coordinates are converted back to the global range that the base cursor
            // logic uses.
            return base.SetCursor(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range), cancellable);
        }
        #endregion Cursor
    }
}
