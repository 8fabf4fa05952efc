/*
 * Adds FlexGrid-specific keys on top of the base GridControlKeyboardHandler, and a key reaches
 * this code only when the base handler leaves it unhandled. Enter and Escape end row editing, and
 * Backspace clears the cursor cell. Delete removes the selected content and then restores a cursor
 * near where it was. F5 refreshes the data collection, and Ctrl or Cmd with C, X or V runs the
 * clipboard commands. Ctrl+Add/Subtract or Alt+ArrowDown/ArrowUp expand or collapse the group row
 * under the cursor. The returned flag tells the caller whether the key was consumed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a keyboard handler for <see cref="FlexGrid"/>.
    /// </summary>
    internal class GridKeyboardHandler : GridControlKeyboardHandler
    {
        /// <summary>
        /// Gets a <see cref="FlexGrid"/> to which the keyboard handler belongs.
        /// </summary>
        public new FlexGrid Grid => base.Grid as FlexGrid;

        /// <summary>
        /// Handles key down event.
        /// <param name="e">A keyboard event arguments.</param>
        /// </summary>
        protected internal override bool HandleKeyDown(KeyboardEventArgs e)
        {
            // The base handler runs first; every branch below reacts only to keys it did not
            // consume.
            bool handled = base.HandleKeyDown(e);
            if (!handled)
            {
                bool meta = KeyboardEx.IsCommandPressed(e);
                bool ctrl = KeyboardEx.IsCtrlPressed(e);
                bool alt = KeyboardEx.IsAltPressed(e);
                string key = KeyboardEx.GetKey(e);
                if (key == "Enter")
                {
                    // The task is not awaited and the empty continuation does nothing, so the key
                    // is reported as handled at once, whether or not editing finishes.
                    Grid.FinishRowEditing(false, true).ContinueWith(t =>
                    {
                    });
                    return true;
                }
                else if (key == "Escape")
                {
                    // Same call as for Enter, except that the first argument is true.
                    Grid.FinishRowEditing(true, true).ContinueWith(t =>
                    {
                    });
                    return true;
                }
                else if (key == "Backspace")
                {
                    // Acts only when no cell editor is open, so Backspace typed inside an open
                    // editor is left to that editor.
                    if (Grid.EditorRange == null)
                    {
                        if (Grid.CanDeleteContent(Grid.CursorRange))
                        {
                            var t = Grid.StartRowEditing(Grid.CursorRange.Row, Grid.CursorRange.Column);
                            // Content is deleted only if StartRowEditing completed synchronously
                            // and the first item of its result is true; a task that is still
                            // running makes the method return false and nothing is deleted.
                            if (t.Status == TaskStatus.RanToCompletion && t.Result.Item1)
                            {
                                Grid.DeleteContent(Grid.CursorRange);
                                return true;
                            }
                            return false;
                        }
                    }
                }
                else if (key == "Delete")
                {
#pragma warning disable 4014 // keystroke is an immediate event.
                    // Started without awaiting, because the keystroke has to be answered now; the
                    // key counts as handled even if CanDelete then refuses the deletion.
                    Delete();
#pragma warning restore 4014
                    return true;
                }
                else if (key == "F5")
                {
                    if (Grid.DataCollection.CanRefresh())
                    {
                        // The view is moved back to the top-left corner before the refresh starts,
                        // and RefreshAsync is not awaited.
                        Grid.ChangeView(top: 0, left: 0);
                        Grid.DataCollection.RefreshAsync();
                        return true;
                    }
                }
                else if (key == "KeyC")
                {
                    // When the browser itself reports a copy action, the key is consumed without
                    // calling Copy.
                    if (((KeyboardEventArgsEx)e).BrowserAction == "copy")
                        return true;
                    if (ctrl || meta) // meta stands for cmd for macOS.
                    {
                        Grid.Copy();
                        return true;
                    }
                }
                else if (key == "KeyX")
                {
                    if (ctrl || meta) // meta stands for cmd for macOS.
                    {
                        Grid.Cut();
                        return true;
                    }
                }
                else if (key == "KeyV")
                {
                    if (ctrl || meta) // meta stands for cmd for macOS.
                    {
                        Grid.Paste();
                        return true;
                    }
                }
                else if (Grid.CursorRange != null && ((ctrl && key == "Add") || (alt && key == "ArrowDown")))
                {
                    // Only a group row reacts; on any other row nothing changes and the handled
                    // flag stays false.
                    var groupRow = Grid.Rows[Grid.CursorRange.Row] as GridGroupRow;
                    if (groupRow != null)
                        groupRow.IsCollapsed = false;
                }
                else if (Grid.CursorRange != null && ((ctrl && key == "Subtract") || (alt && key == "ArrowUp")))
                {
                    var groupRow = Grid.Rows[Grid.CursorRange.Row] as GridGroupRow;
                    if (groupRow != null)
                        groupRow.IsCollapsed = true;
                }
            }
            return handled;
        }

        private async Task Delete()
        {
            if (!Grid.CanDelete(Grid.SelectedRanges))
                return;
            GridCellRange previousCursor = null;
            System.Collections.Generic.IReadOnlyList<GridCellRange> previousSelection = null;
            try
            {
                // Selection and cursor are captured before the await because the grid may clear
                // them; the finally block relies on these captured values even if Delete throws.
                previousSelection = Grid.SelectedRanges;
                previousCursor = Grid.CursorRange;
                await Grid.Delete(previousSelection);
            }
            finally
            {
                // try move to nearest.
                int count = 0;
                // Counts the distinct selected row indexes above the old cursor row, which is how
                // far the cursor shifts up. Example: selection rows 2–4 with cursor rows 3–3 gives
                // count 1 (row 2), so the new top row is 2.
                foreach (int row in previousSelection.SelectMany(r => Enumerable.Range(r.Row, r.RowsCount)).Distinct())
                {
                    if (row < previousCursor.Row)
                    {
                        count++; // assuming that deleted rows are continuous.
                    }
                }
                // A new cursor is placed only when the grid has cleared its cursor and still shows
                // at least one row and one column.
                if (Grid.CursorRange == null && previousCursor != null &&
                    Grid.Cells.VisibleRowsCount > 0 && Grid.Cells.VisibleColumnsCount > 0)
                {
                    // Row bounds are shifted up by count and passed to MathEx.Between with 0 and
                    // the last visible row index as bounds, while column bounds are capped at the
                    // last visible column.
                    int top = MathEx.Between(0, Grid.Cells.VisibleRowsCount - 1, previousCursor.Row - count, true);
                    int left = Math.Min(previousCursor.Column, Grid.Cells.VisibleColumnsCount - 1);
                    int bottom = MathEx.Between(0, Grid.Cells.VisibleRowsCount - 1, previousCursor.Row2 - count, true);
                    int right = Math.Min(previousCursor.Column2, Grid.Cells.VisibleColumnsCount - 1);
                    Grid.SetCursor(new GridCellRange(top, left, bottom, right), false);
                    // If nothing is selected after the cursor moves, the selection follows the
                    // cursor.
                    if (Grid.Selection == null && Grid.CursorRange != null)
                    {
                        Grid.Selection = Grid.CursorRange;
                    }
                }
            }
        }
    }
}
