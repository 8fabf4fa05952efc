using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Helpers of <see cref="GridControlRange"/> used by the FlexGrid.
    /// </summary>
    internal static class GridControlRangeEx
    {
        /// <summary>
        /// Gets the smallest range that contains both ranges.
        /// </summary>
        public static GridControlRange Union(this GridControlRange range, GridControlRange other)
        {
            // A null or empty side returns the other side as it is, which may itself be null.
            if (range == null || range.IsEmpty)
            {
                return other;
            }
            if (other == null || other.IsEmpty)
            {
                return range;
            }
            int row = Math.Min(range.Row, other.Row);
            int column = Math.Min(range.Column, other.Column);
            // The ends are exclusive (start + count), so the count is a plain difference. Rows
            // 2..3 and 5..5 give ends 4 and 6, which yields row 2 with 4 rows covering rows 2..5.
            int row2 = Math.Max(range.Row + range.RowsCount, other.Row + other.RowsCount);
            int column2 = Math.Max(range.Column + range.ColumnsCount, other.Column + other.ColumnsCount);
            return new GridControlRange(row, column, row2 - row, column2 - column);
        }
    }
}
