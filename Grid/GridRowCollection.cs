/*
 * Holds a grid's rows in a list-backed collection and works out their effective sizes. Each size
 * falls back in turn from this collection's own setting to the grid's setting to a fixed constant.
 * Rows are linked to this collection when loaded and unlinked when unloaded.
 */
using C1.DataCollection;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Defines a collection of <see cref="GridRow"/> objects attached to a <see cref="FlexGrid"/>
    /// (its column header rows, column footer rows or content rows).
    /// </summary>
    public class GridRowCollection : GridRowColCollection<GridRow>
    {
        internal GridRowCollection(FlexGrid grid)
        {
            Grid = grid;
        }

        internal FlexGrid Grid { get; private set; }

        /// <inheritdoc/>
        protected override IDataCollection<GridRow> DataCollection => new ListDataCollection<GridRow>();

        /// <summary>
        /// DefaultSize wins when set. Otherwise the column header collection takes the grid's
        /// header row height and any other collection takes its normal row height. With no grid,
        /// the comparison is false and the constant is used.
        /// </summary>
        internal GridLength ActualDefaultSize
            => DefaultSize ?? (Grid != null && this == Grid.ColumnHeaderRows
                                  ? Grid.ActualDefaultColumnHeaderRowHeight
                                  : Grid?.ActualDefaultRowHeight ?? new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT));

        internal GridLength ActualDefaultGroupSize
            => DefaultSize ?? Grid?.ActualDefaultGroupRowHeight ?? new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        /// <summary>
        /// A negative MinSize counts as unset: for example, -1 with no grid gives 0.
        /// </summary>
        internal double ActualMinSize => MinSize >= 0 ? MinSize : Grid?.ActualMinRowHeight ?? 0;

        /// <summary>
        /// A negative MaxSize counts as unset, so it falls back to the grid's maximum, or to no
        /// upper limit when there is no grid.
        /// </summary>
        internal double ActualMaxSize => MaxSize >= 0 ? MaxSize : Grid?.ActualMaxRowHeight ?? double.PositiveInfinity;

        internal override void OnItemLoaded(GridRow row)
        {
            base.OnItemLoaded(row);
            // Links the loaded row to this collection.
            row.Attach(this);
        }

        internal override void OnItemUnloaded(GridRow row)
        {
            base.OnItemUnloaded(row);
            // Passing null detaches the row from this collection.
            row.Attach(null);
        }
    }
}
