/*
 * Tracks at most one cell edit at a time for a C1GridControl, keeping EditorRange non-null exactly
 * while an edit is open. StartEditing first closes any current edit, widens the cell to its merged
 * range, asks the adapter for permission, moves the cursor, raises a cancellable beginning event,
 * then scrolls and refreshes the cell so it renders an editor. When the cell reports that editor
 * through OnCellEditorCreated, the handler raises the prepare event, stores and optionally focuses
 * it, and completes the EditorCreated task. FinishEditing raises a possibly cancellable ending
 * event, then clears the state, resolves any pending EditorCreated wait with null, signals a
 * dimension change for the edited row and refreshes the cells.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    internal class GridControlEditHandler
    {
        private C1GridControl Grid { get; set; }

        /// <summary>
        /// FullEdit and Focus default to true and are overwritten by every StartEditing call.
        /// </summary>
        public bool FullEdit { get; private set; } = true;
        public bool Focus { get; private set; } = true;

        public GridControlEditHandler(C1GridControl grid)
        {
            Grid = grid;
        }

        public ComponentBase ActiveEditor { get; private set; }
        public GridControlRange EditorRange { get; private set; }

        // completes with the editor once the cell rendered it, or with null when the edit ended first
        private TaskCompletionSource<ComponentBase> _editorCreated = new TaskCompletionSource<ComponentBase>();
        /// <summary>
        /// The task object is replaced on each StartEditing, so a caller must read EditorCreated
        /// after StartEditing returns to await the current edit.
        /// </summary>
        public Task<ComponentBase> EditorCreated => _editorCreated.Task;

        /// <summary>
        /// Returns false and leaves the cursor untouched at the first gate that fails: refused
        /// finish, editing not allowed, cursor move refused, or a cancelled beginning event.
        /// </summary>
        public bool StartEditing(int row, int col, bool fullEdit, bool focus, bool disableAnimation)
        {
            // Cancellable finish of the current edit; if an ending handler cancels it, the new
            // edit is not started.
            if (!FinishEditing(false, true))
            {
                return false;
            }

            var range = new GridControlRange(row, col);
            // The merged range replaces the single cell, so the editor covers the whole merged
            // block and EditorRange starts at its top-left cell.
            range = Grid.Adapter.GetMergedRange(range);

            if (!Grid.Adapter.AllowEditing(range))
            {
                return false;
            }

            if (!Grid.SetCursor(range.Row, range.Column))
            {
                return false;
            }

            var args = new GridControlEditEventArgs(true, range, null, false);
            Grid.Adapter.OnBeginningEdit(args);
            if (args.Cancel)
            {
                return false;
            }

            Grid.ScrollIntoView(range, ScrollAlign.Nearest, disableAnimation);

            FullEdit = fullEdit;
            Focus = focus;
            EditorRange = range;
            // A fresh task is created before Refresh so an editor reported while the cell
            // re-renders completes this edit's task, not a finished one.
            _editorCreated = new TaskCompletionSource<ComponentBase>();
            Grid.Refresh(EditorRange);

            return true;
        }

        /// <summary>
        /// During OnPrepareCellForEdit the args already carry the editor while ActiveEditor is
        /// still unset; ActiveEditor is assigned only after the handlers run.
        /// </summary>
        internal void OnCellEditorCreated(ComponentBase editor)
        {
            GridControlEditEventArgs args = new GridControlEditEventArgs(false, EditorRange, editor, false);
            Grid.Adapter.OnPrepareCellForEdit(args);

            ActiveEditor = editor;
            RebindRange(EditorRange);
            if (Focus)
            {
                FocusEditor();
            }
            _editorCreated.TrySetResult(editor);
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it; it waits for a C1View editor to
        /// initialize, then focuses the first C1TextBox among its children and selects all its
        /// text, or else focuses the first C1View child.
        /// </summary>
        private async void FocusEditor()
        {
            if (ActiveEditor is C1View)
            {
                await (ActiveEditor as C1View).AwaitInitialized();
            }

            C1TextBox textbox = ActiveEditor.GetChildren(true).OfType<C1TextBox>().FirstOrDefault();
            if (textbox != null)
            {
                textbox.Focus();
                textbox.SelectAll();
            }
            else
            {
                C1View control = ActiveEditor.GetChildren(true).OfType<C1View>().FirstOrDefault();
                if (control != null)
                {
                    control.Focus();
                }
            }
        }

        /// <summary>
        /// Returns true at once when nothing is being edited; with cancellable false the edit ends
        /// even if a handler sets Cancel.
        /// </summary>
        public bool FinishEditing(bool cancelEdits, bool cancellable)
        {
            if (EditorRange == null)
            {
                return true;
            }

            // Copied to a local because EditorRange is cleared before the later notifications that
            // still need it.
            GridControlRange editorRange = EditorRange;
            GridControlEditEventArgs args = new GridControlEditEventArgs(cancellable, editorRange, ActiveEditor, cancelEdits);
            Grid.Adapter.OnCellEditEnding(args);

            bool finished = !cancellable || !args.Cancel;
            if (finished)
            {
                Grid.Adapter.OnEditEnded(editorRange, ActiveEditor, cancelEdits);
                ActiveEditor = null;
                EditorRange = null;
                // Wakes anyone still awaiting EditorCreated with null, e.g. when the edit ended
                // before the cell reported its editor.
                _editorCreated.TrySetResult(null);
                // A Dimension change for the edit's first row with the default count of 1.
                Grid.Adapter.OnRowsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(editorRange.Row));
                // The refresh covers every merged range overlapping the edit area so all merged
                // cells redraw without the editor.
                Grid.Refresh(Grid.ExpandToMergedRanges(editorRange));

                Grid.Adapter.OnCellEditEnded(new GridControlEditEventArgs(false, editorRange, null, cancelEdits));

                Grid.Focus();
            }

            return finished;
        }

        /// <summary>
        /// Updates the range only while an edit is open; a null range clears EditorRange without
        /// raising any edit events.
        /// </summary>
        internal void MoveRange(GridControlRange range)
        {
            if (EditorRange != null)
            {
                EditorRange = range != null ? Grid.Adapter.GetMergedRange(range) : null;
            }
        }

        private void RebindRange(GridControlRange range)
        {
            Grid.Refresh(range);
        }

        /// <summary>
        /// A header position (Row or Column below 0) counts as editing when the edit spans its
        /// column or row, e.g. editor at (3,2) and range (-1,2) gives true; otherwise the ranges
        /// must intersect.
        /// </summary>
        internal bool GetEditingState(GridControlRange range)
        {
            if (EditorRange == null)
            {
                return false;
            }

            if (range.Row < 0 && EditorRange.ContainsColumn(range.Column) || range.Column < 0 && EditorRange.ContainsRow(range.Row))
            {
                return true;
            }

            return range != null && EditorRange.Intersects(range);
        }
    }
}
