using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a GridControl data adapter. 
    /// </summary>
    public class GridControlAdapter
    {
        private C1GridControl _grid;
        private ColumnInfo _defaultColumnInfo;
        private RowInfo _defaultRowInfo;

        internal static double DEFAULT_COLUMN_WIDTH = 150;
        internal const double DEFAULT_ROW_HEIGHT = 41;
        internal const double DEFAULT_ROW_MINHEIGHT = 0;
        internal const double DEFAULT_ROW_MAXHEIGHT = double.PositiveInfinity;

        internal const double DEFAULT_COLUMN_MINWIDTH = 0;
        internal const double DEFAULT_COLUMN_MAXWIDTH = double.PositiveInfinity;

        /// <summary>
        /// Three parallel lists per axis, indexed by row: cached RowInfo, desired heights and
        /// render heights. Every insert, remove, move and clear touches all three so the indexes
        /// stay aligned.
        /// </summary>
        private C1LengthList _rowsDesiredSizes;
        private C1LengthList _rowsRenderSizes;
        private C1DynamicList<RowInfo> _rows;

        /// <summary>
        /// Same three parallel lists for columns, kept aligned in the same way.
        /// </summary>
        private C1LengthList _columnsDesiredSizes;
        private C1LengthList _columnsRenderSizes;
        private C1DynamicList<ColumnInfo> _columns;

        /// <summary>
        /// Initializes a new instance of <see cref="GridControlAdapter"/> class.
        /// </summary>
        protected internal GridControlAdapter()
        {
            // No grid is attached yet, so the lists start empty. The Grid setter's reset
            // notifications rebuild them.
            InvalidateAllColumns();
            InvalidateAllRows();
        }

        /// <summary>
        /// Gets the <see cref="C1GridControl"/> associated with this controller.
        /// </summary>
        public C1GridControl Grid
        {
            get { return _grid; }
            internal set
            {
                // _grid must be set before the reset notifications, because the invalidation
                // methods build empty lists while Grid is null. Both Changing notifications are
                // raised before either Changed notification.
                _grid = value;

                OnRowsChanging(GridControlAdapterNotifyChange.CreateResetChange());
                OnColumnsChanging(GridControlAdapterNotifyChange.CreateResetChange());
                OnRowsChanged(GridControlAdapterNotifyChange.CreateResetChange());
                OnColumnsChanged(GridControlAdapterNotifyChange.CreateResetChange());
            }
        }

        /// <summary>
        /// Determines if this adapter contains the specified adapter.
        /// Used by <see cref="C1GridControl"/> to find specific adapters.
        /// </summary>
        /// <param name="adapter">The adapter to find in the adapter chain.</param>
        /// <returns>True if this adapter contains the specified adapter, false - otherwise.</returns>
        protected internal virtual bool Contains(GridControlAdapter adapter)
        {
            // The base adapter contains only itself. Overrides can also report adapters they hold,
            // so the grid can locate them.
            return this == adapter;
        }

        internal GridControlRange FullRange
        {
            get { return new GridControlRange(0, 0, RowsCount, ColumnsCount); }
        }

        /// <summary>
        /// Gets the number of columns in this adapter.
        /// </summary>
        public virtual int ColumnsCount
        {
            get { return 10000; }
        }

        /// <summary>
        /// Gets the number of rows in this adapter.
        /// </summary>
        public virtual int RowsCount
        {
            get { return 10000; }
        }

        /// <summary>
        /// Gets the range navigable by C1GridControl - cell editing, cursor navigation.
        /// </summary>
        public virtual GridControlRange NavigableRange
        {
            get { return new GridControlRange(0, 0, RowsCount, ColumnsCount); }
        }

        /// <summary>
        /// The end is exclusive, so row + rowsCount may equal RowsCount. Negative starts are not
        /// checked.
        /// </summary>
        internal bool IsValidRange(GridControlRange range)
        {
            return range.Row + range.RowsCount <= RowsCount && range.Column + range.ColumnsCount <= ColumnsCount;
        }

        /// <summary>
        /// Gets the information about the default column in this adapter.
        /// </summary>
        public ColumnInfo DefaultColumn
        {
            get
            {
                if (_defaultColumnInfo == null)
                {
                    _defaultColumnInfo = GetDefaultColumn();
                    _defaultColumnInfo = new ColumnInfo(_defaultColumnInfo.Width.IsAbsolute ? _defaultColumnInfo.Width : new GridLength(DEFAULT_COLUMN_WIDTH),
                        _defaultColumnInfo.MinWidth, _defaultColumnInfo.MaxWidth, true);
                }
                return _defaultColumnInfo;
            }
        }

        /// <summary>
        /// Gets the information about the default row in this adapter.
        /// </summary>
        public RowInfo DefaultRow
        {
            get
            {
                // Cached like DefaultColumn; a non-absolute height becomes DEFAULT_ROW_HEIGHT.
                if (_defaultRowInfo == null)
                {
                    _defaultRowInfo = GetDefaultRow();
                    _defaultRowInfo = new RowInfo(_defaultRowInfo.Height.IsAbsolute ? _defaultRowInfo.Height : new GridLength(DEFAULT_ROW_HEIGHT),
                        _defaultRowInfo.MinHeight, _defaultRowInfo.MaxHeight, true);
                }
                return _defaultRowInfo;
            }
        }

        /// <summary>
        /// Gets the information about the default column in this adapter.
        /// </summary>
        public virtual ColumnInfo GetDefaultColumn()
        {
            return new ColumnInfo(new GridLength(DEFAULT_COLUMN_WIDTH), DEFAULT_COLUMN_MINWIDTH, DEFAULT_COLUMN_MAXWIDTH, true);
        }

        /// <summary>
        /// Gets the information about the default row in this adapter.
        /// </summary>
        public virtual RowInfo GetDefaultRow()
        {
            return new RowInfo(new GridLength(DEFAULT_ROW_HEIGHT), DEFAULT_ROW_MINHEIGHT, DEFAULT_ROW_MAXHEIGHT, true);
        }

        /// <summary>
        /// Gets the information about the column.
        /// </summary>
        /// <param name="column">The column index to get information about.</param>
        /// <returns>The column width.</returns>
        protected internal virtual ColumnInfo GetColumnInfo(int column)
        {
            return DefaultColumn;
        }

        /// <summary>
        /// Gets the information about the row.
        /// </summary>
        /// <param name="row">The row index to get information about.</param>
        /// <returns>The row width.</returns>
        protected internal virtual RowInfo GetRowInfo(int row)
        {
            return DefaultRow;
        }

        /// <summary>
        /// Gets the range with merged cells included.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns>The range with merged cells included.</returns>
        protected internal virtual GridControlRange GetMergedRange(GridControlRange range)
        {
            return range;
        }

        /// <summary>
        /// Determines if the column width is settable and fixed (e.g., not auto-sized),
        /// </summary>
        /// <param name="row">The row withing the column range should be checked..</param>
        /// <param name="column">The column of the column to be checked.</param>
        /// <returns>True if column is settable and fixed, false - otherwise.</returns>
        protected internal virtual bool CanSetColumnWidth(int row, int column)
        {
            return false;
        }

        /// <summary>
        /// Sets the specified column width.
        /// </summary>
        /// <param name="column">The column to set width to.</param>
        /// <param name="width">The column width.</param>
        protected internal virtual void SetColumnWidth(int column, double width)
        {
            // The base implementation stores nothing. It only raises a Dimension change for that
            // column, which drops the column's cached info and sizes.
            OnColumnsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(column, 1));
        }

        /// <summary>
        /// Determines if the row height is settable and fixed (e.g., not auto-sized),
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column withing the row range should be checked..</param>
        /// <returns>True if row is settable and fixed, false - otherwise.</returns>
        protected internal virtual bool CanSetRowHeight(int row, int column)
        {
            return false;
        }

        /// <summary>
        /// Sets the specified row height.
        /// </summary>
        /// <param name="row">The row to set height to.</param>
        /// <param name="height">The row height.</param>
        protected internal virtual void SetRowHeight(int row, double height)
        {
            // Same as SetColumnWidth, for a single row.
            OnRowsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(row, 1));
        }

        /// <summary>
        /// Determines if the adapter should calculate the desired size of the specified cells range.
        /// </summary>
        /// <param name="range">The range of cells.</param>
        /// <returns>True if desired size should be calculated, false - otherwise.</returns>
        protected internal virtual bool SaveDesiredCellSize(GridControlRange range)
        {
            return false;
        }

        /// <summary>
        /// Materializes the column info on first access and caches it in _columns. The cached
        /// instance is dropped by range invalidation, visibility and dimension changes, and resets,
        /// so the next access rebuilds it from GetColumnInfo.
        /// </summary>
        internal ColumnInfo GetActualColumnInfo(int column)
        {
            var ci = _columns[column];
            if (ci == null)
            {
                ci = GetColumnInfo(column);
                _columns[column] = ci;
                _columnsDesiredSizes[column] = ci.DesiredWidth;
                // The grid is notified only when SetItem returns non-zero.
                if (_columnsRenderSizes.SetItem(column, ci.RenderWidth) != 0)
                {
                    Grid.OnColumnWidthChanged(column, 1);
                }
            }
            return ci;
        }

        /// <summary>
        /// Row counterpart of GetActualColumnInfo, with the same caching and notification rule.
        /// </summary>
        internal RowInfo GetActualRowInfo(int row)
        {
            var ri = _rows[row];
            if (ri == null)
            {
                ri = GetRowInfo(row);
                _rows[row] = ri;
                _rowsDesiredSizes[row] = ri.DesiredHeight;
                if (_rowsRenderSizes.SetItem(row, ri.RenderHeight) != 0)
                {
                    Grid.OnRowHeightChanged(row, 1);
                }
            }
            return ri;
        }

        /// <summary>
        /// Gets the column offset.
        /// </summary>
        /// <param name="column">The column index.</param>
        /// <returns>The total column width in column range [0, <paramref name="column"/>).</returns>
        public double GetColumnOffset(int column)
        {
            return GetColumnOffset(0, column);
        }

        /// <summary>
        /// Gets the column offset.
        /// </summary>
        /// <param name="fromColumn">The left bound of the column range.</param>
        /// <param name="toColumn">The right bound of the column range.</param>
        /// <returns>The total column width in column range [<paramref name="fromColumn"/>, <paramref name="toColumn"/>).</returns>
        public double GetColumnOffset(int fromColumn, int toColumn)
        {
            // Offsets are running totals, so a range width is the difference of two. With
            // 150-pixel columns, [2, 5) spans 750 − 300 = 450.
            return _columnsRenderSizes.GetOffset(toColumn) - _columnsRenderSizes.GetOffset(fromColumn);
        }

        /// <summary>
        /// Gets the row offset.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <returns>The total row height in column range [0, <paramref name="row"/>).</returns>
        public double GetRowOffset(int row)
        {
            return GetRowOffset(0, row);
        }

        /// <summary>
        /// Gets the column offset.
        /// </summary>
        /// <param name="fromRow">The top bound of the row range.</param>
        /// <param name="toRow">The bottom bound of the row range.</param>
        /// <returns>The total row height in row range [<paramref name="fromRow"/>, <paramref name="toRow"/>).</returns>
        public double GetRowOffset(int fromRow, int toRow)
        {
            return _rowsRenderSizes.GetOffset(toRow) - _rowsRenderSizes.GetOffset(fromRow);
        }

        /// <summary>
        /// A null range means the full adapter range, and an empty range gives a zero size. Both
        /// differences are floored at 0.
        /// </summary>
        internal C1Size GetDesiredExtentSize(GridControlRange range = null)
        {
            if (range != null && range.IsEmpty)
            {
                return new C1Size();
            }

            range = range ?? FullRange;

            int fromC = range.Column;
            int toC = range.Column + range.ColumnsCount;
            int fromR = range.Row;
            int toR = range.Row + range.RowsCount;

            return new C1Size(Math.Max(0, _columnsDesiredSizes.GetOffset(toC) - _columnsDesiredSizes.GetOffset(fromC)),
                Math.Max(0, _rowsDesiredSizes.GetOffset(toR) - _rowsDesiredSizes.GetOffset(fromR)));
        }

        internal double GetExtentWidth(GridControlRange range)
        {
            return GetColumnOffset(range.Column, range.Column + range.ColumnsCount);
        }

        internal double GetExtentHeight(GridControlRange range)
        {
            return GetRowOffset(range.Row, range.Row + range.RowsCount);
        }

        internal C1Size GetExtentSize(GridControlRange range)
        {
            return new C1Size(GetExtentWidth(range), GetExtentHeight(range));
        }

        /// <summary>
        /// Only a cell covering a single column (or single row) feeds that column's (or row's)
        /// measured size, since a wider cell's size cannot be given to one of them. Columns and
        /// rows not yet materialized are skipped by the null checks.
        /// </summary>
        internal void SaveDesiredCellSize(GridControlRange range, C1Size desiredSize)
        {
            if (SaveDesiredCellSize(range))
            {
                if (range.IsSingleColumn)
                {
                    var ci = _columns[range.Column];
                    if (ci?.SaveDesiredWidth(desiredSize.Width) == true)
                    {
                        _columnsDesiredSizes.SetItem(range.Column, ci.DesiredWidth);
                        _columnsRenderSizes.SetItem(range.Column, ci.RenderWidth);
                        Grid.OnColumnWidthChanged(range.Column, 1);
                    }
                }
                if (range.IsSingleRow)
                {
                    var ri = _rows[range.Row];
                    if (ri?.SaveDesiredHeight(desiredSize.Height) == true)
                    {
                        _rowsDesiredSizes.SetItem(range.Row, ri.DesiredHeight);
                        _rowsRenderSizes.SetItem(range.Row, ri.RenderHeight);
                        Grid.OnRowHeightChanged(range.Row, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the column width.
        /// </summary>
        /// <param name="column">The column index.</param>
        /// <returns>The column width.</returns>
        public double GetColumnRenderWidth(int column)
        {
            return _columnsRenderSizes[column];
        }

        /// <summary>
        /// Gets the row height.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <returns>The row height.</returns>
        public double GetRowRenderHeight(int row)
        {
            return _rowsRenderSizes[row];
        }

        internal C1Rect GetCellPosition(GridControlRange displayRange, GridControlRange range)
        {
            // Left and top are measured from the start of displayRange, not from the whole grid.
            // Width and height sum the render sizes of every covered column and row.
            double left = GetColumnOffset(displayRange.Column, range.Column);
            double top = GetRowOffset(displayRange.Row, range.Row);
            double width = range.Columns.Sum(i => GetColumnRenderWidth(i));
            double height = range.Rows.Sum(i => GetRowRenderHeight(i));
            return new C1Rect(left, top, width, height);
        }

        /// <summary>
        /// Maps a vertical position, measured from the top of displayRange, to a row index inside
        /// it. The start index is only a guess from the default row height, clamped to the range.
        /// The walk that follows uses real heights, so the result does not depend on the guess
        /// being right. With floor true, the row containing the position is returned. With floor
        /// false, the index just after the row that reaches the position is returned, usable as an
        /// exclusive end. Example: 41-pixel rows starting at 0 and position 100 give 2 with floor
        /// and 3 without.
        /// </summary>
        internal int GetRowAtPosition(GridControlRange displayRange, double position, bool floor = true)
        {
            int displayRangeTo = displayRange.Row + displayRange.RowsCount;
            // Relies on DefaultRow always having an absolute height, which the DefaultRow getter
            // ensures.
            int estimatedIndex = MathEx.Between(displayRange.Row, displayRangeTo, (int)Math.Floor(position / DefaultRow.Height.Value));
            double estimatedLocation = GetRowOffset(displayRange.Row, estimatedIndex);
            if (position >= estimatedLocation)
            {
                for (int row = estimatedIndex; row < displayRangeTo; row++)
                {
                    double size = GetRowRenderHeight(row);
                    if (floor && (estimatedLocation + size) >= position)
                        return row;
                    estimatedLocation += size;
                    if (!floor && estimatedLocation >= position)
                        return row + 1;
                }
                // A position past the last row maps to the range end.
                return displayRangeTo;
            }
            else
            {
                for (int row = estimatedIndex; row > displayRange.Row; row--)
                {
                    double size = GetRowRenderHeight(row - 1);
                    if (!floor && (estimatedLocation - size) <= position)
                        return row;
                    estimatedLocation -= size;
                    if (floor && estimatedLocation <= position)
                        return row - 1;
                }
                // A position before the first row maps to the range start.
                return displayRange.Row;
            }
        }

        /// <summary>
        /// Same search as GetRowAtPosition, across columns, with the guess based on the default
        /// column width.
        /// </summary>
        internal int GetColumnAtPosition(GridControlRange displayRange, double position, bool floor)
        {
            int displayRangeTo = displayRange.Column + displayRange.ColumnsCount;
            int estimatedIndex = MathEx.Between(displayRange.Column, displayRangeTo, (int)Math.Floor(position / DefaultColumn.Width.Value));
            double estimatedLocation = GetColumnOffset(displayRange.Column, estimatedIndex);
            if (position >= estimatedLocation)
            {
                for (int column = estimatedIndex; column < displayRangeTo; column++)
                {
                    double size = GetColumnRenderWidth(column);
                    if (floor && (estimatedLocation + size) >= position)
                        return column;
                    estimatedLocation += size;
                    if (!floor && estimatedLocation >= position)
                        return column + 1;
                }
                return displayRangeTo;
            }
            else
            {
                for (int column = estimatedIndex; column > displayRange.Column; column--)
                {
                    double size = GetColumnRenderWidth(column - 1);
                    if (!floor && (estimatedLocation - size) <= position)
                        return column;
                    estimatedLocation -= size;
                    if (floor && estimatedLocation <= position)
                        return column - 1;
                }
                return displayRange.Column;
            }
        }

        /// <summary>
        /// Top and left edges round down to the cell they fall in, and bottom and right edges round
        /// up to an exclusive end, so partly visible cells at either edge are included. Ends are
        /// clamped to the display range. Example: 41-pixel rows from 0 and a viewport from 50 to
        /// 130 give rows 1 to 3, a count of 3.
        /// </summary>
        internal GridControlRange GetCellsInViewport(GridControlRange displayRange, C1Rect viewport)
        {
            int fromR = GetRowAtPosition(displayRange, viewport.Top, true);
            int toR = GetRowAtPosition(displayRange, viewport.Bottom, false);
            int fromC = GetColumnAtPosition(displayRange, viewport.Left, true);
            int toC = GetColumnAtPosition(displayRange, viewport.Right, false);
            return new GridControlRange(fromR, fromC, Math.Min(displayRange.Row + displayRange.RowsCount, toR) - fromR,
                Math.Min(displayRange.Column + displayRange.ColumnsCount, toC) - fromC);
        }

        /// <summary>
        /// Lazy: each row is materialized only when the caller reaches it. Hidden rows are still
        /// materialized but are not yielded.
        /// </summary>
        internal IEnumerable<(int, RowInfo)> EnumerateRows(int from, int count)
        {
            int to = from + count;
            for (int i = from; i < to; i++)
            {
                var ri = GetActualRowInfo(i);
                if (ri.IsVisible)
                    yield return (i, ri);
            }
        }

        internal IEnumerable<(int, ColumnInfo)> EnumerateColumns(int from, int count)
        {
            int to = from + count;
            for (int i = from; i < to; i++)
            {
                var ci = GetActualColumnInfo(i);
                if (ci.IsVisible)
                    yield return (i, ci);
            }
        }

        /// <summary>
        /// Sets the render widths of star columns from the grid's viewport width. Nothing runs
        /// unless some already materialized column is star-sized. Star columns inside the frozen
        /// area are not stretched: like every other visible column, their current render width is
        /// taken out of the viewport first.
        /// </summary>
        internal void ComputeStarColumns()
        {
            if (_columns.GetItems(true).Any(ci => ci.Item2.Width.IsStar))
            {
                double totalViewportWidth = Grid.ViewportWidth;
                var starColumns = new List<(int, ColumnInfo)>();
                int frozenColumns = GetFrozenColumns();
                
                // The scan stops once fixed widths use up the viewport. Star columns after that
                // point are not collected and keep their previous render width. Every column
                // visited here is materialized as a side effect.
                for (int column = 0; totalViewportWidth > 0 && column < ColumnsCount; column++)
                {
                    var ci = GetActualColumnInfo(column);
                    if (ci.IsVisible)
                    {
                        if (column >= frozenColumns && ci.Width.IsStar)
                        {
                            starColumns.Add((column, ci));
                        }
                        else
                        {
                            totalViewportWidth -= ci.RenderWidth;
                        }
                    }
                }

                if (starColumns.Count > 0)
                {
                    var sizes = CalculateStarColumnSizes(starColumns, totalViewportWidth);

                    // All star columns but the last are rounded to whole pixels. dx carries the
                    // rounding difference, and any clamping applied by SaveRenderWidth, forward to
                    // the last column, so the total still matches. Example: shares 100.4, 100.4
                    // and 100.2 become 100, 100 and 101.
                    double dx = 0;
                    for (int i = 0; i < starColumns.Count; i++)
                    {
                        var (column, ci) = starColumns[i];
                        // The last column is kept non-negative even when the carried difference is
                        // a large negative amount.
                        double size = (i == starColumns.Count - 1) ? Math.Max(0, sizes[i] + dx) : Math.Round(sizes[i]);
                        if (ci.SaveRenderWidth(size))
                        {
                            // The grid hears of a change only when the saved width actually
                            // changed and SetItem returns non-zero.
                            if (_columnsRenderSizes.SetItem(column, size) != 0)
                            {
                                Grid.OnColumnWidthChanged(column, 1);
                            }
                        }
                        dx += sizes[i] - ci.RenderWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the width left after fixed columns among star columns in proportion to their star
        /// values. It then keeps clamping each share to its column's minimum and maximum, handing
        /// any surplus or deficit to columns that still have room. For example, 300 across stars 1
        /// and 2 gives 100 and 200. If the second column's maximum is 150, it drops to 150 and the
        /// freed 50 goes to the first, giving 150 and 150. The result may sum to more or less than
        /// the width when every column hits a limit.
        /// </summary>
        private double[] CalculateStarColumnSizes(List<(int, ColumnInfo)> starColumns, double viewportWidth)
        {
            double starTotalValue = starColumns.Sum(p => p.Item2.Width.Value);
            // A negative remaining width is treated as zero, so star shares start at zero instead
            // of going negative.
            double starSize = Math.Max(0, viewportWidth) / starTotalValue;

            double[] sizes = starColumns.Select(sc => sc.Item2.Width.Value * starSize).ToArray();
            // Room to shrink is the share minus the minimum. When MinWidth is not finite, the
            // column's desired width serves as the minimum. A negative entry means the share is
            // below the minimum.
            double[] minAvailableSizes = starColumns.Select((sc, index) => sizes[index] - (sc.Item2.MinWidth.IsFinite() ? sc.Item2.MinWidth : sc.Item2.DesiredWidth)).ToArray();
            // Room to grow is the maximum minus the share. With an infinite maximum this stays
            // infinite, so such a column never caps.
            double[] maxAvailableSizes = starColumns.Select((sc, index) => sc.Item2.MaxWidth - sizes[index]).ToArray();
            double redundantSpace = 0;

            // Each pass first pushes every out-of-limit share back inside its bounds and records
            // the change in redundantSpace. A positive value is width to give away; a negative
            // value is width still owed. The pass then spreads that amount over the columns that
            // can still move in the needed direction. The loop ends when the balance is within
            // 0.001 or no column can absorb it.
            while (true)
            {
                for (int i = 0; i < minAvailableSizes.Length; i++)
                {
                    double avaiable = minAvailableSizes[i];
                    // A share below its minimum is raised to it, and the raise becomes a debt that
                    // other columns must give back. Example: 100 over stars 1 and 1, with a
                    // minimum of 80 on the first, gives 80; the 30 debt comes from the second,
                    // leaving 20.
                    if (avaiable < 0)
                    {
                        minAvailableSizes[i] = 0;
                        maxAvailableSizes[i] += avaiable;
                        sizes[i] -= avaiable;
                        redundantSpace += avaiable;
                    }
                }
                for (int i = 0; i < maxAvailableSizes.Length; i++)
                {
                    double available = maxAvailableSizes[i];
                    // A share above its maximum is cut to it, and the excess becomes width to give
                    // away.
                    if (available < 0)
                    {
                        maxAvailableSizes[i] = 0;
                        minAvailableSizes[i] += available;
                        sizes[i] += available;
                        redundantSpace -= available;
                    }
                }

                // The 0.001 tolerance stops the loop from chasing the floating-point residue that
                // proportional division leaves behind.
                if (redundantSpace > 0.001)
                {
                    // Only columns with room left to grow take part, weighted by their own star
                    // values. Shares can overshoot again here; the next pass clamps them.
                    var availableStarColumns = starColumns.Where((sc, i) => maxAvailableSizes[i] > 0.001).ToArray();
                    if (availableStarColumns.Length == 0)
                    {
                        break;
                    }

                    starTotalValue = availableStarColumns.Sum(p => p.Item2.Width.Value);
                    starSize = redundantSpace / starTotalValue;
                    for (int i = 0; i < availableStarColumns.Length; i++)
                    {
                        var availableStarColumn = availableStarColumns[i];
                        // IndexOf finds the original slot. Tuples compare by value and each holds
                        // a distinct column index, so the match is unique.
                        int index = starColumns.IndexOf(availableStarColumn);
                        double size = availableStarColumn.Item2.Width.Value * starSize;
                        sizes[index] += size;
                        minAvailableSizes[index] += size;
                        maxAvailableSizes[index] -= size;
                        redundantSpace -= size;
                    }
                }
                else if (redundantSpace < -0.001)
                {
                    // Mirror of the surplus case. redundantSpace is negative, so starSize and each
                    // size are negative and shares shrink, again only among columns still above
                    // their minimum.
                    var reducibleStarColumns = starColumns.Where((sc, i) => minAvailableSizes[i] > 0.001).ToArray();
                    if (reducibleStarColumns.Length == 0)
                    {
                        break;
                    }

                    starTotalValue = reducibleStarColumns.Sum(p => p.Item2.Width.Value);
                    starSize = redundantSpace / starTotalValue;
                    for (int i = 0; i < reducibleStarColumns.Length; i++)
                    {
                        var reducibleStarColumn = reducibleStarColumns[i];
                        int index = starColumns.IndexOf(reducibleStarColumn);
                        double size = reducibleStarColumn.Item2.Width.Value * starSize;
                        sizes[index] += size;
                        minAvailableSizes[index] += size;
                        maxAvailableSizes[index] -= size;
                        redundantSpace -= size;
                    }
                }
                else
                {
                    break;
                }
            }

            return sizes;
        }

        /// <summary>
        /// Zeros the saved render width of every materialized column. Absolute and auto columns
        /// ignore that value, so in effect only star columns fall back to their floor until star
        /// widths are computed again.
        /// </summary>
        private void ResetStarColumns()
        {
            foreach (var item in _columns.GetItems(true))
            {
                var ci = item.Item2;
                if (ci.SaveRenderWidth(0))
                {
                    if (_columnsRenderSizes.SetItem(item.Item1, ci.RenderWidth) != 0)
                    {
                        Grid.OnColumnWidthChanged(item.Item1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the number of frozen rows.
        /// </summary>
        /// <returns>The number of frozen rows.</returns>
        public virtual int GetFrozenRows()
        {
            return 0;
        }

        /// <summary>
        /// Gets the number of frozen bottom rows.
        /// </summary>
        /// <returns>The number of frozen bottom rows.</returns>
        public virtual int GetFrozenBottomRows()
        {
            return 0;
        }

        /// <summary>
        /// Gets the number of frozen columns.
        /// </summary>
        /// <returns>The number of frozen columns.</returns>
        public virtual int GetFrozenColumns()
        {
            return 0;
        }

        /// <summary>
        /// Determines if a top freezing separator must be shown (frozen rows count != 0).
        /// </summary>
        /// <returns>True if a top freezing separator is visible.</returns>
        public virtual bool IsTopFreezingSeparatorVisible()
        {
            return false;
        }

        /// <summary>
        /// Determines if a bottom freezing separator must be shown (frozen bottom rows count != 0).
        /// </summary>
        /// <returns>True if a bottom freezing separator is visible.</returns>
        public virtual bool IsBottomFreezingSeparatorVisible()
        {
            return false;
        }

        /// <summary>
        /// Determines if a left freezing separator must be shown (frozen columns count != 0).
        /// </summary>
        /// <returns>True if a left freezing separator is visible.</returns>
        public virtual bool IsLeftFreezingSeparatorVisible()
        {
            return false;
        }

        internal void OnFrozenRowsChanged()
        {
            Grid.OnFrozenColumnsOrRowsChanged();
        }

        internal void OnFrozenColumnsChanged()
        {
            // Frozen columns are left out of star sizing, so changing their count first resets
            // star widths.
            ResetStarColumns();
            Grid.OnFrozenColumnsOrRowsChanged();
        }

        /// <summary>
        /// Gets tooltip represented by the specified cell.
        /// </summary>
        /// <param name="range">The cells represented by tooltip.</param>
        /// <returns>The tooltip text represented by the specified cell.</returns>
        public virtual string GetCellTitle(GridControlRange range)
        {
            return null;
        }

        /// <summary>
        /// Gets the CSS classes assigned to the specified cells.
        /// </summary>
        /// <param name="range">The range to get CSS classes for.</param>
        /// <param name="internalBorders">The side of the borders adjacent to other cells.</param>
        /// <returns>The CSS classes.</returns>
        public virtual IEnumerable<string> GetCellCssClasses(GridControlRange range, C1Thickness internalBorders)
        {
            return GetBorderClasses(Grid.GridLinesVisibility, internalBorders).Concat(new[] { "flexgrid-cell" });
        }

        /// <summary>
        /// Exactly one gridline class is returned first. A remove class then follows for each side
        /// whose internalBorders value is 0.
        /// </summary>
        protected static IEnumerable<string> GetBorderClasses(GridLinesVisibility gridLinesVisibility, C1Thickness internalBorders)
        {
            bool v = gridLinesVisibility.HasFlag(GridLinesVisibility.Vertical);
            bool h = gridLinesVisibility.HasFlag(GridLinesVisibility.Horizontal);
            if (v && h) yield return "all-gridlines";
            else if (h) yield return "horizontal-gridlines";
            else if (v) yield return "vertical-gridlines";
            else yield return "none-gridlines";

            if (internalBorders.Left == 0) yield return "remove-left-border";
            if (internalBorders.Top == 0) yield return "remove-top-border";
            if (internalBorders.Right == 0) yield return "remove-right-border";
            if (internalBorders.Bottom == 0) yield return "remove-bottom-border";
        }

        /// <summary>
        /// Each visible gridline direction gets gridlinesWidth on its two sides: vertical lines on
        /// left and right, horizontal lines on top and bottom. The result is multiplied side by
        /// side by internalBorders. The negative half-width margin makes neighbouring cells
        /// overlap, so a shared line looks one width thick. Width 2 gives a border of 2 and a
        /// margin of −1.
        /// </summary>
        internal static void ApplyBorderStyle(C1Style style, GridLinesVisibility gridlinesVisibility, double gridlinesWidth, C1Thickness internalBorders)
        {
            bool v = gridlinesVisibility.HasFlag(GridLinesVisibility.Vertical);
            bool h = gridlinesVisibility.HasFlag(GridLinesVisibility.Horizontal);

            style.BorderWidth = ThicknessEx.Create(v ? gridlinesWidth : 0, h ? gridlinesWidth : 0, v ? gridlinesWidth : 0, h ? gridlinesWidth : 0).Multiply(internalBorders);
            style.Margin = new C1Thickness(-style.BorderWidth?.Left / 2 ?? 0, -style.BorderWidth?.Top / 2 ?? 0,
                -style.BorderWidth?.Right / 2 ?? 0, -style.BorderWidth?.Bottom / 2 ?? 0);
        }

        /// <summary>
        /// Base cell style first, then selection merged over it, then the hover tint. Hover is
        /// applied only when applySelection is true.
        /// </summary>
        internal void PrepareCellStyle(GridControlRange range, C1Style style, bool applySelection, C1Thickness internalBorders)
        {
            PrepareCellStyle(range, style, internalBorders);
            if(applySelection)
            {
                ApplySelectionState(range, style);
            }
            if (applySelection && IsMouseOverRange(range))
            {
                // the hovered cells are tinted whatever their background
                style["box-shadow"] = "inset 0 0 0 100vmax rgba(0, 0, 0, 0.06)";
            }
        }

        /// <summary>
        /// Applies visual style to the specified cells.
        /// </summary>
        /// <param name="range">The range of cells to be styled.</param>
        /// <param name="style">The style to apply.</param>
        /// <param name="internalBorders">The side of the borders adjacent to other cells.</param>
        public virtual void PrepareCellStyle(GridControlRange range, C1Style style, C1Thickness internalBorders)
        {
            style.Merge(Grid.ActualCellStyle);

            double gridlinesWidth = Grid.GridLinesWidth;
            // Only a width other than 1 writes inline border widths and margins. At width 1 the
            // style gets just the merged cell style and the border colour.
            if(gridlinesWidth != 1.0)
            {
                ApplyBorderStyle(style, Grid.GridLinesVisibility, gridlinesWidth, internalBorders);
            }
            style.BorderColor = Grid.GridLinesBrush;
        }

        /// <summary>
        /// Gets the <see cref="RenderFragment"/> that represents the contents of the specified cell.
        /// </summary>
        /// <param name="range">The range to get the cell fragment for.</param>
        /// <returns>Render fragment representing the contents of the specified cell.</returns>
        public virtual RenderFragment GetCellContentRenderFragment(GridControlRange range)
        {
            return null;
        }

        /// <summary>
        /// Gets the text representing the contents of the specified cell.
        /// </summary>
        /// <param name="range">The range to get the cell text for.</param>
        /// <returns>Text representing the content.</returns>
        public virtual string GetCellText(GridControlRange range)
        {
            return null;
        }

        /// <summary>
        /// Sets the value of the specified cells.
        /// </summary>
        /// <param name="range">The range to set the value to.</param>
        /// <param name="value">The value to set.</param>
        public virtual void SetCellValue(GridControlRange range, object value)
        {
        }

        /// <summary>
        /// Gets a value indicating if the specified cells support editing.
        /// </summary>
        /// <param name="range">The range to check for edit support.</param>
        /// <returns>True if the specified cells support editing, False - otherwise.</returns>
        public virtual bool AllowEditing(GridControlRange range)
        {
            return false;
        }

        internal RenderFragment GetCellEditorFragment(GridControlRange range)
        {
            return GetCellEditorFragment(range, OnCellEditorCreated);
        }

        /// <summary>
        /// Gets the editor for the specified cell.
        /// </summary>
        /// <param name="range">The range to get the editor for.</param>
        /// <param name="editorCreated">Delegate to be called when editor is created.</param>
        /// <returns>The editor to be sown above the specified cells.</returns>
        protected internal virtual RenderFragment GetCellEditorFragment(GridControlRange range, Action<ComponentBase> editorCreated)
        {
            return null;
        }

        /// <summary>
        /// Called when cell editor is created to perform initialization.
        /// </summary>
        /// <param name="editor">The cell editor.</param>
        protected internal virtual void OnCellEditorCreated(ComponentBase editor)
        {
            Grid.OnCellEditorCreated(editor);
        }

        /// <summary>
        /// Called when edit is ended - to perform cleaning.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="editor"></param>
        /// <param name="editCancelled"></param>
        public virtual void OnEditEnded(GridControlRange range, ComponentBase editor, bool editCancelled)
        {
        }

        /// <summary>
        /// Called when editing of a cell is about to begin.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnBeginningEdit(GridControlEditEventArgs e)
        {
            Grid.OnBeginningEdit(e);
        }

        /// <summary>
        /// Called when the cell is prepared for editing.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnPrepareCellForEdit(GridControlEditEventArgs e)
        {
            Grid.OnPrepareCellForEdit(e);
        }

        /// <summary>
        /// Called when editing of a cell is ending.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnCellEditEnding(GridControlEditEventArgs e)
        {
            Grid.OnCellEditEnding(e);
        }

        /// <summary>
        /// Called when editing of a cell has ended.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnCellEditEnded(GridControlEditEventArgs e)
        {
            Grid.OnCellEditEnded(e);
        }

        internal event EventHandler<GridControlAdapterNotifyChange> RowsChanging;
        internal event EventHandler<GridControlAdapterNotifyChange> RowsChanged;
        internal event EventHandler<GridControlAdapterNotifyChange> ColumnsChanging;
        internal event EventHandler<GridControlAdapterNotifyChange> ColumnsChanged;

        /// <summary>
        /// Called before rows collection changes.
        /// </summary>
        /// <param name="change">Changes</param>
        protected internal virtual void OnRowsChanging(GridControlAdapterNotifyChange change)
        {
            RowsChanging?.Invoke(this, change);
        }

        /// <summary>
        /// Called after rows collection changes.
        /// </summary>
        /// <param name="change">Changes</param>
        protected internal virtual void OnRowsChanged(GridControlAdapterNotifyChange change)
        {
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    ShiftRows(change.NewStartingIndex, change.NewItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    ShrinkRows(change.OldStartingIndex, change.OldItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    // A replace that keeps the count only drops cached sizes. A replace that
                    // changes the count is handled as a remove followed by an insert.
                    if (change.OldItemsCount == change.NewItemsCount)
                    {
                        InvalidateRows(change.OldStartingIndex, change.OldItemsCount);
                    }
                    else
                    {
                        ShrinkRows(change.OldStartingIndex, change.OldItemsCount);
                        ShiftRows(change.NewStartingIndex, change.NewItemsCount);
                    }
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    MoveRows(change.OldStartingIndex, change.NewStartingIndex, change.NewItemsCount);
                    break;
                // Reset rebuilds the lists but keeps the cached default row; only a Dimension
                // change with index -1 drops it.
                case GridControlAdapterNotifyChangeAction.Reset:
                    InvalidateAllRows();
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    UpdateRowsVisibility(change.NewStartingIndex, change.NewItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    // A starting index of -1 means all rows including the default. The cached
                    // default is cleared first, so the rebuilt lists use the new default height.
                    if (change.NewStartingIndex == -1)
                    {
                        _defaultRowInfo = null;
                        InvalidateAllRows();
                    }
                    else
                    {
                        InvalidateRows(change.NewStartingIndex, change.NewItemsCount);
                    }
                    break;
            }
            // Raised after the lists are adjusted, so handlers see sizes that match the new
            // layout.
            RowsChanged?.Invoke(this, change);
        }

        /// <summary>
        /// Called before columns collection changes.
        /// </summary>
        /// <param name="change">Changes</param>
        protected internal virtual void OnColumnsChanging(GridControlAdapterNotifyChange change)
        {
            ColumnsChanging?.Invoke(this, change);
        }

        /// <summary>
        /// Called after columns collection changes.
        /// </summary>
        /// <param name="change">Changes</param>
        protected internal virtual void OnColumnsChanged(GridControlAdapterNotifyChange change)
        {
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    ShiftColumns(change.NewStartingIndex, change.NewItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    ShrinkColumns(change.OldStartingIndex, change.OldItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Replace:
                    if (change.OldItemsCount == change.NewItemsCount)
                    {
                        InvalidateColumns(change.OldStartingIndex, change.OldItemsCount);
                    }
                    else
                    {
                        ShrinkColumns(change.OldStartingIndex, change.OldItemsCount);
                        ShiftColumns(change.NewStartingIndex, change.NewItemsCount);
                    }
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    MoveColumns(change.OldStartingIndex, change.NewStartingIndex, change.NewItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Reset:
                    InvalidateAllColumns();
                    break;
                case GridControlAdapterNotifyChangeAction.Visibility:
                    UpdateColumnsVisibility(change.NewStartingIndex, change.NewItemsCount);
                    break;
                case GridControlAdapterNotifyChangeAction.Dimension:
                    if (change.NewStartingIndex == -1)
                    {
                        _defaultColumnInfo = null;
                        InvalidateAllColumns();
                    }
                    else
                    {
                        InvalidateColumns(change.NewStartingIndex, change.NewItemsCount);
                    }
                    break;
            }
            ColumnsChanged?.Invoke(this, change);
        }

        private void ShiftRows(int startingIndex, int count)
        {
            // A count of zero or less changes nothing.
            if (count > 0)
            {
                _rows.InsertRange(startingIndex, count);
                _rowsDesiredSizes.InsertRange(startingIndex, count);
                _rowsRenderSizes.InsertRange(startingIndex, count);
            }
        }

        private void ShiftColumns(int startingIndex, int count)
        {
            if (count > 0)
            {
                _columns.InsertRange(startingIndex, count);
                _columnsDesiredSizes.InsertRange(startingIndex, count);
                _columnsRenderSizes.InsertRange(startingIndex, count);
            }
        }

        private void ShrinkRows(int startingIndex, int count)
        {
            if (count > 0)
            {
                _rows.RemoveRange(startingIndex, count);
                _rowsDesiredSizes.RemoveRange(startingIndex, count);
                _rowsRenderSizes.RemoveRange(startingIndex, count);
            }
        }

        private void ShrinkColumns(int startingIndex, int count)
        {
            if (count > 0)
            {
                _columns.RemoveRange(startingIndex, count);
                _columnsDesiredSizes.RemoveRange(startingIndex, count);
                _columnsRenderSizes.RemoveRange(startingIndex, count);
            }
        }

        private void MoveRows(int oldIndex, int newIndex, int itemsCount)
        {
            // Moving to the same index does nothing.
            if (oldIndex == newIndex)
            {
                return;
            }

            _rows.MoveRange(oldIndex, newIndex, itemsCount);
            _rowsDesiredSizes.MoveRange(oldIndex, newIndex, itemsCount);
            _rowsRenderSizes.MoveRange(oldIndex, newIndex, itemsCount);
        }

        private void MoveColumns(int oldIndex, int newIndex, int itemsCount)
        {
            if (oldIndex == newIndex)
            {
                return;
            }

            _columns.MoveRange(oldIndex, newIndex, itemsCount);
            _columnsDesiredSizes.MoveRange(oldIndex, newIndex, itemsCount);
            _columnsRenderSizes.MoveRange(oldIndex, newIndex, itemsCount);

            // Column moves also reset star widths. Rows have no such step because rows cannot be
            // star-sized.
            ResetStarColumns();
        }

        private void InvalidateAllRows()
        {
            if (Grid == null)
            {
                _rows = new C1DynamicList<RowInfo>(0, 1000);
                _rowsRenderSizes = new C1LengthList(0, 0, 1000);
                _rowsDesiredSizes = new C1LengthList(0, 0, 1000);
            }
            else
            {
                // With a grid attached, the lists are sized to RowsCount, and
                // DefaultRow.RenderHeight is passed as the initial size for entries that have not
                // been materialized.
                _rows = new C1DynamicList<RowInfo>(RowsCount, 1000);
                _rowsRenderSizes = new C1LengthList(RowsCount, DefaultRow.RenderHeight, 10);
                _rowsDesiredSizes = new C1LengthList(RowsCount, DefaultRow.RenderHeight, 10);
            }
        }

        private void InvalidateAllColumns()
        {
            if (Grid == null)
            {
                _columns = new C1DynamicList<ColumnInfo>(0, 1000);
                _columnsRenderSizes = new C1LengthList(0, 0, 1000);
                _columnsDesiredSizes = new C1LengthList(0, 0, 1000);
            }
            else
            {
                _columns = new C1DynamicList<ColumnInfo>(ColumnsCount, 1000);
                _columnsRenderSizes = new C1LengthList(ColumnsCount, DefaultColumn.RenderWidth, 10);
                _columnsDesiredSizes = new C1LengthList(ColumnsCount, DefaultColumn.RenderWidth, 10);
            }
        }

        private void InvalidateRows(int startingIndex, int count)
        {
            _rows.ClearRange(startingIndex, count);
            _rowsRenderSizes.ClearRange(startingIndex, count);
            _rowsDesiredSizes.ClearRange(startingIndex, count);
        }

        private void InvalidateColumns(int startingIndex, int count)
        {
            _columns.ClearRange(startingIndex, count);
            _columnsDesiredSizes.ClearRange(startingIndex, count);
            _columnsRenderSizes.ClearRange(startingIndex, count);
        }

        private void UpdateRowsVisibility(int startingIndex, int count)
        {
            // Sizes info stored in lists might set to 0 for the invisible rows.
            // When becoming visible the row size must be re-calculated
            // Just clear the size info for the row so that it will re-calculated later.
            _rows.ClearRange(startingIndex, count);
            _rowsDesiredSizes.ClearRange(startingIndex, count);
            _rowsRenderSizes.ClearRange(startingIndex, count);
            // The rows are refilled straight away rather than left empty, so the single
            // notification below already reflects the new heights.
            for (int i = startingIndex, to = startingIndex + count; i < to; i++)
            {
                var ri = GetRowInfo(i);
                _rows[i] = ri;
                _rowsDesiredSizes[i] = ri.DesiredHeight;
                _rowsRenderSizes[i] = ri.RenderHeight;
            }

            // One notification covers the whole refreshed range.
            Grid.OnRowHeightChanged(startingIndex, count);
        }

        private void UpdateColumnsVisibility(int startingIndex, int count)
        {
            // Sizes info stored in lists might set to 0 for the invisible columns.
            // When becoming visible the columnswidth must be re-calculated
            // Just clear the size info for the column so that it will re-calculated later.
            _columns.ClearRange(startingIndex, count);
            _columnsDesiredSizes.ClearRange(startingIndex, count);
            _columnsRenderSizes.ClearRange(startingIndex, count);
            for (int i = startingIndex, to = startingIndex + count; i < to; i++)
            {
                var ci = GetColumnInfo(i);
                _columns[i] = ci;
                _columnsDesiredSizes[i] = ci.DesiredWidth;
                _columnsRenderSizes[i] = ci.RenderWidth;
            }
            Grid.OnColumnWidthChanged(startingIndex, count);
        }

        /// <summary>
        /// Gets the number of times the specified cells are selected.
        /// </summary>
        /// <param name="range">The range of cells to check the selected times for.</param>
        /// <returns>The number of times the specified cells are selected.</returns>
        public virtual int GetSelectedTimes(GridControlRange range)
        {
            if (Grid.SelectedRanges == null)
            {
                return 0;
            }
            // Counts how many selected ranges overlap the range. A null range or no selection
            // gives 0.
            return range != null ? Grid.SelectedRanges.Count(r => r.Intersects(range)) : 0;
        }

        /// <summary>
        /// Gets the range that includes the specified one and all the logical cells.
        /// For example, for <see cref="C1GridControlAdapter"/>, logical cells represent merged/multi-span cells.
        /// </summary>
        /// <param name="range">The original range.</param>
        /// <returns>The range extended to include logical cells.</returns>
        public virtual GridControlRange GetSelectionRange(GridControlRange range)
        {
            return range;
        }

        /// <summary>
        /// Requests each range of selected cells be refreshed.
        /// </summary>
        /// <param name="ranges">The selected ranges. It is an argument rather than the <see cref="C1GridControl.SelectedRanges"/> because might be a copy. </param>
        public virtual void RefreshSelectedRanges(IReadOnlyList<GridControlRange> ranges)
        {
            foreach (var range in ranges)
            {
                Grid.Refresh(range, true);
            }
        }

        /// <summary>
        /// Determines if the selection is enabled.
        /// </summary>
        public virtual bool IsSelectionEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the it is possible to select more than one cell/row/column.
        /// </summary>
        public virtual bool IsMultipleSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if selection consisting of the multiple ranges (e.g. ctrl-clicked) is enabled.
        /// Useful for selecting logical cells (e.g. merged cells). By default, for C1GridControlAdapter,
        /// this property is set to true for that purpose.
        /// </summary>
        public virtual bool IsMultiRangeSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the selection units are cells.
        /// </summary>
        public virtual bool IsCellSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the selection units are rows.
        /// </summary>
        public virtual bool IsRowSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the selection units are columns.
        /// </summary>
        public virtual bool IsColumnSelection
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the mouse hover handling is enabled.
        /// </summary>
        public virtual bool IsMouseOverEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the logical range of the hovered cells.
        /// For example, GridControlAdapter might return the whole range of merged cells.
        /// </summary>
        /// <param name="hoverRow">The row of the physically hovered cell.</param>
        /// <param name="hoverColumn">The column of the physically hovered cell.</param>
        /// <returns>The range of the hovered cells.</returns>
        public virtual GridControlRange GetHoverRange(int hoverRow, int hoverColumn)
        {
            return new GridControlRange(hoverRow, hoverColumn);
        }

        /// <summary>
        /// Determines if the mouse is over the specified range taking into account the logical ranges if any.
        /// </summary>
        /// <param name="range">The range to check against the <see cref="C1GridControl.HoverRange"/> property.</param>
        /// <returns>True if the mouse is over the specified range, false - otherwise.</returns>
        protected internal virtual bool IsMouseOverRange(GridControlRange range)
        {
            return range.Intersects(Grid.HoverRange);
        }

        /// <summary>
        /// Raises the <see cref="C1GridControl.SelectionChanging"/> event.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnSelectionChanging(GridControlSelectionEventArgs e)
        {
            Grid.OnSelectionChanging(e);
        }

        /// <summary>
        /// Raises the <see cref="C1GridControl.SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnSelectionChanged(GridControlSelectionEventArgs e)
        {
            Grid.OnSelectionChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="C1GridControl.CursorChanging"/> event.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnCursorChanging(GridControlRangeEventArgs e)
        {
            Grid.OnCursorChanging(e);
        }

        /// <summary>
        /// Raises the <see cref="C1GridControl.CursorChanged"/> event.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected internal virtual void OnCursorChanged(GridControlRangeEventArgs e)
        {
            Grid.OnCursorChanged(e);
        }

        /// <summary>
        /// A selected cell under the cursor gets the cursor style instead of the selection style.
        /// Only selected cells off the cursor get the selected-times shading. Selected cells also
        /// allow text selection, with every vendor-prefixed property set to the same value.
        /// </summary>
        protected internal virtual void ApplySelectionState(GridControlRange range, C1Style style)
        {
            bool isSelected = Grid.GetSelectedState(range) == GridSelectedState.Selected;
            bool intersectsWithCursor = range.Intersects(Grid.CursorRange);
            if (isSelected)
            {
                if (intersectsWithCursor)
                {
                    style.Merge(Grid.ActualCursorStyle);
                }
                else
                {
                    style.Merge(Grid.ActualSelectionStyle);
                    ApplySelectedTimesVisualEffect(Grid.GetSelectedTimes(range), style);
                }
            }

            if (isSelected)
            {
                style["user-select"] = style["-webkit-user-select"] = style["-moz-user-select"] =
                    style["-ms-user-select"] = "text";
            }
        }

        /// <summary>
        /// Each overlapping selection darkens the cell further: brightness 0.92 − 0.08 per
        /// selection, never below 0.3. One selection gives 0.84, three give 0.68, and eight or more
        /// give 0.3. Invariant culture keeps a period as the decimal separator in the CSS.
        /// </summary>
        protected virtual void ApplySelectedTimesVisualEffect(int selectedTimes, C1Style style)
        {
            double val = Math.Max(0.92 - selectedTimes * 0.08, 0.3);
            style["filter"] = "brightness(" + val.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Determines if the cell is draggable.
        /// </summary>
        /// <param name="row">The cell row.</param>
        /// <param name="column">The cell column.</param>
        /// <returns>True if the specified cell can be draggable.</returns>
        protected internal virtual bool CanDragColumn(int row, int column)
        {
            return false;
        }

        /// <summary>
        /// Determines if the drop operation is permitted.
        /// </summary>
        /// <param name="from">The source (dragged) column.</param>
        /// <param name="to">The target (dropped to position) column.</param>
        /// <returns>True if the drag operation is supported.</returns>
        protected internal virtual bool CanDropColumn(int from, int to)
        {
            return false;
        }

        /// <summary>
        /// Determines if the row is draggable.
        /// </summary>
        /// <param name="row">The cell row.</param>
        /// <param name="column">The cell column.</param>
        /// <returns>True if the specified cell can be draggable.</returns>
        protected internal virtual bool CanDragRow(int row, int column)
        {
            return false;
        }

        /// <summary>
        /// Determines if the drop operation is permitted.
        /// </summary>
        /// <param name="from">The source (dragged) row.</param>
        /// <param name="to">The target (dropped to position) row.</param>
        /// <returns>True if the drag operation is permitted.</returns>
        protected internal virtual bool CanDropRow(int from, int to)
        {
            return false;
        }

        /// <summary>
        /// Asynchronously moves the specified column to a new position.
        /// </summary>
        /// <param name="from">The source (dragged) column.</param>
        /// <param name="to">The target (dropped to position) column.</param>
        /// <returns>The awaitable operation completing when the column is moved.</returns>
        protected internal virtual Task DropColumnAsync(int from, int to)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Asynchronously moves the specified row to a new position.
        /// </summary>
        /// <param name="from">The source (dragged) row.</param>
        /// <param name="to">The target (dropped to position) row.</param>
        /// <returns>The awaitable operation completing when the row is moved.</returns>
        protected internal virtual Task DropRowAsync(int from, int to)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called when resizing of one or several adjacent columns begins and when the width of one or several adjacent columns changes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected internal virtual void OnResizingColumn(GridControlRangeEventArgs e)
        {
        }

        /// <summary>
        /// Called when resizing of one or several adjacent rows begins and when height of one or several adjacent rows is changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected internal virtual void OnResizingRow(GridControlRangeEventArgs e)
        {
        }

        /// <summary>
        /// Called when resizing of one or several adjacent columns ends and the width of one or several adjacent columns changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected internal virtual void OnResizedColumn(GridControlRangeEventArgs e)
        {
        }

        /// <summary>
        /// Called when resizing of one or several adjacent rows end and height of one or several adjacent rows changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected internal virtual void OnResizedRow(GridControlRangeEventArgs e)
        {
        }

        /// <summary>
        /// Occurs when the cell is tapped.
        /// </summary>
        /// <param name="e">Event args passed to event handlers.</param>
        protected internal virtual void OnCellTapped(GridControlTapEventArgs e)
        {
            Grid.OnCellTapped(e);
        }

        /// <summary>
        /// Occurs when the cell is double tapped.
        /// </summary>
        /// <param name="e">Event args passed to event handlers.</param>
        protected internal virtual void OnCellDoubleTapped(GridControlTapEventArgs e)
        {
            Grid.OnCellDoubleTapped(e);
        }

        /// <summary>
        /// Occurs when the cell is long pressed.
        /// </summary>
        /// <param name="e">Event args passed to event handlers.</param>
        protected internal virtual void OnCellLongPressed(GridControlTapEventArgs e)
        {
            Grid.OnCellLongPressed(e);
        }

        /// <summary>
        /// Handles the text input event.
        /// </summary>
        /// <param name="e">Instance of the <see cref="ChangeEventArgs"/> containing the event data.</param>
        protected internal virtual void OnTextInput(ChangeEventArgs e)
        {
            Grid.HandleInput(e);
        }

        /// <summary>
        /// Handles the key down event.
        /// </summary>
        /// <param name="e">Instance of the <see cref="KeyboardEventArgs"/> containing the event data.</param>
        /// <returns>True if the key is handled, false - otherwise.</returns>
        protected internal virtual bool OnKeyDown(KeyboardEventArgs e)
        {
            return Grid.HandleKeyDown(e);
        }

        #region Column / Row information classes

        /// <summary>
        /// Represents the column information.
        /// </summary>
        public class ColumnInfo
        {
            private double? _desiredWidth;
            private double? _renderWidth;

            /// <summary>
            /// Creates a new instance of <see cref="ColumnInfo"/>.
            /// </summary>
            /// <param name="width">The width of the column.</param>
            /// <param name="minWidth">The minimum width of the column.</param>
            /// <param name="maxWidth">The maximum width of the column.</param>
            /// <param name="isVisible">The visibility of the column.</param>
            public ColumnInfo(GridLength width, double minWidth, double maxWidth, bool isVisible)
            {
                // Negative or infinite minimums become 0, and negative maximums become infinity. A
                // NaN minimum is kept; DesiredWidth and RenderWidth then use the measured width as
                // the floor.
                if (minWidth < 0 || double.IsInfinity(minWidth))
                {
                    minWidth = 0;
                }
                if (maxWidth < 0)
                {
                    maxWidth = double.PositiveInfinity;
                }

                // A default GridLength gets DEFAULT_COLUMN_WIDTH.
                if (GridLengthEx.IsDefault(width))
                {
                    width = new GridLength(DEFAULT_COLUMN_WIDTH);
                }

                // An absolute width is clamped to the maximum first and then to the minimum, so
                // the minimum wins on conflict. Width 100 with maximum 60 and minimum 80 becomes
                // 80.
                if (width.IsAbsolute)
                {
                    if (maxWidth.IsFinite() && maxWidth < width.Value)
                    {
                        width = new GridLength(maxWidth);
                    }
                    if (!double.IsNaN(minWidth) && minWidth > width.Value)
                    {
                        width = new GridLength(minWidth);
                    }
                }

                Width = width;
                MinWidth = minWidth;
                MaxWidth = maxWidth;
                IsVisible = isVisible;
            }

            /// <summary>
            /// Gets the width of the column.
            /// </summary>
            public GridLength Width { get; private set; }
            /// <summary>
            /// Gets the minimum width of the column.
            /// </summary>
            public double MinWidth { get; private set; }
            /// <summary>
            /// Gets the maximum width of the column.
            /// </summary>
            public double MaxWidth { get; private set; }
            /// <summary>
            /// Gets the visibility of the column.
            /// </summary>
            public bool IsVisible { get; private set; }

            /// <summary>
            /// Gets the desired width of the column.
            /// </summary>
            public double DesiredWidth
            {
                get
                {
                    if (!IsVisible)
                    {
                        return 0;
                    }

                    if (Width.IsAbsolute)
                    {
                        return Width.Value;
                    }

                    // For Auto and Star widths the floor is MinWidth, or the measured width when
                    // MinWidth is NaN.
                    double desired = double.IsNaN(MinWidth) ? (_desiredWidth ?? 0) : MinWidth;

                    // An Auto column wants at least its floor. Beyond that it wants its largest
                    // measured content width, or DEFAULT_COLUMN_WIDTH before anything was
                    // measured.
                    if (Width.IsAuto)
                    {
                        return Math.Max(desired, _desiredWidth ?? DEFAULT_COLUMN_WIDTH);
                    }

                    // A star column's desired width is only its floor; its real width comes from
                    // the star distribution.
                    return desired;
                }
            }

            /// <summary>
            /// Gets the render width of the column.
            /// </summary>
            public double RenderWidth
            {
                get
                {
                    if (!IsVisible)
                    {
                        return 0;
                    }

                    if (Width.IsAbsolute)
                    {
                        return Width.Value;
                    }

                    double minWidth = double.IsNaN(MinWidth) ? (_desiredWidth ?? 0) : MinWidth;
                    if (Width.IsAuto)
                    {
                        return MathEx.Between(minWidth, MaxWidth, _desiredWidth ?? DEFAULT_COLUMN_WIDTH);
                    }

                    // Star columns render at the width saved by SaveRenderWidth, kept between the
                    // floor and MaxWidth. Before any width is saved, this is the floor.
                    return MathEx.Between(minWidth, MaxWidth, _renderWidth ?? 0);
                }
            }

            /// <summary>
            /// Records a measured content width, capped at MaxWidth, and returns true only when it
            /// grows the stored value. The first measurement is always kept, because comparing
            /// against a null stored width yields false. Absolute columns ignore measurements. So
            /// do star columns with a numeric MinWidth, since their desired width is that minimum.
            /// </summary>
            internal bool SaveDesiredWidth(double width)
            {
                if (Width.IsAbsolute)
                {
                    return false;
                }

                if (Width.IsStar && !double.IsNaN(MinWidth))
                {
                    return false;
                }

                width = Math.Min(width, MaxWidth);
                if (width <= _desiredWidth)
                {
                    return false;
                }
                _desiredWidth = width;
                return true;
            }

            /// <summary>
            /// Capped at MaxWidth here; the floor is applied later by RenderWidth. Returns false
            /// when the value is unchanged, so callers skip the list update and notification.
            /// </summary>
            internal bool SaveRenderWidth(double renderWidth)
            {
                renderWidth = Math.Min(renderWidth, MaxWidth);

                if (renderWidth == _renderWidth)
                {
                    return false;
                }
                _renderWidth = renderWidth;
                return true;
            }

            /// <summary>
            /// Determines if this row is equal to the specified instance.
            /// </summary>
            /// <param name="obj">The object to compare with.</param>
            /// <returns>True, if the objects are equal, false - otherwise.</returns>
            public override bool Equals(object obj)
            {
                ColumnInfo other = obj as ColumnInfo;
                // Equality covers width, limits and visibility only. Measured and saved widths are
                // ignored, so two columns that differ only in measurements compare equal.
                return other != null && other == this;
            }

            /// <summary>
            /// Gets the hash code of this instance.
            /// </summary>
            /// <returns>The hash code.</returns>
            public override int GetHashCode()
            {
                return Width.GetHashCode() ^ MinWidth.GetHashCode() ^ MaxWidth.GetHashCode() ^ IsVisible.GetHashCode();
            }

            /// <summary>
            /// Determines if the two instances are equal.
            /// </summary>
            /// <param name="a">The value to compare to <paramref name="b"/>.</param>
            /// <param name="b">The value to compare to <paramref name="a"/>.</param>
            /// <returns>True, if the objects are equal, false - otherwise.</returns>
            public static bool operator ==(ColumnInfo a, ColumnInfo b)
            {
                if ((object)a == (object)b)
                {
                    return true;
                }
                if ((object)a == null || (object)b == null)
                {
                    return false;
                }
                return GridLengthEx.IsSame(a.Width, b.Width) &&
                    a.MinWidth.EqualsOrBothNanOrInfinity(b.MinWidth) &&
                    a.MaxWidth.EqualsOrBothNanOrInfinity(b.MaxWidth) &&
                    a.IsVisible == b.IsVisible;
            }

            /// <summary>
            /// Determines if the two instances are not equal.
            /// </summary>
            /// <param name="a">The value to compare to <paramref name="b"/>.</param>
            /// <param name="b">The value to compare to <paramref name="a"/>.</param>
            /// <returns>True, if the objects are not equal, false - otherwise.</returns>
            public static bool operator !=(ColumnInfo a, ColumnInfo b)
            {
                return !(a == b);
            }
        }

        /// <summary>
        /// Represents the row information.
        /// </summary>
        public class RowInfo
        {
            private double? _desiredHeight;

            /// <summary>
            /// Creates a new instance of <see cref="RowInfo"/>.
            /// </summary>
            /// <param name="height">The height of the row.</param>
            /// <param name="minHeight">The minimum height of the row.</param>
            /// <param name="maxHeight">The maximum height of the row.</param>
            /// <param name="isVisible">The visibility of the row.</param>
            public RowInfo(GridLength height, double minHeight, double maxHeight, bool isVisible)
            {
                if (minHeight < 0 || double.IsInfinity(minHeight))
                {
                    minHeight = 0;
                }
                if (maxHeight < 0)
                {
                    maxHeight = double.PositiveInfinity;
                }

                // Rows have no star sizing: a star height, like a default one, becomes
                // DEFAULT_ROW_HEIGHT.
                if (GridLengthEx.IsDefault(height) || height.IsStar)
                {
                    height = new GridLength(DEFAULT_ROW_HEIGHT);
                }

                if (height.IsAbsolute)
                {
                    if (maxHeight.IsFinite() && maxHeight < height.Value)
                    {
                        height = new GridLength(maxHeight);
                    }
                    if (!double.IsNaN(minHeight) && minHeight > height.Value)
                    {
                        height = new GridLength(minHeight);
                    }
                }

                Height = height;
                MinHeight = minHeight;
                MaxHeight = maxHeight;
                IsVisible = isVisible;
            }

            /// <summary>
            /// Gets the height of the row.
            /// </summary>
            public GridLength Height { get; private set; }
            /// <summary>
            /// Gets the minimum height of the row.
            /// </summary>
            public double MinHeight { get; private set; }
            /// <summary>
            /// Gets the maximum height of the row.
            /// </summary>
            public double MaxHeight { get; private set; }
            /// <summary>
            /// Gets the visibility of the row.
            /// </summary>
            public bool IsVisible { get; private set; }

            /// <summary>
            /// Gets the desired height of the row.
            /// </summary>
            public double DesiredHeight
            {
                get
                {
                    if (!IsVisible)
                    {
                        return 0;
                    }

                    if (Height.IsAbsolute)
                    {
                        return Height.Value;
                    }

                    double desired = double.IsNaN(MinHeight) ? (_desiredHeight ?? 0) : MinHeight;

                    // A non-absolute row wants at least its floor. Beyond that it wants its
                    // tallest measured content, or DEFAULT_ROW_HEIGHT before any measurement.
                    return Math.Max(desired, _desiredHeight ?? DEFAULT_ROW_HEIGHT) ;
                }
            }

            /// <summary>
            /// Gets the render height of the row.
            /// </summary>
            public double RenderHeight
            {
                get
                {
                    if (!IsVisible)
                    {
                        return 0;
                    }

                    if (Height.IsAbsolute)
                    {
                        return Height.Value;
                    }

                    double minHeight = double.IsNaN(MinHeight) ? (_desiredHeight ?? 0) : MinHeight;
                    if (Height.IsAuto)
                    {
                        return MathEx.Between(minHeight, MaxHeight, _desiredHeight ?? DEFAULT_ROW_HEIGHT);
                    }

                    return MathEx.Between(minHeight, MaxHeight, 0);
                }
            }

            /// <summary>
            /// Same growth-only rule as SaveDesiredWidth. The first value is always kept, and later
            /// values must be larger to count.
            /// </summary>
            internal bool SaveDesiredHeight(double height)
            {
                if (Height.IsAbsolute)
                {
                    return false;
                }

                height = Math.Min(height, MaxHeight);
                if (height <= _desiredHeight)
                {
                    return false;
                }
                _desiredHeight = height;
                return true;
            }

            /// <summary>
            /// Determines if this row is equal to the specified instance.
            /// </summary>
            /// <param name="obj">The object to compare with.</param>
            /// <returns>True, if the objects are equal, false - otherwise.</returns>
            public override bool Equals(object obj)
            {
                RowInfo other = obj as RowInfo;
                return other != null && other == this;
            }

            /// <summary>
            /// Gets the hash code of this instance.
            /// </summary>
            /// <returns>The hash code.</returns>
            public override int GetHashCode()
            {
                return Height.GetHashCode() ^ MinHeight.GetHashCode() ^ MaxHeight.GetHashCode() ^ IsVisible.GetHashCode();
            }

            /// <summary>
            /// Determines if the two instances are equal.
            /// </summary>
            /// <param name="a">The value to compare to <paramref name="b"/>.</param>
            /// <param name="b">The value to compare to <paramref name="a"/>.</param>
            /// <returns>True, if the objects are equal, false - otherwise.</returns>
            public static bool operator ==(RowInfo a, RowInfo b)
            {
                if ((object)a == (object)b)
                {
                    return true;
                }
                if ((object)a == null || (object)b == null)
                {
                    return false;
                }
                return GridLengthEx.IsSame(a.Height, b.Height) &&
                    a.MinHeight.EqualsOrBothNanOrInfinity(b.MinHeight) &&
                    a.MaxHeight.EqualsOrBothNanOrInfinity(b.MaxHeight) &&
                    a.IsVisible == b.IsVisible;
            }

            /// <summary>
            /// Determines if the two instances are not equal.
            /// </summary>
            /// <param name="a">The value to compare to <paramref name="b"/>.</param>
            /// <param name="b">The value to compare to <paramref name="a"/>.</param>
            /// <returns>True, if the objects are not equal, false - otherwise.</returns>
            public static bool operator !=(RowInfo a, RowInfo b)
            {
                return !(a == b);
            }
        }
        #endregion
    }
}
