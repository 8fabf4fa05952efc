/*
 * Turns keyboard and text-input events on a C1GridControl into editing and navigation. Typing
 * while no editor is open starts one through StartEditingByKeystroke, and while that is in
 * progress _isEnteringText is set and every further input or key event is queued, then replayed in
 * order once the editor has the focus. Key handling first decides whether an open editor keeps the
 * key, ends the edit when it does not, and then moves the cursor or reshapes the selection inside
 * the visible navigable range. Cursor steps pass through SumRows, SumColumns and GetNextRange,
 * which jump over merged cells and hidden rows or columns; shift-selection uses the Reduce and
 * Augment helpers, treating the cursor as the fixed anchor. HandleKeyDown returns true when the
 * grid consumed the key.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    public class GridControlKeyboardHandler
    {
        /// <summary>
        /// Gets the <see cref="C1GridControl"/> instance using the handler.
        /// </summary>
        public C1GridControl Grid { get; internal set; }

        /// <summary>
        /// Input with no value is ignored, and input arriving while an editor is already open does
        /// nothing here; only typing with no editor starts one.
        /// </summary>
        protected internal virtual void HandleInput(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            if (e.Value == null)
            {
                return;
            }

            if (_isEnteringText)
            {
                // The queued lambda calls HandleInput again after the flag clears, so the same
                // checks run at replay time.
                _pendingKeys.Enqueue(() => HandleInput(e));
                return;
            }

            if (Grid.EditorRange == null)
            {
                StartEditingByKeystroke(e);
            }
        }

        /// <summary>
        /// True from the start of StartEditingByKeystroke until its finally block, covering every
        /// await in between.
        /// </summary>
        private bool _isEnteringText;

        // the text and keys that reach the grid while typing opens an editor, handled in order once it has the text
        private readonly Queue<Action> _pendingKeys = new Queue<Action>();

        /// <summary>
        /// Returns true when the key was consumed; false leaves it for other handlers, e.g. arrows
        /// while a full edit is open so the editor can move its caret.
        /// </summary>
        protected internal virtual bool HandleKeyDown(KeyboardEventArgs e)
        {
            if (_isEnteringText)
            {
                _pendingKeys.Enqueue(() => HandleKeyDown(e));
                // Reports the key as handled now; its real effect comes when the queue is drained.
                return true;
            }

            // For events outside the target phase, i.e. coming from a child such as the editor,
            // only Tab, Enter and Escape during an edit get through; every other key is reported
            // handled with no action.
            if (e is KeyboardEventArgsEx args && !args.IsTargetPhase)
            {
                if (!(Grid.EditorRange != null && new[] { "Tab", "Enter", "Escape" }.Contains(args.Key)))
                {
                    return true;
                }
            }

            bool alt = KeyboardEx.IsAltPressed(e);
            bool meta = KeyboardEx.IsCommandPressed(e);
            bool ctrl = KeyboardEx.IsCtrlPressed(e);
            bool shift = KeyboardEx.IsShiftPressed(e);
            string key = KeyboardEx.GetKey(e);

            // In right-to-left layout the left and right arrows swap direction below.
            bool isLTR = !Grid.IsRTL();

            // With the Cycle tab action, Tab walks cell by cell through the visible navigable
            // range, wrapping at row ends.
            if (key == "Tab" && Grid.KeyActionTab == GridTabAction.Cycle && !_isEnteringText)
            {
                var area = GetVisibleNavigableRange();
                //The cursor is in the last cell of the grid or
                //is not maybe during data receiving
                if (Grid.CursorRange != null)
                {
                    // On the last cell going forward, or the first cell with Shift, false is
                    // returned so Tab is not consumed at the grid's end.
                    if (shift && Grid.CursorRange.Row == area.Row &&
                        Grid.CursorRange.Column == area.Column ||
                        !shift && Grid.CursorRange.Row2 == area.Row2 &&
                        Grid.CursorRange.Column2 == area.Column2)
                    {
                        return false;
                    }
                }

                // The cursor moves only if the open edit ends; the key counts as handled even when
                // an ending handler refuses.
                if (Grid.FinishEditing(false, true))
                {
                    if (shift)
                    {
                        Navigate(area, -1, 0, false, false, true);
                    }
                    else
                    {
                        Navigate(area, 1, 0, false, false, true);
                    }
                }
                return true;
            }

            if (key == "ArrowLeft")
            {
                // During a full edit, and whenever Alt is held, arrows are not handled here and
                // fall through to return false.
                if ((Grid.EditorRange == null || !Grid.FullEdit) && !alt)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        Navigate(GetVisibleNavigableRange(), isLTR ? -1 : 1, 0, shift, ctrl);
                    }
                    return true;
                }
            }
            else if (key == "ArrowRight")
            {
                if ((Grid.EditorRange == null || !Grid.FullEdit) && !alt)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        Navigate(GetVisibleNavigableRange(), isLTR ? 1 : -1, 0, shift, ctrl);
                    }
                    return true;
                }
            }
            else if (key == "ArrowUp")
            {
                if ((Grid.EditorRange == null || !Grid.FullEdit) && !alt)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        Navigate(GetVisibleNavigableRange(), 0, -1, shift, ctrl);
                    }
                    return true;
                }
            }
            else if (key == "ArrowDown")
            {
                if ((Grid.EditorRange == null || !Grid.FullEdit) && !alt)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        Navigate(GetVisibleNavigableRange(), 0, 1, shift, ctrl);
                    }
                    return true;
                }
            }
            else if (key == "PageUp")
            {
                // Paging ignores Alt and moves one visible page of rows, but stays with the editor
                // during a full edit.
                if (Grid.EditorRange == null || !Grid.FullEdit)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        NavigatePageUpDown(GetVisibleNavigableRange(), -1, shift);
                    }
                    return true;
                }
            }
            else if (key == "PageDown")
            {
                if (Grid.EditorRange == null || !Grid.FullEdit)
                {
                    if (Grid.FinishEditing(false, true))
                    {
                        NavigatePageUpDown(GetVisibleNavigableRange(), 1, shift);
                    }
                    return true;
                }
            }
            else if (key == "Home")
            {
                // Home passes ctrl as true to Navigate so the move jumps to the first column;
                // holding Ctrl also adds a vertical jump to the first row.
                if (Grid.FinishEditing(false, true))
                {
                    Navigate(GetVisibleNavigableRange(), -1, ctrl ? -1 : 0, shift, true);
                }
                return true;
            }
            else if (key == "End")
            {
                // End mirrors Home: last column, plus last row with Ctrl.
                if (Grid.FinishEditing(false, true))
                {
                    Navigate(GetVisibleNavigableRange(), 1, ctrl ? 1 : 0, shift, true);
                }
                return true;
            }
            else if (key == "F2" || alt && key == "Enter")
            {
                // F2 or Alt+Enter opens an editor on the cursor cell only when none is open;
                // otherwise the key falls through to return false.
                if (Grid.EditorRange == null && Grid.CursorRange != null)
                {
                    return Grid.StartEditing(Grid.CursorRange, true, true, false);
                }
            }
            else if (key == "Enter")
            {
                bool finished = false;
                if (Grid.EditorRange != null)
                {
                    // The key is reported handled whenever an edit was open, even if the edit
                    // stays open; the move below then does not run because EditorRange is still
                    // set.
                    Grid.FinishEditing(false);
                    finished = true;
                }

                if (Grid.EditorRange == null &&
                    Grid.KeyActionEnter == GridEnterAction.MoveDown &&
                    Grid.CursorRange != null)
                {
                    GridControlRange navigableRange = GetVisibleNavigableRange();
                    GridControlRange cursorRange = Grid.CursorRange;

                    // One visible row down, skipping merged spans and hidden rows; y equals the
                    // cursor row when there is no row below, and then the cursor stays.
                    int y = SumRows(navigableRange, cursorRange.Row, cursorRange.Column, 1);
                    if (y != cursorRange.Row && y <= navigableRange.Row2)
                    {
                        if (Grid.SetCursor(y, Grid.CursorRange.Column))
                        {
                            Grid.Select(Grid.CursorRange, true, false);
                        }
                        finished = true;
                    }
                }
                else if (Grid.EditorRange == null &&
                    Grid.KeyActionEnter == GridEnterAction.MoveAcross &&
                    Grid.CursorRange != null)
                {
                    Navigate(GetVisibleNavigableRange(), 1, 0, false, false, true);
                    finished = true;
                }

                return finished;
            }
            else if (key == "Escape")
            {
                if (Grid.EditorRange != null)
                {
                    // Escape ends the edit with cancelEdits true, so entered changes are
                    // discarded.
                    return Grid.FinishEditing(true);
                }
            }
            else if (key == "KeyA" && (ctrl || meta))
            {
                // Ctrl+A, or Command+A on macOS, selects all cells.
                Grid.SelectAll();
                return true;
            }

            return false;

        }

        /// <summary>
        /// Opens an editor for a keystroke and hands the typed text over: it waits briefly so the
        /// cell can render, awaits EditorCreated, waits for the editor to initialize, then moves
        /// focus to its first text box. The finally block clears the flag and replays queued events
        /// even when a step throws.
        /// </summary>
        private async Task StartEditingByKeystroke(Microsoft.AspNetCore.Components.ChangeEventArgs e)
        {
            try
            {
                _isEnteringText = true;
                if (Grid.CursorRange != null && Grid.StartEditing(Grid.CursorRange, false, false, true))
                {
                    // The 1 ms delay yields so the render started by StartEditing can run before
                    // EditorCreated is awaited.
                    await System.Threading.Tasks.Task.Delay(1);
                    // EditorCreated yields null when the edit ended before the editor was
                    // reported, which the null-conditional below handles.
                    await Grid.EditorCreated;
                    if (Grid.ActiveEditor is C1View)
                    {
                        await (Grid.ActiveEditor as C1View).AwaitInitialized();
                    }

                    C1TextBox textbox = Grid.ActiveEditor?.GetChildren(true).OfType<C1TextBox>().FirstOrDefault();
                    if (textbox != null)
                    {
                        await textbox.AwaitInitialized();
                        await Grid.TransferFocus(textbox);
                    }
                    else
                    {
                        // Space toggles a check box and stores it; other text has no editor to go to
                        if (Grid.ActiveEditor is C1CheckBox checkBox && e.Value as string == " ")
                        {
                            checkBox.IsChecked = checkBox.GetNextState();
                            Grid.FinishEditing(false);
                        }
                        // Runs whenever the typed input did not go to a text box, also after a
                        // check box toggle.
                        await Grid.ClearInput();
                    }
                }
                else
                {
                    // Reached when there is no cursor or editing could not start, so the typed
                    // input is not applied to any cell.
                    await Grid.ClearInput();
                }
            }
            finally
            {
                _isEnteringText = false;
                // The loop stops if a replayed HandleInput starts another keystroke edit, which
                // sets the flag again before its first await; the remaining events then wait for
                // that call's own finally block.
                while (!_isEnteringText && _pendingKeys.Count > 0)
                {
                    _pendingKeys.Dequeue()();
                }
            }
        }

        /// <summary>
        /// Moves the cursor by deltaX columns and deltaY rows, or with Shift reshapes the last
        /// selected range around the cursor. With no cursor it starts from (0,0), unless the
        /// visible navigable range is empty. ctrl jumps to the navigable edge and cycle wraps
        /// through cells in reading order.
        /// </summary>
        private void Navigate(GridControlRange navigableRange, int deltaX, int deltaY, bool shift, bool ctrl, bool cycle = false)
        {
            var cursor = Grid.CursorRange;
            if (cursor == null)
            {
                if (navigableRange.IsEmpty)
                {
                    return;
                }
                cursor = new GridControlRange(0, 0);
            }
            GridControlRange selection = Grid.Selection;

            if (shift && selection != null && Grid.Adapter.IsMultipleSelection)
            {
                // Every selected range except the last, which is replaced by the reshaped range;
                // they are kept only when multi-range selection is on.
                List<GridControlRange> old = Grid.SelectedRanges.SkipLast(1).ToList();
                GridControlRange oldSel = selection;

                GridControlRange sel = null;
                GridControlRange moving = null;
                if (ctrl)
                {
                    sel = oldSel;
                    moving = cursor;

                    if (deltaY != 0)
                    {
                        // Ctrl+Shift stretches from the cursor to the edge: cursor at row 5 with
                        // rows 0..20 gives rows 5..20 (16 rows) going down, or rows 0..5 (6 rows)
                        // going up with a one-row cursor.
                        sel = new GridControlRange(deltaY > 0 ? cursor.Row : navigableRange.Row, sel.Column,
                            deltaY > 0 ? navigableRange.Row2 + 1 - cursor.Row : cursor.Row + cursor.RowsCount - navigableRange.Row,
                            sel.ColumnsCount);
                        moving = new GridControlRange(deltaY > 0 ? navigableRange.Row2 : navigableRange.Row, moving.Column);
                    }
                    if (deltaX != 0)
                    {
                        sel = new GridControlRange(sel.Row, deltaX > 0 ? cursor.Column : navigableRange.Column, sel.RowsCount,
                            deltaX > 0 ? navigableRange.Column2 + 1 - cursor.Column : cursor.Column + cursor.ColumnsCount - navigableRange.Column);
                        moving = new GridControlRange(moving.Row, deltaX > 0 ? navigableRange.Column2 : navigableRange.Column);
                    }
                    sel = Grid.ExpandToMergedRanges(sel);
                }
                else
                {
                    if (deltaY != 0)
                    {
                        // Shrinking is tried first: with selection rows 2..6 and the cursor at row
                        // 6, ArrowDown drops row 2 and leaves rows 3..6; only when the far edge
                        // holds the cursor does the selection grow instead.
                        if (!ReduceSelectionVertically(oldSel, cursor, deltaY, out sel, out moving))
                        {
                            AugmentSelectionVertically(navigableRange, oldSel, cursor, deltaY, out sel, out moving);
                        }
                    }
                    if (deltaX != 0)
                    {
                        if (!ReduceSelectionHorizontally(oldSel, cursor, deltaX, out sel, out moving))
                        {
                            AugmentSelectionHorizontally(navigableRange, oldSel, cursor, deltaX, out sel, out moving);
                        }
                    }
                }

                // When neither shrinking nor growing applies, sel stays null and neither selection
                // nor scroll position changes.
                if (sel != null && sel != oldSel)
                {
                    List<GridControlRange> all = new List<GridControlRange>();
                    if (Grid.Adapter.IsMultiRangeSelection)
                    {
                        all.AddRange(old);
                    }
                    all.Add(sel);

                    Grid.Select(all, false, true);
                    // The view scrolls to the edge that just moved, not to the cursor, which stays
                    // as the anchor.
                    Grid.ScrollIntoView(moving, align: ScrollAlign.Nearest, true);
                    return;
                }
            }
            else
            {
                GridControlRange range = null;
                if (cycle)
                {
                    range = GetNextRange(navigableRange, cursor, deltaX, deltaY);
                }
                else if (ctrl)
                {
                    // Ctrl alone jumps to the first or last navigable row or column along the
                    // moving axis and keeps the other coordinate.
                    range = new GridControlRange(deltaY == 0 ? cursor.Row : (deltaY < 0 ? navigableRange.Row : navigableRange.Row2),
                        deltaX == 0 ? cursor.Column : (deltaX < 0 ? navigableRange.Column : navigableRange.Column2));
                }
                else
                {
                    // A plain step counts visible cells past merged spans, then the result is kept
                    // within the navigable bounds through MathEx.Between.
                    range = new GridControlRange(MathEx.Between(navigableRange.Row, navigableRange.Row2, SumRows(navigableRange, cursor.Row, cursor.Column, deltaY)),
                        MathEx.Between(navigableRange.Column, navigableRange.Column2, SumColumns(navigableRange, cursor.Row, cursor.Column, deltaX)));
                }
                // Scrolling and selection follow only if the grid accepted the new cursor;
                // selection changes only when selection is enabled.
                if (Grid.SetCursor(range.Row, range.Column) && Grid.CursorRange != null)
                {
                    GridControlRange cell = Grid.Adapter.GetMergedRange(Grid.CursorRange);
                    Grid.ScrollIntoView(cell, align: ScrollAlign.Nearest, true);
                    if (Grid.Adapter.IsSelectionEnabled)
                    {
                        Grid.Select(cell, false, true);
                    }
                }
            }
        }


        /// <summary>
        /// Moves the cursor, or reshapes the selection with Shift, by one page of rows, where a
        /// page is the number of rows in ViewRange. Frozen rows adjust the step so a page move can
        /// leave or reach the frozen area, and moves landing in frozen rows change the view with
        /// ChangeView instead of ScrollIntoView.
        /// </summary>
        private void NavigatePageUpDown(GridControlRange navigableRange, int pageDeltaY, bool shift)
        {
            GridControlRange cursor = Grid.CursorRange;
            if (cursor == null)
            {
                return;
            }
            GridControlRange selection = Grid.Selection;

            C1GridControl gc = Grid;
            GridControlAdapter adapter = gc.Adapter;

            var deltaY = Grid.ViewRange.RowsCount * pageDeltaY;
            if (pageDeltaY > 0 &&
                cursor.Row < adapter.GetFrozenRows())
            {
                // Paging down from inside the frozen rows adds the frozen rows below the cursor,
                // e.g. 10 visible rows, 2 frozen rows and cursor row 0 give deltaY 12.
                deltaY += Math.Max(0, adapter.GetFrozenRows() - cursor.Row);
            }
            else if (pageDeltaY < 0)
            {
                if (Grid.ScrollPosition.Y == 0)
                {
                    // Paging up at scroll offset 0 subtracts the frozen rows above the navigable
                    // start, e.g. -10 with 2 frozen rows and navigable row 0 becomes -12.
                    deltaY -= Math.Max(0, adapter.GetFrozenRows() - adapter.NavigableRange.Row);
                }
            }

            if (shift && selection != null && gc.Adapter.IsMultipleSelection)
            {
                GridControlRange old = selection;
                GridControlRange cur = cursor;

                GridControlRange sel = null;
                GridControlRange moving = null;

                bool scrolled = false;
                if (deltaY != 0)
                {
                    int rowsCount = adapter.RowsCount;

                    // Reshaping happens only if there is room: rows below the selection when
                    // paging down, or, when paging up, rows above it or a multi-row selection that
                    // does not already cover every row.
                    if ((deltaY > 0 && old.Row + old.RowsCount < rowsCount) || (deltaY < 0 && (old.Row > navigableRange.Row || (old.RowsCount > 1 && old.RowsCount < rowsCount))))
                    {
                        int y, h;
                        if (deltaY > 0)
                        {
                            y = old.Row;
                            if (cur.Row > y)
                            {
                                y += deltaY;
                                h = old.RowsCount - deltaY;
                                if (h < 0)
                                {
                                    y = cur.Row;
                                    h = deltaY;
                                }
                                scrolled = true;
                            }
                            else
                            {
                                // The cursor is the top row, so the selection grows down by a page
                                // and is cut at the last row, e.g. cursor 5, 5 rows, deltaY 10 and
                                // 12 rows give 7 rows (5..11).
                                y = cur.Row;
                                h = old.RowsCount + deltaY;
                                if (y + h > rowsCount)
                                {
                                    h = rowsCount - y;
                                }
                            }
                        }
                        else
                        {
                            if (adapter.GetRowAtPosition(Grid.ContentPanel.DisplayRange, Grid.ContentPanel.Viewport.Top) > 1)
                            {
                                y = old.Row;
                                if (cur.Row > y)
                                {
                                    y += deltaY;
                                    if (y < navigableRange.Row)
                                    {
                                        y = navigableRange.Row;
                                    }
                                    h = old.RowsCount - deltaY;
                                    scrolled = true;
                                }
                                else
                                {
                                    h = old.RowsCount + deltaY;
                                    if (h < 0)
                                    {
                                        y += deltaY;
                                        h = -deltaY + 1;
                                        if (y < navigableRange.Row)
                                        {
                                            y = navigableRange.Row;
                                            h = cur.Row - y + 1;
                                        }
                                        scrolled = true;
                                    }
                                    else if (h == 0)
                                    {
                                        h = 1;
                                    }
                                }
                            }
                            else
                            {
                                y = Math.Max(navigableRange.Row, old.Row + deltaY);
                                h = old.Row + old.RowsCount - deltaY;
                                if (y + h > cur.Row)
                                {
                                    h = cur.Row - y + 1;
                                }
                                scrolled = true;
                            }
                        }

                        GridControlRange range = new GridControlRange(y, old.Column, h, old.ColumnsCount);
                        sel = gc.ExpandToMergedRanges(range);
                        // The row to scroll to is the top of the new selection when its top edge
                        // moved, otherwise its bottom row.
                        moving = new GridControlRange(scrolled ? sel.Row : sel.Row + Math.Max(0, sel.RowsCount - 1), -1);
                    }
                }

                if (sel != null && sel != old)
                {
                    if (moving.Row < adapter.GetFrozenRows())
                    {
                        gc.ChangeView(null, 0, null, true);
                    }
                    else
                    {
                        gc.ScrollIntoView(moving, align: ScrollAlign.Nearest, true);
                    }
                    gc.Select(sel, false, true);

                    return;
                }
            }
            else
            {
                // Without Shift the cursor moves deltaY visible rows and keeps its column, since
                // SumColumns with delta 0 returns the column unchanged.
                GridControlRange range = new GridControlRange(MathEx.Between(navigableRange.Row, navigableRange.Row2,
                    SumRows(navigableRange, cursor.Row, cursor.Column, deltaY)),
                    MathEx.Between(navigableRange.Column, navigableRange.Column2,
                    SumColumns(navigableRange, cursor.Row, cursor.Column, 0)));
                if (gc.SetCursor(range.Row, range.Column) && Grid.CursorRange != null)
                {
                    GridControlRange cell = gc.Adapter.GetMergedRange(Grid.CursorRange);

                    if (cell.Row < adapter.GetFrozenRows())
                    {
                        gc.ChangeView(null, 0, null, true);
                    }
                    else
                    {
                        gc.ScrollIntoView(cell, align: ScrollAlign.Nearest, true);
                    }
                    if (gc.Adapter.IsSelectionEnabled)
                    {
                        gc.Select(cell, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Trims hidden rows and columns from each edge of the adapter's navigable range, e.g. rows
        /// 0..9 with rows 0, 1 and 9 hidden give rows 2..8 (7 rows). When none is visible the start
        /// passes the end and Math.Max makes the count 0.
        /// </summary>
        private GridControlRange GetVisibleNavigableRange()
        {
            GridControlRange range = Grid.Adapter.NavigableRange;
            int r1 = range.Row;
            for (; r1 <= range.Row2; r1++)
            {
                if (Grid.Adapter.GetRowInfo(r1).IsVisible)
                {
                    break;
                }
            }
            int r2 = range.Row2;
            for (; r2 >= range.Row; r2--)
            {
                if (Grid.Adapter.GetRowInfo(r2).IsVisible)
                {
                    break;
                }
            }
            int c1 = range.Column;
            for (; c1 <= range.Column2; c1++)
            {
                if (Grid.Adapter.GetColumnInfo(c1).IsVisible)
                {
                    break;
                }
            }

            int c2 = range.Column2;
            for (; c2 >= range.Column; c2--)
            {
                if (Grid.Adapter.GetColumnInfo(c2).IsVisible)
                {
                    break;
                }
            }

            return new GridControlRange(r1, c1, Math.Max(0, r2 - r1 + 1), Math.Max(0, c2 - c1 + 1));
        }

        /// <summary>
        /// Finds the cell after a Tab step in reading order: takes one step through SumRows and
        /// SumColumns, then wraps past the last column to the first column of the next row (the
        /// last row wraps to the first) and before the first column to the last column of the
        /// previous row. Cells inside a merged block that starts on a higher row are skipped, e.g.
        /// Tab from (3,4) in columns 0..4 gives x 5, which wraps to (4,0).
        /// </summary>
        private GridControlRange GetNextRange(GridControlRange navigableRange, GridControlRange current, int deltaX, int deltaY)
        {
            var res = false;
            var y = SumRows(navigableRange, current.Row, current.Column, deltaY);
            var x = SumColumns(navigableRange, current.Row, current.Column, deltaX);
            while (y <= navigableRange.Row2 && !res)
            {
                while (x <= navigableRange.Column2 + 1 && !res)
                {
                    if (x > navigableRange.Column2)
                    {
                        x = navigableRange.Column;
                        y = y + 1 > navigableRange.Row2 ? navigableRange.Row : y + 1;
                    }
                    else if (x < navigableRange.Column)
                    {
                        x = navigableRange.Column2;
                        y = y - 1 < navigableRange.Row ? navigableRange.Row2 : y - 1;
                    }
                    var cell = Grid.Adapter.GetMergedRange(new GridControlRange(y, x));
                    // The cell is the lower part of a merged block started on an earlier row, so x
                    // jumps past that block in the Tab direction and the search continues.
                    if (cell.Row < y)
                    {
                        x = Math.Sign(deltaX) > 0 ? cell.Column2 + 1 : cell.Column - 1;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            return new GridControlRange(y, x);
        }

        /// <summary>
        /// Shrinks the selection by its edge row on the side away from the move, widened to merged
        /// ranges, as long as that edge does not contain the anchor cursor; returns false when it
        /// does.
        /// </summary>
        private bool ReduceSelectionVertically(GridControlRange selection, GridControlRange cursor, int deltaY, out GridControlRange newSelection, out GridControlRange movingCell)
        {
            GridControlRange lastEdge = new GridControlRange(deltaY > 0 ? selection.Row : selection.Row + selection.RowsCount - 1, selection.Column, 1, selection.ColumnsCount);
            lastEdge = Grid.ExpandToMergedRanges(lastEdge);

            if (!lastEdge.Intersects(cursor))
            {
                newSelection = selection.SubstractRows(lastEdge);
                // The new edge to scroll to is the first remaining row when moving down and the
                // last remaining row when moving up.
                movingCell = new GridControlRange(deltaY > 0 ? newSelection.Row : newSelection.Row + newSelection.RowsCount - 1, -1);
                return true;
            }

            newSelection = null;
            movingCell = null;
            return false;
        }

        /// <summary>
        /// Grows the selection by one row in the move direction when there is room: below the
        /// selection within the adapter's RowsCount, or above it within the navigable range, e.g.
        /// rows 3..5 moving up become rows 2..5 before merged ranges widen them.
        /// </summary>
        private bool AugmentSelectionVertically(GridControlRange navigableRange, GridControlRange selection, GridControlRange cursor, int deltaY, out GridControlRange newSelection, out GridControlRange movingCell)
        {
            if (deltaY > 0 && selection.Row + selection.RowsCount < Grid.Adapter.RowsCount ||
                deltaY < 0 && selection.Row > navigableRange.Row)
            {
                GridControlRange augementer = new GridControlRange(deltaY > 0 ? selection.Row : selection.Row - 1, selection.Column,
                    selection.RowsCount + 1, selection.ColumnsCount);
                newSelection = Grid.ExpandToMergedRanges(augementer);

                movingCell = new GridControlRange(deltaY > 0 ? newSelection.Row + Math.Max(0, newSelection.RowsCount - 1) : newSelection.Row, -1);
                return true;
            }

            newSelection = null;
            movingCell = null;
            return false;
        }

        /// <summary>
        /// Column counterpart of ReduceSelectionVertically: drops the edge column away from the
        /// move unless it contains the cursor.
        /// </summary>
        private bool ReduceSelectionHorizontally(GridControlRange selection, GridControlRange cursor, int deltaX, out GridControlRange newSelection, out GridControlRange movingCell)
        {
            int column = deltaX > 0 ? selection.Column : selection.Column + selection.ColumnsCount - 1;
            GridControlRange lastEdge = new GridControlRange(selection.Row, column, selection.RowsCount, 1);
            lastEdge = Grid.ExpandToMergedRanges(lastEdge);

            if (!lastEdge.Intersects(cursor))
            {
                newSelection = selection.SubstractColumns(lastEdge);
                movingCell = new GridControlRange(-1, deltaX > 0 ? newSelection.Column : newSelection.Column + newSelection.ColumnsCount - 1);
                return true;
            }

            newSelection = null;
            movingCell = null;
            return false;
        }

        /// <summary>
        /// Column counterpart of AugmentSelectionVertically, bounded by the adapter's ColumnsCount
        /// on the right and the navigable first column on the left.
        /// </summary>
        private bool AugmentSelectionHorizontally(GridControlRange navigableRange, GridControlRange selection, GridControlRange cursor, int deltaX, out GridControlRange newSelection, out GridControlRange movingCell)
        {
            if (deltaX > 0 && selection.Column + selection.ColumnsCount < Grid.Adapter.ColumnsCount ||
                deltaX < 0 && selection.Column > navigableRange.Column)
            {
                int column = deltaX > 0 ? selection.Column : selection.Column - 1;
                GridControlRange augementer = new GridControlRange(selection.Row, column,
                    selection.RowsCount, selection.ColumnsCount + 1);
                newSelection = Grid.ExpandToMergedRanges(augementer);

                movingCell = new GridControlRange(-1, deltaX > 0 ? newSelection.Column + Math.Max(0, newSelection.ColumnsCount - 1) : newSelection.Column);
                return true;
            }

            newSelection = null;
            movingCell = null;
            return false;
        }

        /// <summary>
        /// Steps delta visible rows from row at the given column, jumping from each merged block to
        /// the row past it; hidden rows are crossed without counting. At a bound it stops and
        /// returns the last visible row reached, e.g. from row 3 with row 4 hidden and delta 1 the
        /// result is row 5.
        /// </summary>
        private int SumRows(GridControlRange navigableRange, int row, int column, int delta)
        {
            int res = row;
            int y = row;
            while (Math.Abs(delta) > 0)
            {
                GridControlRange cell = Grid.Adapter.GetMergedRange(new GridControlRange(y, column));
                y = Math.Sign(delta) > 0 ? cell.Row2 + 1 : cell.Row - 1;
                if (y < 0 || y > navigableRange.Row2)
                {
                    break;
                }
                if (Grid.Adapter.GetRowInfo(y).IsVisible)
                {
                    delta -= Math.Sign(delta);
                    res = y;
                }
            }
            return res;
        }

        /// <summary>
        /// Column counterpart of SumRows, except that at a bound it returns the out-of-range column
        /// (-1 or the last navigable column + 1); GetNextRange uses that value to wrap, and the
        /// other callers bring it back into range with MathEx.Between.
        /// </summary>
        private int SumColumns(GridControlRange navigableRange, int row, int column, int delta)
        {
            int res = column;
            int x = column;
            while (Math.Abs(delta) > 0)
            {
                GridControlRange cell = Grid.Adapter.GetMergedRange(new GridControlRange(row, x));
                x = Math.Sign(delta) > 0 ? cell.Column2 + 1 : cell.Column - 1;
                if (x < 0 || x > navigableRange.Column2)
                {
                    res = x;
                    break;
                }
                if (Grid.Adapter.GetColumnInfo(x).IsVisible)
                {
                    delta -= Math.Sign(delta);
                    res = x;
                }
            }
            return res;
        }

    }
}
