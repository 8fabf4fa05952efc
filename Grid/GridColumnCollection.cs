/*
 * Holds the columns attached to a grid, finds a column by name or binding, and works out default,
 * minimum and maximum column widths. A size set on the collection itself wins. Otherwise, when
 * this collection is the grid's own Columns, the grid's column values apply, and any other
 * collection falls back to the row header width, zero or infinity. The grid is held weakly, so
 * Grid can be null. Loading a column links it back to this collection, and unloading removes that
 * link.
 */
using C1.DataCollection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#nullable enable
namespace C1.Blazor.Grid
{
    /// <summary>
    /// Defines a collection of <see cref="GridColumn"/> objects that are currently attached to <see cref="FlexGrid"/>.
    /// </summary>
    public class GridColumnCollection : GridRowColCollection<GridColumn>
    {
        /// <summary>
        /// A weak reference does not keep the grid alive, so every width getter below has to allow
        /// for Grid being null.
        /// </summary>
        private WeakReference<FlexGrid> _gridReference;

        internal GridColumnCollection(FlexGrid grid)
        {
            _gridReference = new WeakReference<FlexGrid>(grid);
        }

        internal FlexGrid Grid
        {
            get
            {
                FlexGrid? grid = null;
                _gridReference.TryGetTarget(out grid);
                // Returns null once the grid has been collected, even though the type is
                // non-nullable.
                return grid!;
            }
        }

        /// <summary>
        /// Gets a column by using its assigned name as an index.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns>The requested column, or null if no such column exists.</returns>
        public GridColumn? this[string columnName]
        {
            get
            {
                var index = IndexOf(columnName);
                // The lookup goes through IndexOf, so it matches ColumnName or Binding without
                // regard to case, and returns null when neither matches.
                return index >= 0 ? this[index] : null;
            }
        }

        internal override void OnItemLoaded(GridColumn column)
        {
            // The back-link is set before base processing on load, and on unload it is cleared
            // only after base processing.
            column.Columns = this;
            base.OnItemLoaded(column);
        }

        internal override void OnItemUnloaded(GridColumn column)
        {
            base.OnItemUnloaded(column);
            // Clears the column's data type before it is detached from this collection.
            column.InvalidateDataType();
            column.Columns = null!;
        }

        public int IndexOf(string colName)
        {
            for (int i = 0; i < Count; i++)
            {
                // Each column is checked by name and then by binding, and the first column that
                // matches either one wins. For example, "price" returns index 2 if column 2's
                // Binding is "Price", even when a later column is named "Price".
                if (String.Equals(colName, this[i].ColumnName, StringComparison.OrdinalIgnoreCase))
                    return i;
                if (String.Equals(colName, this[i].Binding, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        protected override IDataCollection<GridColumn> DataCollection
            => new ObservableCollection<GridColumn>().AsDataCollection();

        /// <summary>
        /// Example: DefaultSize is null and this is the grid's Columns, so the result is the grid's
        /// ActualDefaultColumnWidth. If this is a different collection, the result is the row
        /// header width. If the grid is gone, the result is GridColumn.DEFAULT_COLUMN_WIDTH.
        /// </summary>
        internal GridLength ActualDefaultSize
            => (DefaultSize == null)
                ? (this.Grid == null || this != this.Grid.Columns
                        ? this.Grid?.ActualDefaultRowHeaderColumnWidth ?? new GridLength(GridColumn.DEFAULT_COLUMN_WIDTH)
                        : this.Grid.ActualDefaultColumnWidth)
                : DefaultSize.GetValueOrDefault();

        internal double ActualMinWidth
        {
            get
            {
                // A negative MinSize means it is unset, so the grid or the fallback decides.
                if (MinSize >= 0)
                    return MinSize;
                else if (this.Grid == null || this != this.Grid.Columns)
                    return 0;
                else
                    return this.Grid.ActualMinColumnWidth;
            }
        }

        internal double ActualMaxWidth
        {
            get
            {
                // A negative MaxSize means it is unset, and other collections are then left
                // unbounded.
                if (MaxSize >= 0)
                    return MaxSize;
                else if (this.Grid == null || this != this.Grid.Columns)
                    return double.PositiveInfinity;
                else
                    return this.Grid.ActualMaxColumnWidth;
            }
        }

    }
}
