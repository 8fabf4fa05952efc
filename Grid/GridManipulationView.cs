using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Lets the user resize columns and rows by dragging the right border of their column headers or the bottom border of
    /// their row headers (<see cref="FlexGrid.AllowResizing"/>), and move them by dragging these headers
    /// (<see cref="FlexGrid.AllowDragging"/>). The pointer is tracked by the grid's script (<c>C1.Grid.initGridManipulation</c>),
    /// which calls back when a drag ends.
    /// </summary>
    internal class GridManipulationView : ComponentBase, IDisposable
    {
        private ElementReference _marker;
        private DotNetObjectReference<GridManipulationView> _reference;
        private string _complementId;

        /// <summary>
        /// Gets or sets the grid.
        /// </summary>
        [Parameter]
        public FlexGrid Grid { get; set; }

        [Inject]
        private IJSRuntime Js { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Hidden span that gives the script an element to start from when it finds the grid.
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "display:none");
            builder.AddElementReferenceCapture(2, r => _marker = r);
            builder.CloseElement();
        }

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The object reference is created only once, on the first render, and is released
                // in Dispose.
                _reference = DotNetObjectReference.Create(this);
                try
                {
                    // If the script call fails, _complementId stays null, so Dispose does not try
                    // to remove it.
                    _complementId = await Js.InvokeAsync<string>("C1.Grid.initGridManipulation", _marker, Grid.GridId, _reference);
                }
                catch (JSException)
                {
                }
            }
        }

        /// <summary>
        /// Called by the script when the right border of a column header was dragged: sets the width of the column.
        /// </summary>
        /// <param name="row">The global index of the header row.</param>
        /// <param name="column">The global index of the column.</param>
        /// <param name="width">The new width in pixels.</param>
        [JSInvokable]
        public async Task<bool> ResizeColumn(int row, int column, double width)
        {
            bool resized = false;
            // The script calls in outside the renderer's context, so the work is dispatched
            // through InvokeAsync.
            await InvokeAsync(() =>
            {
                var adapter = Grid.CellFactory;
                if (!adapter.CanSetColumnWidth(row, column))
                {
                    return;
                }
                var range = new GridControlRange(row, column, 1, 1);
                // true marks the cancellable "before" notification; the "after" notification below
                // passes false.
                var resizing = new GridControlRangeEventArgs(true, range);
                adapter.OnResizingColumn(resizing);
                if (resizing.Cancel)
                {
                    return;
                }
                // A negative width from the script is clamped to 0.
                adapter.SetColumnWidth(column, Math.Max(width, 0));
                adapter.OnResizedColumn(new GridControlRangeEventArgs(false, range));
                resized = true;
            });
            // Tells the script whether the width was actually applied, which is false when
            // resizing is disallowed or cancelled.
            return resized;
        }

        /// <summary>
        /// Called by the script when a column header was dropped over another column: moves the column there.
        /// </summary>
        /// <param name="row">The global index of the header row.</param>
        /// <param name="from">The global index of the dragged column.</param>
        /// <param name="to">The global index of the column where it was dropped.</param>
        [JSInvokable]
        public async Task<bool> DropColumn(int row, int from, int to)
        {
            bool dropped = false;
            await InvokeAsync(async () =>
            {
                var adapter = Grid.CellFactory;
                // Dropping a column on itself does nothing. Both the drag from the source and the
                // drop on the target must be allowed.
                if (from != to && adapter.CanDragColumn(row, from) && adapter.CanDropColumn(from, to))
                {
                    await adapter.DropColumnAsync(from, to);
                    dropped = true;
                }
            });
            return dropped;
        }

        /// <summary>
        /// Called by the script when the bottom border of a row header was dragged: sets the height of the row.
        /// </summary>
        /// <param name="row">The global index of the row.</param>
        /// <param name="column">The global index of the header column.</param>
        /// <param name="height">The new height in pixels.</param>
        [JSInvokable]
        public async Task<bool> ResizeRow(int row, int column, double height)
        {
            bool resized = false;
            await InvokeAsync(() =>
            {
                var adapter = Grid.CellFactory;
                if (!adapter.CanSetRowHeight(row, column))
                {
                    return;
                }
                var range = new GridControlRange(row, column, 1, 1);
                var resizing = new GridControlRangeEventArgs(true, range);
                adapter.OnResizingRow(resizing);
                if (resizing.Cancel)
                {
                    return;
                }
                // A negative height is clamped to 0.
                adapter.SetRowHeight(row, Math.Max(height, 0));
                adapter.OnResizedRow(new GridControlRangeEventArgs(false, range));
                resized = true;
            });
            return resized;
        }

        /// <summary>
        /// Called by the script when a row header was dropped over another row: moves the row there.
        /// </summary>
        /// <param name="column">The global index of the header column.</param>
        /// <param name="from">The global index of the dragged row.</param>
        /// <param name="to">The global index of the row where it was dropped.</param>
        [JSInvokable]
        public async Task<bool> DropRow(int column, int from, int to)
        {
            bool dropped = false;
            await InvokeAsync(async () =>
            {
                var adapter = Grid.CellFactory;
                // As with columns, dropping a row on itself does nothing, and both the drag and
                // the drop must be allowed.
                if (from != to && adapter.CanDragRow(from, column) && adapter.CanDropRow(from, to))
                {
                    await adapter.DropRowAsync(from, to);
                    dropped = true;
                }
            });
            return dropped;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if (_complementId != null)
            {
                // Fire and forget. The empty continuation observes any failure, so it does not
                // surface as an unobserved task exception.
                _ = Js.InvokeVoidAsync("C1.Core.removeComplement", _complementId).AsTask().ContinueWith(t => { });
                // Cleared so that a second Dispose does not repeat the removal.
                _complementId = null;
            }
            _reference?.Dispose();
            _reference = null;
        }
    }
}
