/*
 * A grid column that shows each row's value as a C1CheckBox and shows its header as a three-state
 * box that summarises the whole column. Row values come from the base column. The header value is
 * worked out from every data item, and grouped collections are flattened recursively to reach
 * them. Every change passes through OnCellChecked, which first raises the cancellable CellChecked
 * event. A header change then writes the new state to all items and refreshes the grid. A row
 * change selects the cell, starts editing, waits for the editor and commits the value through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Grid
{
    internal class GridCheckBoxColumn : GridColumn
    {
        #region Constructors
        public GridCheckBoxColumn()
        {
            HeaderHorizontalAlignment = Core.HorizontalAlignmentEx.Center;
            HorizontalAlignment = Core.HorizontalAlignmentEx.Center;
        }
        #endregion Constructors

        #region Events
        public event EventHandler<GridCellCheckedEventArgs> CellChecked;
        #endregion Events

        #region Overrides

        /// <inheritdoc />
        protected internal override GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range, GridRow row)
        {
            if (cellType == GridCellType.ColumnHeader)
            {
                // The header checkbox is merged down through all header rows. If the header area
                // starts at row 0 and has three rows, it becomes one cell covering rows 0 to 2 of
                // this column.
                return new GridCellRange(Grid.ColumnHeaders.DisplayRange.Row, range.Column, Grid.ColumnHeaders.DisplayRange.RowsCount - 1, range.Column2);
            }
            return base.GetMergedRange(cellType, range, row);
        }

        /// <inheritdoc />
        protected internal override void PrepareCellStyle(GridCellType cellType, GridRow row, C1Style style, C1Thickness internalBorders)
        {
            // TopLeft cells also use the header alignment. Every other cell type uses the column's
            // own alignment.
            if (cellType == GridCellType.ColumnHeader || cellType == GridCellType.TopLeft)
            {
                style.JustifyContent = HeaderHorizontalAlignment.ToJustifyContent();
            }
            else
            {
                style.JustifyContent = HorizontalAlignment.ToJustifyContent();
            }
        }

        /// <inheritdoc />
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridRow row)
        {
            return (builder) =>
            {
                builder.OpenComponent<C1CheckBox>(0);
                // The value is read as a nullable bool so that the header's null (mixed) state can
                // reach the checkbox.
                bool? isChecked = Grid.GetCellDisplayValue<bool?>(cellType, row, this);
                builder.AddAttribute(1, "IsChecked", isChecked);
                // The callback captures the cell type and the row index as they are when the cell
                // renders.
                builder.AddAttribute(2, "IsCheckedChanged", EventCallback.Factory.Create<bool?>(Grid, e => { OnIsCheckedChanged(cellType, row.Index, e); }));
                builder.AddAttribute(3, "IsReadOnly", ActualIsReadOnly);
                builder.CloseComponent();
            };
        }

        private void OnIsCheckedChanged(GridCellType cellType, int index, bool? value)
        {
            // Changes reported for a negative row index are dropped.
            if (index >= 0)
            {
                OnCellChecked(cellType, new GridCellRange(index, Index), value);
            }
        }

        /// <inheritdoc />
        public override object GetCellValue(GridCellType cellType, GridRow row)
        {
            if (cellType == GridCellType.ColumnHeader)
            {
                //handle column header
                var dataItems = GetDataItems(Grid.DataCollection);
                // A missing or empty collection yields false.
                if (dataItems != null && dataItems.Any())
                {
                    // The header is true only if every item holds true, and false only if every
                    // item holds false. Otherwise it is null. For the items true, true, false,
                    // both All checks fail, so the result is null.
                    if (dataItems.All(dataItem => Equals(true, GetCellValue(dataItem))))
                        return true;
                    if (dataItems.All(dataItem => Equals(false, GetCellValue(dataItem))))
                        return false;
                    return null;
                }
                return false;
            }
            else
            {
                return base.GetCellValue(cellType, row);
            }
        }

        /// <inheritdoc />
        public override void SetCellValue(GridCellType cellType, GridRow row, object value)
        {
            // Values that are not bool become false. They go through the same event-and-edit path
            // as a click, not a direct write.
            OnCellChecked(cellType, new GridCellRange(row.Index, Index), (value as bool?) ?? false);
        }

        private async void OnCheckBoxChecked(object sender, EventArgs e)
        {
            var checkbox = sender as C1CheckBox;
            bool? isChecked = checkbox.IsChecked;
            // The Tag encodes position: a non-negative Tag is a row index, and a negative Tag
            // marks the header. Tag -1 gives index 0, and Tag -3 gives index 2.
            GridCellType cellType = (int)checkbox.Tag >= 0 ? GridCellType.Cell : GridCellType.ColumnHeader;
            int index = (cellType == GridCellType.Cell) ? (int)checkbox.Tag : (-(int)checkbox.Tag) - 1;
            OnCellChecked(cellType, new GridCellRange(index, Index), isChecked);
        }

        private async void OnCellChecked(GridCellType cellType, GridCellRange range, bool? isChecked)
        {
            GridCellCheckedEventArgs e = new GridCellCheckedEventArgs(true, cellType, range, isChecked);
            OnCellChecked(e);
            // Handlers can veto the change by setting Cancel. In that case nothing is written.
            if (!e.Cancel)
            {
                if (cellType == GridCellType.ColumnHeader)
                {
                    // A null (indeterminate) header state changes nothing. Any pending edit must
                    // commit first, and if it does not, no items are touched.
                    if (isChecked.HasValue && Grid.FinishEditing(cancel: false) && Grid.DataCollection != null)
                    {
                        var dataItems = GetDataItems(Grid.DataCollection);
                        foreach (var dataItem in dataItems)
                        {
                            // Writes go straight to the items, and a single Refresh afterwards
                            // updates the view.
                            SetCellValue(dataItem, isChecked);
                        }
                        Grid.Refresh();
                    }
                }
                else if (cellType == GridCellType.Cell)
                {
                    // The cell is selected before editing starts, so the edit opens on the clicked
                    // cell.
                    Grid.Select(range, false);
                    if (await Grid.StartEditingAsync(range.Row, range.Column, false))
                    {
                        // the editor is created when the cell renders; the new state is then stored
                        await Grid.EditorCreated;
                        C1CheckBox checkbox = Grid.ActiveEditor as C1CheckBox;
                        if (checkbox != null)
                        {
                            checkbox.IsChecked = isChecked;
                            Grid.FinishEditing(false);
                        }
                    }
                }
            }
        }

        private IEnumerable<object> GetDataItems(IDataCollection<object> collection)
        {
            // The recursion goes as deep as the number of group descriptions, so leaf items are
            // reached even when groups are nested.
            return GetDataItems(collection, collection.GetGroupDescriptions().Count, 0);
        }

        private IEnumerable<object> GetDataItems(IDataCollection<object> collection, int groupsCount, int level)
        {
            // At the deepest level the elements are data items. Above it, each element is a group
            // that is walked one level down. With two group descriptions, level 0 yields groups,
            // level 1 yields subgroups and level 2 yields items.
            if (groupsCount == level)
            {
                foreach (var item in collection)
                {
                    yield return item;
                }
            }
            else
            {
                foreach (IDataCollectionGroup<object, object> group in collection)
                {
                    foreach (var item in GetDataItems(group, groupsCount, level + 1))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Raise the CellChecked event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCellChecked(GridCellCheckedEventArgs e)
        {
            // Raised before any value is written, so subscribers see the proposed state and can
            // still cancel.
            CellChecked?.Invoke(this, e);
        }
        #endregion Handlers
    }

    /// <summary>
    /// Event data for a checkbox change. It carries the proposed state, where null means
    /// indeterminate, together with the cell range.
    /// </summary>
    internal class GridCellCheckedEventArgs : GridCellRangeEventArgs
    {
        internal GridCellCheckedEventArgs(bool cancellable, GridCellType cellType, GridCellRange range, bool? isChecked) :
          base(cancellable, cellType, range)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; private set; }
    }
}
