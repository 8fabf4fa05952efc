/*
 * Connects the base grid control's global cell ranges to FlexGrid's cell-panel ranges for cursor
 * changes, selection, tap, double-tap and long-press input. Tap handlers convert the range, raise
 * the public event, and if it is not cancelled, move the cursor, rebuild the selection or change
 * sorting, then show or hide the selection menu. The menu is a render fragment stored in
 * _contextMenu; its items call Cut, Copy, Paste, Delete, SelectAll or FinishRowEditing. Clipboard
 * text is tab-separated columns and line-separated rows, passed through a JavaScript clipboard
 * helper. Copy writes visible data cells as text, and Paste parses the text back into editable
 * cells, then selects what it wrote.
 */
using C1.Blazor.Core;
using C1.Blazor.Grid.Resources;
using C1.Blazor.Menu;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Creates an Flexgrid for Blazor.
    /// </summary>
    public partial class FlexGrid : C1GridControl
    {
        #region Cell type handling

        /// <inheritdoc/>
        protected internal sealed override void OnCursorChanging(GridControlRangeEventArgs e)
        {
            // ConvertToPanelRange returns a pair: Item1 is the panel's cell type and Item2 is the
            // range relative to that panel. A null type falls back to GridCellType.Cell, so the
            // event args always carry a type.
            var rng = CellFactory.ConvertToPanelRange(e.CellRange);
            var args = new GridCellRangeEventArgs(e.Cancellable, rng.Item1 ?? GridCellType.Cell, rng.Item2);
            // Raises the panel-level overload with the converted range and the same Cancellable
            // flag as the base event.
            OnCursorChanging(args);
        }

        /// <inheritdoc/>
        protected internal sealed override void OnCursorChanged(GridControlRangeEventArgs e)
        {
            var rng = CellFactory.ConvertToPanelRange(e.CellRange);
            var args = new GridCellRangeEventArgs(e.Cancellable, rng.Item1 ?? GridCellType.Cell, rng.Item2);
            OnCursorChanged(args);
            // Runs after the public CursorChanged event, using the panel-relative range.
            AfterCursorChanged(rng.Item2);
        }

        #endregion Cell type handling


        /// <summary>
        /// Its reset notification is raised from UpdateSelectedItems each time the selected rows
        /// are recomputed.
        /// </summary>
        public GridSelectedItemsCollection SelectedItems { get; private set; }

        /// <summary>
        /// index is a position in the flattened SelectedRows list, not a grid row index. The row at
        /// that position is taken out of every selected range, and the row holding dataItem is
        /// added as a new range.
        /// </summary>
        internal void ReplaceSelectedItem(int index, object dataItem)
        {
            // IndexOfItem returns a negative value when dataItem is not among the grid rows, which
            // is reported as an ArgumentException.
            int i = _rows.IndexOfItem(dataItem);
            if (i < 0)
            {
                throw new ArgumentException("The specified dataItem can not be replaced in the collection of selected items.", nameof(dataItem));
            }
            // Converts the flattened position into the actual grid row index, so that row can be
            // passed to RemoveRows.
            int old = SelectedRows[index].Index;
            List<GridCellRange> ranges = new List<GridCellRange>();
            if (SelectedRanges != null)
            {
                foreach (var range in SelectedRanges)
                {
                    // Each existing range is passed through RemoveRows for the old row, and every
                    // range it returns is kept.
                    ranges.AddRange(range.RemoveRows(old, 1));
                }
            }
            ranges.Add(new GridCellRange(i));
            // Replaces the whole selection with the rebuilt list without scrolling.
            Select(ranges, false);
        }

        internal void InsertSelectedItem(int index, object dataItem)
        {
            int i = _rows.IndexOfItem(dataItem);
            if (i < 0)
            {
                throw new ArgumentException("The specified dataItem can not be inserted in the collection of selected items.", nameof(dataItem));
            }
            // A null selection counts as empty, so the item's row becomes the only range;
            // otherwise it is appended after the existing ranges.
            Select((SelectedRanges ?? Array.Empty<GridCellRange>()).Concat(new[] { new GridCellRange(i) }), false);
        }

        /// <summary>
        /// Unlike ReplaceSelectedItem, the row removed here is the one holding dataItem, found
        /// through IndexOfItem.
        /// </summary>
        internal void RemoveSelectedItem(int index, object dataItem)
        {
            int i = _rows.IndexOfItem(dataItem);
            if (i < 0)
            {
                throw new ArgumentException("The specified dataItem can not be removed from the collection of selected items.", nameof(dataItem));
            }
            List<GridCellRange> ranges = new List<GridCellRange>();
            if (SelectedRanges != null)
            {
                foreach (var range in SelectedRanges)
                {
                    ranges.AddRange(range.RemoveRows(i, 1));
                }
            }
            Select(ranges, false);
        }

        /// <summary>
        /// Recomputes SelectedItem and SelectedIndex from the first selected row, then tells
        /// SelectedItems listeners to reload.
        /// </summary>
        private void UpdateSelectedItems()
        {
            try
            {
                // The flag stays set while the selection properties are assigned; the finally
                // block clears it even if a setter throws.
                _changingSelection = true;

                // SelectedRows[0] is the first row of the first selected range. With no selection,
                // SelectedItem becomes null and SelectedIndex becomes -1.
                GridRow firstRow = SelectedRows.Count > 0 ? SelectedRows[0] : null;
                SelectedItem = firstRow?.DataItem;
                SelectedIndex = firstRow?.Index ?? -1;

                SelectedItems.RaiseReset();
            }
            finally
            {
                _changingSelection = false;
            }
        }

        #region New/Overriden selection APIs

        /// <summary>
        /// Gets or sets the current cell range.
        /// </summary>
        /// <remarks>
        /// To change the selection, set the <see cref="Selection"/> property.
        /// Changes made to <see cref="Selection"/> update <see cref="CursorRange"/> but not
        /// vice-versa, leaving the cursor at the beginning of the new selection.
        /// </remarks>
        public new GridCellRange Selection
        {
            get
            {
                // The panel type in Item1 is dropped; only the panel-relative range is returned.
                return CellFactory.ConvertToPanelRange(base.Selection).Item2;
            }
            set
            {
                // The assigned value is always treated as a range in the Cell panel.
                base.Selection = CellFactory.ConvertToGlobalRange(GridCellType.Cell, value);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected ranges.
        /// </summary>
        public new IReadOnlyList<GridCellRange> SelectedRanges
        {
            get
            {
                // A null from the base is passed on as null, not as an empty list.
                var ranges = base.SelectedRanges;
                if (ranges == null)
                {
                    return null;
                }
                // A new list is built on every read, so a loop that indexes SelectedRanges
                // repeatedly rebuilds it each time.
                var newRanges = new List<GridCellRange>();
                foreach (var range in ranges)
                {
                    newRanges.Add(CellFactory.ConvertToPanelRange(range).Item2);
                }
                return newRanges;
            }
            set
            {
                // Assigning null sends an empty list to the base, not null.
                var newRanges = new List<GridControlRange>();
                if (value != null)
                {
                    foreach (var range in value)
                    {
                        newRanges.Add(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range));
                    }
                }
                base.SelectedRanges = newRanges;
            }
        }

        /// <summary>
        /// Selects the cell at the specified location.
        /// </summary>
        /// <param name="row">Index of the row to select.</param>
        /// <param name="column">Index of the column to select.</param>
        /// <param name="scrollIntoView">Determines whether to scroll the new selection into view.</param>
        /// <param name="hideSelectionAdorners">
        /// Determines whether to display selection-related adorners (also called Magic Wand buttons), such as the selection menu and the move handle.
        /// </param>
        public void Select(int row, int column, bool scrollIntoView = true, bool hideSelectionAdorners = false)
        {
            // Scrolls into view by default, unlike the range overloads, which require the flag.
            Select(new GridCellRange(row, column), scrollIntoView, hideSelectionAdorners);
        }

        /// <summary>
        /// Selects the cells within the specified range.
        /// </summary>
        /// <param name="range">Range of cells to select.</param>
        /// <param name="scrollIntoView">Determines whether to scroll the new selection into view.</param>
        /// <param name="hideSelectionAdorners">
        /// Determines whether to display selection-related adorners (also called Magic Wand buttons), such as the selection menu and the move handle.
        /// </param>
        public void Select(GridCellRange range, bool scrollIntoView, bool hideSelectionAdorners = false)
        {
            base.Select(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range), scrollIntoView, hideSelectionAdorners);
        }

        /// <summary>
        /// Selects the cells within the specified ranges.
        /// </summary>
        /// <param name="ranges">Range of cells to select.</param>
        /// <param name="scrollIntoView">Determines whether to scroll the new selection into view.</param>
        /// <param name="hideSelectionAdorners">
        /// Determines whether to display selection-related adorners (also called Magic Wand buttons), such as the selection menu and the move handle.
        /// </param>
        public void Select(IEnumerable<GridCellRange> ranges, bool scrollIntoView, bool hideSelectionAdorners = false)
        {
            // A null ranges argument becomes an empty list, which clears the selection in the
            // base.
            var newRanges = new List<GridControlRange>();
            if (ranges != null)
            {
                foreach (var range in ranges)
                {
                    newRanges.Add(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range));
                }
            }
            base.Select(newRanges, scrollIntoView, hideSelectionAdorners);
        }
        #endregion

        #region Selected rows

        /// <summary>
        /// Gets the currently selected rows.
        /// </summary>
        internal IReadOnlyList<GridRow> SelectedRows
        {
            get
            {
                // C1DelegateList is built from a count delegate and an indexer delegate, so it is
                // a live view: both delegates re-read SelectedRanges on each access. Overlapping
                // ranges count their shared rows twice.
                return new C1DelegateList<GridRow>(() =>
                {
                    var ranges = SelectedRanges;
                    if (ranges == null)
                    {
                        return 0;
                    }
                    // For example, ranges covering rows 2–4 and row 7 give a count of 3 + 1 = 4.
                    return ranges.Sum(r => r.RowsCount);
                },
                (int index) =>
                {
                    // Walks the ranges while keeping a running row total. With the ranges above,
                    // index 3 fails the first test (3 < 3), count becomes 3, and the second range
                    // returns Rows[7 + 0].
                    int count = 0;
                    for (int i = 0; i < SelectedRanges.Count; ++i)
                    {
                        GridCellRange range = SelectedRanges[i];
                        if (index < range.RowsCount + count)
                        {
                            return Rows[range.Row + (index - count)];
                        }
                        count += range.RowsCount;
                    }
                    // An index past the total row count yields null instead of throwing.
                    return null;
                });
            }
        }

        /// <summary>
        /// Gets the selection state of a cell.
        /// </summary>
        /// <param name="row">Row index of the cell to test.</param>
        /// <param name="col">Column index of the cell to test.</param>
        public GridSelectedState GetSelectedState(int row, int col)
        {
            return GetSelectedState(new GridCellRange(row, col));
        }

        internal GridSelectedState GetSelectedState(GridCellRange range)
        {
            // Converts the range as a Cell-panel range before asking the base for its state.
            return base.GetSelectedState(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range));
        }

        /// <summary>
        /// Gets the number of times a cell has been selected.
        /// </summary>
        /// <param name="row">Row index of the cell to test.</param>
        /// <param name="col">Column index of the cell to test.</param>
        /// <returns>The number of times the given cell has been selected.</returns>
        public int GetSelectedTimes(int row, int col)
        {
            return GetSelectedTimes(new GridCellRange(row, col));
        }

        /// <summary>
        /// Gets the number of times a cell has been selected.
        /// </summary>
        /// <param name="range">Range of cells to test.</param>
        /// <returns>The number of times the given cell has been selected.</returns>
        public int GetSelectedTimes(GridCellRange range)
        {
            // A negative row is kept as -1 and only the column is converted to global coordinates.
            if (range.Row < 0)
            {
                return base.GetSelectedTimes(new GridControlRange(-1, CellFactory.ConvertToGlobalColumn(GridRowColType.Cell, range.Column)));
            }
            // Likewise, a negative column is kept as -1 and only the row is converted.
            if (range.Column < 0)
            {
                return base.GetSelectedTimes(new GridControlRange(CellFactory.ConvertToGlobalRow(GridRowColType.Cell, range.Row), -1));
            }
            return base.GetSelectedTimes(CellFactory.ConvertToGlobalRange(GridCellType.Cell, range));
        }
        #endregion Selected rows

        #region Grid Selection Menu

        /// <summary>
        /// True for an unhandled mouse right-click, a pen tap with the barrel button held, or a
        /// touch tap that left the cursor where it was, such as a second tap on the current cell.
        /// </summary>
        internal bool IsTapToShowMenu(GridInputEventArgs e, GridCellRange prevCursor)
        {
            if (e.Event.Handled)
            {
                return false;
            }

            if ((e.Event.PointerDeviceType == C1PointerDeviceType.Mouse && e.Event.IsRightTapped) ||
               (e.Event.PointerDeviceType == C1PointerDeviceType.Pen && e.Event.IsBarrelButtonDown) ||
               (e.Event.PointerDeviceType == C1PointerDeviceType.Touch && CursorRange == prevCursor))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With visible true, the call toggles: an open menu is closed, otherwise a new one is
        /// built. With visible false, any open menu is closed. Invalidate triggers the re-render
        /// that adds or removes the menu.
        /// </summary>
        internal override async void ShowGridSelectionMenu(bool visible, GridControlRange anchorCell = null)
        {
            if (ShowSelectionMenu == false)
            {
                return;
            }
            if (visible == true)
            {
                // A request to show while a menu is already open closes it instead.
                if (_contextMenu != null)
                {
                    _contextMenu = null;
                    Invalidate();
                    return;
                }
                // Without selected ranges, the cursor is used as a one-range list; with neither,
                // no menu is shown.
                var ranges = SelectedRanges ?? (CursorRange != null ? new[] { CursorRange } : null);
                if (ranges == null)
                {
                    return;
                }
                GridSelectionMenu menu = await CreateSelectionMenu(ranges);
                // Overrides of CreateSelectionMenu, or handlers of the creating event, can leave
                // the menu empty; an empty menu is not shown.
                if (menu.Items.Count == 0)
                {
                    return;
                }
                // anchorCell already arrives in global coordinates, for example from the
                // row-header tap. The cursor is converted so the selector's row-index and
                // col-index are matched against global values.
                var targetCell = anchorCell ?? CellFactory.ConvertToGlobalRange(GridCellType.Cell, CursorRange);
                // The fragment renders a horizontal C1ContextMenu; 20–25 are render-tree sequence
                // numbers.
                _contextMenu = (b) =>
                {
                    b.OpenComponent<C1ContextMenu>(20);
                    b.AddAttribute(21, "ItemsSource", menu.Items);
                    b.AddAttribute(22, "Closed", (EventHandler)delegate (object sender, EventArgs args)
                    {
                        // Closing the menu clears the fragment, so the next show request builds a
                        // fresh menu instead of toggling it off.
                        _contextMenu = null;
                        Invalidate();
                    });
                    b.AddAttribute(23, "Orientation", Orientation.Horizontal);
                    b.AddAttribute(24, "OpenOnClick", true);
                    // The CSS selector is scoped by the grid's _id class, so the menu anchors to
                    // this grid's cell element and not to a cell in another grid.
                    b.AddAttribute(25, "PlacementTargetQuery", $".{_id} div[col-index=\"{targetCell.Column}\"][row-index=\"{targetCell.Row}\"]");
                    b.CloseComponent();
                };
                Invalidate();
            }
            else
            {
                if (_contextMenu != null)
                {
                    _contextMenu = null;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Create grid selection menu.
        /// </summary>
        /// <param name="ranges">The seleted ranges.</param>
        /// <returns>The selection menu.</returns>
        protected internal virtual async Task<GridSelectionMenu> CreateSelectionMenu(IReadOnlyList<GridCellRange> ranges)
        {
            // Items are added in a fixed order: Errors, Select All, Cut, Copy, Paste, Delete,
            // Undo. Copy is the only item added unconditionally. OnCreatingSelectionMenu lets
            // handlers change the menu before it is returned.
            GridSelectionMenu menu = new GridSelectionMenu();
            // Only the first row of a single range is checked for errors.
            if (ranges.Count == 1 && Rows[ranges[0].Row].HasErrors)
            {
                menu.Items.Add(CreateErrorsMenuItem(Rows[ranges[0].Row]));
            }
            if (ShouldShowSelectAllMenu())
            {
                menu.Items.Add(CreateSelectAllMenuItem());
            }
            if (ranges.Count == 1 && CanPaste(ranges[0]))
            {
                menu.Items.Add(CreateCutMenuItem());
            }
            menu.Items.Add(CreateCopyMenuItem());
            // The awaited JavaScript clipboard check comes last in the condition, so
            // short-circuiting skips it when the earlier conditions fail.
            if (ranges.Count == 1 && CanPaste(ranges[0]) && await ClipboardEx.HasText(Js))
            {
                menu.Items.Add(CreatePasteMenuItem());
            }
            if (CanDelete(ranges))
            {
                menu.Items.Add(CreateDeleteMenuItem(ranges));
            }
            // A non-negative _editingRow marks a row with an edit in progress, and only then is
            // Undo offered.
            if (_editingRow >= 0)
            {
                menu.Items.Add(CreateUndoMenuItem());
            }
            GridSelectionMenuEventArgs args = new GridSelectionMenuEventArgs(menu, ranges);
            OnCreatingSelectionMenu(args);
            return menu;
        }

        internal bool ShouldShowSelectAllMenu()
        {
            // Offered only in a multiple-selection mode, and only when the selection is not
            // already the whole display range.
            return SelectionMode.IsMultiple() && Selection != Cells.DisplayRange;
        }

        internal C1MenuItem CreateMenuItem(string text, RenderFragment<C1Style> icon, string shortcut, System.Action action)
        {
            C1MenuItem menuItem = new C1MenuItem()
            {
                Header = text,
                HotKey = shortcut,
                IconTemplate = icon,
            };
            // The click sender and args are ignored; the action takes no arguments.
            menuItem.Click += (s, e) => action();
            return menuItem;
        }

        internal C1MenuItem CreateErrorsMenuItem(GridRow row)
        {
            return CreateMenuItem(Resources.Resources.Errors, C1IconTemplate.AlertCircle, null,  () =>
            {
                // Row errors are joined one per line and shown with the browser's alert through JS
                // interop, without awaiting it.
                string text = string.Join(Environment.NewLine, row.GetErrors());
                Js.InvokeVoidAsync("alert", text);
            });
        }

        internal C1MenuItem CreateSelectAllMenuItem()
        {
            return CreateMenuItem(Resources.Resources.SelectAll, C1IconTemplate.SelectAll, Resources.Resources.SelectAllShortcut, () => SelectAll());
        }

        internal C1MenuItem CreateCutMenuItem()
        {
            return CreateMenuItem(Resources.Resources.Cut, C1IconTemplate.Cut, Resources.Resources.CutShortcut, () => Cut());
        }

        internal C1MenuItem CreateCopyMenuItem()
        {
            return CreateMenuItem(Resources.Resources.Copy, C1IconTemplate.Copy, Resources.Resources.CopyShortcut, () => Copy());
        }

        internal C1MenuItem CreatePasteMenuItem()
        {
            return CreateMenuItem(Resources.Resources.Paste, C1IconTemplate.Paste, Resources.Resources.PasteShortcut, () => Paste());
        }

        private C1MenuItem CreateUndoMenuItem()
        {
            // The Boolean result of FinishRowEditing is ignored here.
            return CreateMenuItem(Resources.Resources.Undo, C1IconTemplate.Undo, Resources.Resources.UndoShortcut, () => FinishRowEditing(true));
        }

        private C1MenuItem CreateDeleteMenuItem(IReadOnlyList<GridCellRange> ranges)
        {
            // The ranges are captured when the menu is built, so Delete acts on the selection as
            // it was when the menu opened.
            return CreateMenuItem(Resources.Resources.Delete, C1IconTemplate.Delete, Resources.Resources.DeleteShortcut, () => Delete(ranges));
        }
#endregion

        /// <inheritdoc/>
        protected internal sealed override async void OnCellTapped(GridControlTapEventArgs e)
        {
            // Item1.Value requires the tapped range to resolve to a panel; a null type would throw
            // InvalidOperationException.
            var rng = CellFactory.ConvertToPanelRange(e.CellRange);
            var args = new GridInputEventArgs(true, rng.Item1.Value, rng.Item2, e.Event);
            OnCellTapped(args);
            if (args.Cancel)
            {
                return;
            }
            // The top-left corner selects all only after any pending row edit has been finished.
            // The cursor is then placed at the top-left of the new selection.
            if (args.CellType == GridCellType.TopLeft)
            {
                if (await FinishRowEditing(false) == true)
                {
                    SelectAll();
                    if (Selection != null)
                    {
                        SetCursor(Selection.Row, Selection.Column);
                    }
                }
            }
            else if (args.CellType == GridCellType.ColumnHeader)
            {
                // Column2 is used, so for a header spanning several columns the last spanned
                // column decides sorting.
                var col = Columns[args.CellRange.Column2];
                // A right-click is left to the column options menu whenever that menu is not
                // collapsed.
                if (e.Event.IsRightTapped && ColumnOptionsMenuVisibility != GridColumnOptionsMenuVisibility.Collapsed)
                {
                    return;
                }
                if (col.ActualAllowSorting && await FinishRowEditing(false) == true)
                {
                    string sortPath = col.ActualSortMemberPath;
                    if (DataCollection != null && DataCollection.CanSort(sortPath))
                    {
                        var sortings = DataCollection.GetSortDescriptions().ToList();
                        var colSorting = sortings.FirstOrDefault(sd => sortPath == sd.SortPath);
                        // Each tap cycles one column through none → ascending → descending → none.
                        // For example, a column sorted ascending becomes descending, and a
                        // descending one gets null, which removes its sort.
                        SortDirection? newSortDir =
                            colSorting != null ? 
                                (colSorting.Direction == SortDirection.Ascending ? 
                                SortDirection.Descending : null) : 
                            SortDirection.Ascending;

                        // single column sorting without ctrl/shift/cmd
                        if (!(args.Event.PointerDeviceType != C1PointerDeviceType.Mouse ||
                            args.Event.IsCtrlPressed ||
                            args.Event.IsShiftPressed ||
                            args.Event.IsCommandPressed))
                        {
                            sortings.Clear();
                        }
                        else if (colSorting != null)
                        {
                            // The column's old entry is removed so that its new direction, if any,
                            // is appended at the end of the list.
                            sortings.Remove(colSorting);
                        }
                        
                        if (newSortDir != null)
                        {
                            sortings.Add(new SortDescription(sortPath, newSortDir.Value));
                        }
                        try
                        {
                            await DataCollection.SortAsync(sortings.ToArray());
                            // The selection menu is hidden only after the sort has completed.
                            ShowGridSelectionMenu(false);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else if (args.CellType == GridCellType.ColumnFooter)
            {
                // NA
            }
            else if (args.CellType == GridCellType.RowHeader)
            {
                // select entire row (stay on same column as previous cell)
                if ((SelectionMode.IsCellSelection() || SelectionMode.IsRowSelection()) &&
                    Cells.VisibleColumnsCount > 0 &&
                    base.FinishEditing(false))
                {
                    // The column of the previous cursor is kept, or 0 without a cursor, so the
                    // cursor stays in the same column on the tapped row.
                    var prevRow = CursorRange;
                    var prevCol = prevRow != null
                        ? prevRow.Column
                        : 0;

                    // If SetCursor refuses the move, the selection is left unchanged.
                    if (SetCursor(args.CellRange.Row, prevCol))
                    {
                        // Columns are set to -1, so only the rows are passed to ScrollIntoView.
                        GridCellRange rowRange = new GridCellRange(CursorRange.Row, -1, CursorRange.Row2, -1);
                        ScrollIntoView(rowRange);
                        List<GridCellRange> newSelection = new List<GridCellRange>();
                        if (SelectedRanges != null)
                        {
                            // Ctrl or Command keeps the earlier ranges, but only in a multi-range
                            // mode; otherwise the row replaces the selection.
                            if (args.Event.IsCtrlPressed || args.Event.IsCommandPressed)
                            {
                                if (SelectionMode.IsMultiRange())
                                {
                                    newSelection.AddRange(SelectedRanges);
                                }
                            }
                        }
                        // Spans every display column. For example, with 5 columns the range covers
                        // columns 0–4 of the cursor's rows, which may be several rows if the
                        // cursor is merged.
                        GridCellRange newRange = new GridCellRange(CursorRange.Row, 0, CursorRange.Row2, Cells.DisplayRange.ColumnsCount - 1);
                        if (SelectionMode.IsMultiple())
                        {
                            (_, newRange) = ExpandToMergedRanges(GridCellType.Cell, newRange);
                        }
                        newSelection.Add(newRange);
                        Select(newSelection, false);
                        if (e.Event.IsRightTapped)
                        {
                            // A right-click on the row header opens the menu anchored at the
                            // tapped header cell, which is already global.
                            ShowGridSelectionMenu(true, e.CellRange);
                        }
                    }
                }
            }
            else if (args.CellType == GridCellType.Cell)
            {
                // The previous cursor is captured before any move. It is the anchor for Shift
                // extension and the comparison point for the touch repeat-tap check.
                GridCellRange prevCursor = CursorRange;
                if (args.Event.IsShiftPressed &&
                    prevCursor != null &&
                    SelectionMode.IsMultiple())
                {
                    // Shift extension keeps the cursor in place and proceeds only if any cell edit
                    // can be finished.
                    if (base.FinishEditing(false) == true)
                    {
                        var newSelection = new List<GridCellRange>();
                        if (SelectedRanges != null)
                        {
                            // Ranges touching the old cursor are dropped so that the extended
                            // rectangle replaces them instead of stacking.
                            newSelection.AddRange(SelectedRanges.Where(r => !r.Intersects(prevCursor)));
                        }
                        // Min and Max make the extension work in any direction. For example,
                        // cursor (5,3) and a Shift-tap at (2,1) give rows 2–5 and columns 1–3.
                        var selRange = new GridCellRange(
                            Math.Min(prevCursor.Row, args.CellRange.Row),
                            Math.Min(prevCursor.Column, args.CellRange.Column),
                            Math.Max(prevCursor.Row2, args.CellRange.Row2),
                            Math.Max(prevCursor.Column2, args.CellRange.Column2));
                        newSelection.Add(selRange);
                        Select(newSelection, false);
                        // Only the tapped cell is scrolled into view, not the whole rectangle.
                        ScrollIntoView(args.CellRange);
                    }
                }
                else if (SetCursor(args.CellRange.Row, args.CellRange.Column) == true &&
                    CursorRange != null)
                {
                    var gr = Rows[CursorRange.Row] as GridGroupRow;
                    if (gr != null &&
                        e.Event.PointerDeviceType == C1PointerDeviceType.Touch)
                    {
                        // A touch tap on a group row toggles its collapsed state instead of
                        // changing the selection or the menu.
                        gr.IsCollapsed = !gr.IsCollapsed;
                    }
                    else
                    {
                        // A right-click inside an existing multi-cell selection keeps that
                        // selection, so the menu acts on it. Any other tap replaces the selection
                        // with the cursor, adding it to earlier ranges when Ctrl or Command is
                        // held in a multi-range mode.
                        if (Selection == null || Selection.IsSingleCell || !Selection.Contains(CursorRange) || !e.Event.IsRightTapped)
                        {
                            var newSelection = new List<GridCellRange>();
                            if (SelectedRanges != null)
                            {
                                if (args.Event.IsCtrlPressed || args.Event.IsCommandPressed)
                                {
                                    if (SelectionMode.IsMultiRange())
                                    {
                                        newSelection.AddRange(SelectedRanges);
                                    }
                                }
                            }
                            newSelection.Add(CursorRange);
                            Select(newSelection, true);
                        }
                        // When IsTapToShowMenu is false, this call closes any open menu.
                        ShowGridSelectionMenu(IsTapToShowMenu(args, prevCursor));
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected internal sealed override async void OnCellDoubleTapped(GridControlTapEventArgs e)
        {
            var rng = CellFactory.ConvertToPanelRange(e.CellRange);
            var args = new GridInputEventArgs(true, rng.Item1.Value, rng.Item2, e.Event);
            OnCellDoubleTapped(args);
            if (!args.Cancel && args.CellType == GridCellType.Cell)
            {
                // The menu is hidden only when editing actually started.
                if (await StartEditingAsync(args.CellRange.Row, args.CellRange.Column))
                {
                    ShowGridSelectionMenu(false);
                }
            }
        }

        /// <inheritdoc/>
        protected internal sealed override void OnCellLongPressed(GridControlTapEventArgs e)
        {
            var rng = CellFactory.ConvertToPanelRange(e.CellRange);
            var args = new GridInputEventArgs(true, rng.Item1.Value, rng.Item2, e.Event);
            OnCellLongPressed(args);
            // Only an uncancelled long press on a body cell that is not a right-click is handled.
            if (!args.Cancel && !args.Cancel && args.CellType == GridCellType.Cell && !e.Event.IsRightTapped)
            {
                if (SetCursor(args.CellRange.Row, args.CellRange.Column) && CursorRange != null)
                {
                    // If the cell is not already the sole cursor cell, the selection collapses to
                    // the cursor.
                    if (GetSelectedState(CursorRange) != GridSelectedState.Cursor)
                    {
                        Select(CursorRange, false);
                    }
                }
                if (args.Event.PointerDeviceType == C1PointerDeviceType.Touch)
                {
                    // Only touch long presses open the menu; mouse and pen users use the
                    // right-click paths.
                    ShowGridSelectionMenu(true);
                }
            }
        }

#region Cut/Copy/Paste

        /// <summary>
        /// Cut the selected content.
        /// </summary>
        public virtual void Cut()
        {
            // Cell mode uses the cursor; other modes use Selection, so additional ranges in
            // SelectedRanges are not cut.
            GridCellRange orgRng = SelectionMode == GridSelectionMode.Cell ? CursorRange : Selection;
            if (orgRng == null)
            {
                return;
            }
            string clipString = GetClipString(orgRng);
            // SetText is not awaited, so the cells are cleared without waiting for the clipboard
            // write to finish.
            ClipboardEx.SetText(Js, clipString);
            CutGridContent(orgRng);
        }

        /// <summary>
        /// Copy the selected content.
        /// </summary>
        public virtual void Copy()
        {
            GridCellRange orgRng = SelectionMode == GridSelectionMode.Cell ? CursorRange : Selection;
            if (orgRng == null)
            {
                return;
            }
            string clipString = GetClipString(orgRng);
            ClipboardEx.SetText(Js, clipString);
        }

        internal bool CanPaste(GridCellRange range)
        {
            // Pasting is allowed if at least one cell in the range is editable.
            return range.Cells.Any(r => CellFactory.AllowEditing(r));
        }

        /// <summary>
        /// Paste from clipboard.
        /// </summary>
        public virtual async void Paste()
        {
            try
            {
                // Uses the same cursor-or-Selection target rule as Cut and Copy.
                GridCellRange orgRng = SelectionMode == GridSelectionMode.Cell ? CursorRange : Selection;
                if (orgRng == null)
                {
                    return;
                }
                string text = await ClipboardEx.GetText(Js);
                // An empty or missing clipboard text leaves the grid unchanged.
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                SetClipString(text, orgRng);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds tab-separated text for visible data rows and visible columns, with rows joined by
        /// Environment.NewLine and no trailing newline. For example, rows 0–1 by columns 0–2 with
        /// column 1 hidden give "a\tc" and "d\tf" on two lines.
        /// </summary>
        private string GetClipString(GridCellRange rng)
        {
            System.Text.StringBuilder rows = new System.Text.StringBuilder();
            // When the range is exactly the merged range of its top-left cell, it is reduced to
            // that one cell, so a merged value is copied once instead of once per covered cell.
            if (!rng.IsSingleCell)
            {
                GridCellRange newRnd = new GridCellRange(rng.Row, rng.Column);
                if (MergeManager.GetMergedRange(GridCellType.Cell, newRnd) == rng)
                {
                    rng = newRnd;
                }
            }
            bool isFirst = true;
            foreach (int r in Enumerable.Range(rng.Row, rng.Row2 - rng.Row + 1))
            {
                GridRow row = Rows[r];
                if (row.IsDataRow() && row.IsVisible)
                {
                    if (!isFirst)
                    {
                        rows.AppendLine();
                    }
                    isFirst = false;
                    bool isFirstCol = true;
                    foreach (int cIndex in Enumerable.Range(rng.Column, rng.Column2 - rng.Column + 1))
                    {
                        GridColumn col = Columns[cIndex];
                        if (col.IsVisible)
                        {
                            if (!isFirstCol)
                            {
                                rows.Append('\t');
                            }
                            isFirstCol = false;
                            string val = row.GetCellText(GridCellType.Cell, col);
                            // Tabs inside values become spaces, so a value cannot split into extra
                            // columns when pasted back.
                            val = val.Replace('\t', ' ');
                            rows.Append(val);
                        }
                    }
                }
            }
            return rows.ToString();
        }

        private void SetClipString(string text, GridCellRange rng)
        {
            // Line endings are normalised to \r, and one trailing line break is dropped so it does
            // not make an empty last row. For example, "1\t2\r\n3\t4\r\n" becomes the rows "1\t2"
            // and "3\t4".
            text = text.Replace("\r\n", "\r");
            if (text.EndsWith("\r"))
            {
                text = text.Substring(0, text.Length - 1);
            }
            string[] rows = text.Split('\r', '\n');
            // A single value with no tabs or line breaks is "all same" and is written into every
            // cell of the target range.
            bool allSame = rows.Length == 1 && rows[0].Split('\t').Length == 1;
            int iRow = 0;
            GridControlRange rngSel = null;
            // Row count: all-same fills the whole target. A single-cell target takes as many rows
            // as the clipboard has; otherwise the smaller of clipboard rows and target rows is
            // used. For example, two clipboard rows pasted at cell (3,2) write rows 3 and 4.
            foreach (int r in Enumerable.Range(rng.Row, allSame ? rng.Rows.Count() : Math.Min(rows.Length, rng.IsSingleCell ? int.MaxValue : rng.Rows.Count())))
            {
                // Stops at the last grid row instead of growing the grid.
                if (r >= Rows.Count)
                {
                    break;
                }
                GridRow row = Rows[r];
                if (row.IsDataRow() && row.IsVisible)
                {
                    // iRow advances only on visible data rows, so hidden or non-data rows are
                    // skipped without using up a clipboard line, which matches how GetClipString
                    // wrote them.
                    string[] allCols = rows[allSame ? 0 : iRow].Split('\t');
                    int iCol = 0;
                    // Columns follow the same count rules as rows, measured on this line's
                    // tab-separated values.
                    foreach (int cIndex in Enumerable.Range(rng.Column, allSame ? rng.Columns.Count() : Math.Min(allCols.Length, rng.IsSingleCell ? int.MaxValue : rng.Columns.Count())))
                    {
                        if (cIndex >= Columns.Count)
                        {
                            break;
                        }
                        if (Columns[cIndex].IsVisible)
                        {
                            string val = allCols[allSame ? 0 : iCol];
                            GridCellRange currRng = new GridCellRange(r, cIndex);
                            // Read-only visible cells still use up their clipboard value, because
                            // iCol advances whether or not the cell was written.
                            if (CellFactory.AllowEditing(currRng))
                            {
                                try
                                {
                                    // The target widens to its merged range, so the value is set
                                    // on the whole merged cell.
                                    currRng = MergeManager.GetMergedRange(GridCellType.Cell, currRng);
                                    SetCellValue(currRng, val);
                                    // rngSel grows to the global union of every cell written, so
                                    // the final selection covers the pasted block.
                                    rngSel = rngSel != null ? rngSel.Union(CellFactory.ConvertToGlobalRange(GridCellType.Cell, currRng)) : CellFactory.ConvertToGlobalRange(GridCellType.Cell, currRng);
                                }
                                catch
                                {
                                }
                            }
                            iCol++;
                        }
                    }
                    iRow++;
                }
            }
            if (rngSel != null)
            {
                // The union is widened to whole merged ranges and converted back to a panel range
                // before selecting. If nothing was written, the selection is left unchanged.
                Select(CellFactory.ConvertToPanelRange(ExpandToMergedRanges(rngSel)).Item2, false);
            }
        }

        /// <summary>
        /// Sets every editable cell in the range to null. Unlike GetClipString, it does not skip
        /// hidden rows, hidden columns or non-data rows; only AllowEditing decides.
        /// </summary>
        private void CutGridContent(GridCellRange rng)
        {
            foreach (int r in Enumerable.Range(rng.Row, rng.Row2 - rng.Row + 1))
            {
                foreach (int cIndex in Enumerable.Range(rng.Column, rng.Column2 - rng.Column + 1))
                {
                    GridCellRange currRng = new GridCellRange(r, cIndex);
                    if (CellFactory.AllowEditing(currRng))
                    {
                        try
                        {
                            // The merged range is cleared as a whole, so a merged cell inside the
                            // range is set to null once per covered position.
                            currRng = MergeManager.GetMergedRange(GridCellType.Cell, currRng);
                            SetCellValue(currRng, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        #endregion Cut/Copy/Paste
    }
}
