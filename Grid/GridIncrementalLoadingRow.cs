/*
 * A row that loads more items when its cell is rendered. Its cell spans all columns and shows the
 * loading state. Each render schedules a load attempt, which runs only when no load is already
 * running and the row is still at the index it had when rendered. If the collection cannot load
 * more items, the row hides itself.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using C1.DataCollection;
using Microsoft.AspNetCore.Components.Rendering;
using C1.Blazor.Core;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a <see cref="GridRow"/> that can be used to implement incremental loading.
    /// </summary>
    public class GridIncrementalLoadingRow : GridRow
    {
        private bool _isLoading;

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1GridControl"/> loads more items.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // Only a real change refreshes the cell, so the indicator follows the loading
                // state.
                if (_isLoading != value)
                {
                    OnIsLoadingChanging();
                    _isLoading = value;
                    OnIsLoadingChanged();
                }
            }
        }

        private void OnIsLoadingChanging()
        {
        }

        private void OnIsLoadingChanged()
        {
            Refresh(GridRowColType.Cell);
        }

        /// <inheritdoc/>
        protected internal override GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range, GridColumn column)
        {
            // A data cell always spans from the first column to the last.
            return cellType == GridCellType.Cell ? new GridCellRange(range.Row, 0, range.Row, this.Grid.Columns.Count - 1) : base.GetMergedRange(cellType, range, column);
        }

        /// <inheritdoc/>
        protected internal override void PrepareCellStyle(GridCellType cellType, GridColumn column, C1Style style, C1Thickness internalBorders)
        {
            base.PrepareCellStyle(cellType, column, style, internalBorders);
            if (cellType == GridCellType.Cell)
            {
                style.BorderWidth = new C1Thickness();
                style.JustifyContent = C1StyleJustifyContent.FlexEnd;
            }
        }

        /// <inheritdoc/>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            if (cellType == GridCellType.Cell)
            {
                // The index is captured at render time so that OnLoadMoreItems can check whether
                // the row has moved since.
                int index = Index;
                return builder =>
                {
                    builder.OpenComponent<GridIncrementalLoadingCell>(0);
                    builder.AddAttribute(1, nameof(GridIncrementalLoadingCell.IsLoading), IsLoading);
                    builder.CloseComponent();

                    // Runs on every render of the cell; the checks in OnLoadMoreItems decide
                    // whether a load actually starts.
                    OnLoadMoreItems(index);
                };
            }
            return base.GetCellContentRenderFragment(cellType, column);
        }

        private async void OnLoadMoreItems(int renderedIndex)
        {
            // leave the render pass that asked for the cell before changing the rows
            await Task.Yield();
            // While a load is running, the extra render it triggers through the IsLoading setter
            // does not start a second load.
            if (IsLoading || Grid == null)
            {
                return;
            }
            // a cell made for the row's former place (before the loaded rows pushed it down) does not load more
            if (renderedIndex != Index)
            {
                return;
            }
            // With no items left to load, the row hides itself instead.
            if (Grid.DataCollection.CanLoadMoreItems())
            {
                try
                {
                    IsLoading = true;
                    await Grid.DataCollection.LoadMoreItemsAsync();
                }
                catch
                {
                }
                finally
                {
                    // Loading failures are dropped, and the flag is reset in every case, which
                    // redraws the cell.
                    IsLoading = false;
                }
            }
            else
            {
                IsVisible = false;
            }
        }

        internal override bool IsDataRow()
        {
            return false;
        }
    }
}
