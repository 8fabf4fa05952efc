using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents an immutable rectangular range of cells of a <see cref="C1GridControl"/>, in global coordinates
    /// (a starting row and column plus a number of rows and columns).
    /// </summary>
    /// <remarks>
    /// A row or column equal to -1 means "the whole column" or "the whole row" (or "don't care" for that axis).
    /// Two ranges are equal when their rows, columns and counts are equal.
    /// </remarks>
    public class GridControlRange : IEquatable<GridControlRange>
    {
        /// <summary>
        /// Gets an empty range (no rows and no columns).
        /// </summary>
        public static GridControlRange Empty { get; } = new GridControlRange(0, 0, 0, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="GridControlRange"/> class that contains a single cell.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        public GridControlRange(int row, int column)
            : this(row, column, 1, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridControlRange"/> class.
        /// </summary>
        /// <param name="row">The first row of the range.</param>
        /// <param name="column">The first column of the range.</param>
        /// <param name="rowsCount">The number of rows in the range.</param>
        /// <param name="columnsCount">The number of columns in the range.</param>
        public GridControlRange(int row, int column, int rowsCount, int columnsCount)
        {
            // Values are stored unchecked. Negative counts are allowed and make the range empty,
            // and -1 for a row or column keeps its "whole row or column" meaning.
            Row = row;
            Column = column;
            RowsCount = rowsCount;
            ColumnsCount = columnsCount;
        }

        /// <summary>
        /// Gets the first row of the range.
        /// </summary>
        public int Row { get; }

        /// <summary>
        /// Gets the first column of the range.
        /// </summary>
        public int Column { get; }

        /// <summary>
        /// Gets the number of rows in the range.
        /// </summary>
        public int RowsCount { get; }

        /// <summary>
        /// Gets the number of columns in the range.
        /// </summary>
        public int ColumnsCount { get; }

        /// <summary>
        /// Gets the last row of the range.
        /// </summary>
        public int Row2 => Row + RowsCount - 1;

        /// <summary>
        /// Gets the last column of the range.
        /// </summary>
        public int Column2 => Column + ColumnsCount - 1;

        /// <summary>
        /// Gets a value indicating whether the range contains no cells.
        /// </summary>
        public bool IsEmpty => RowsCount <= 0 || ColumnsCount <= 0;

        /// <summary>
        /// Gets a value indicating whether the range spans a single row.
        /// </summary>
        public bool IsSingleRow => RowsCount == 1;

        /// <summary>
        /// Gets a value indicating whether the range spans a single column.
        /// </summary>
        public bool IsSingleColumn => ColumnsCount == 1;

        /// <summary>
        /// Gets the indices of the rows of the range.
        /// </summary>
        public IEnumerable<int> Rows => Enumerable.Range(Row, Math.Max(0, RowsCount));

        /// <summary>
        /// Gets the indices of the columns of the range.
        /// </summary>
        public IEnumerable<int> Columns => Enumerable.Range(Column, Math.Max(0, ColumnsCount));

        /// <summary>
        /// Determines whether the range contains the specified row.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <returns>True if <paramref name="row"/> is between <see cref="Row"/> and <see cref="Row2"/>.</returns>
        public bool ContainsRow(int row)
        {
            // The bounds are inclusive. With a count of 0, Row2 is Row - 1, so no row matches: Row
            // 3 with 0 rows gives Row2 = 2.
            return Row <= row && row <= Row2;
        }

        /// <summary>
        /// Determines whether the range contains the specified column.
        /// </summary>
        /// <param name="column">The column index.</param>
        /// <returns>True if <paramref name="column"/> is between <see cref="Column"/> and <see cref="Column2"/>.</returns>
        public bool ContainsColumn(int column)
        {
            return Column <= column && column <= Column2;
        }

        /// <summary>
        /// Determines whether this range shares at least one cell with another one.
        /// A row or column of -1 in either range matches any row or column.
        /// </summary>
        /// <param name="other">The other range; null never intersects.</param>
        /// <returns>True if the ranges intersect.</returns>
        public bool Intersects(GridControlRange other)
        {
            // Empty ranges never intersect, even where a -1 would otherwise match anything.
            if (other is null || IsEmpty || other.IsEmpty)
            {
                return false;
            }
            // The bounds are inclusive, so rows 2..4 and 4..6 intersect at row 4. A -1 on either
            // side makes the rows always match.
            bool rows = Row < 0 || other.Row < 0 || (Row <= other.Row2 && other.Row <= Row2);
            bool columns = Column < 0 || other.Column < 0 || (Column <= other.Column2 && other.Column <= Column2);
            return rows && columns;
        }

        /// <summary>
        /// Gets the cells shared by this range and another one.
        /// A row or column of -1 in one range takes the rows or columns of the other.
        /// </summary>
        /// <param name="other">The other range.</param>
        /// <returns>The overlap, or null when the ranges do not intersect.</returns>
        public GridControlRange Intersection(GridControlRange other)
        {
            if (other is null)
            {
                return null;
            }
            // When one side is -1, the other side's bounds are taken unchanged. Otherwise the
            // later start and earlier end are kept: rows 2..5 and 4..9 give rows 4..5, which is a
            // count of 2.
            int row = Row < 0 ? other.Row : other.Row < 0 ? Row : Math.Max(Row, other.Row);
            int column = Column < 0 ? other.Column : other.Column < 0 ? Column : Math.Max(Column, other.Column);
            int row2 = Row < 0 ? other.Row2 : other.Row < 0 ? Row2 : Math.Min(Row2, other.Row2);
            int column2 = Column < 0 ? other.Column2 : other.Column < 0 ? Column2 : Math.Min(Column2, other.Column2);
            // Disjoint ranges give null rather than an empty range, so callers test for null.
            if (row2 < row || column2 < column)
            {
                return null;
            }
            return new GridControlRange(row, column, row2 - row + 1, column2 - column + 1);
        }

        /// <summary>
        /// Gets the range without the rows of <paramref name="edge"/>, a band of rows at the top or bottom of this range.
        /// </summary>
        /// <param name="edge">The rows to remove.</param>
        /// <returns>The remaining rows, with the columns of this range.</returns>
        public GridControlRange SubstractRows(GridControlRange edge)
        {
            // An edge that doesn't touch this range returns this same instance.
            if (edge is null || edge.Row2 < Row || edge.Row > Row2)
            {
                return this;
            }
            // The edge starts at or above the top, so only the rows after it are kept.
            if (edge.Row <= Row)
            {
                // The start is capped at Row2 + 1, so an edge covering every row leaves an empty
                // range: rows 2..5 with edge 1..7 give row 6 with 0 rows.
                int row = Math.Min(edge.Row2 + 1, Row2 + 1);
                return new GridControlRange(row, Column, Row2 - row + 1, ColumnsCount);
            }
            // Only the rows above the edge start are kept, so an edge in the middle also drops the
            // rows below it. Rows 2..5 with edge 4..5 give rows 2..3; with edge 3..3 they give row
            // 2 only.
            return new GridControlRange(Row, Column, edge.Row - Row, ColumnsCount);
        }

        /// <summary>
        /// Gets the range without the columns of <paramref name="edge"/>, a band of columns at the left or right of this range.
        /// </summary>
        /// <param name="edge">The columns to remove.</param>
        /// <returns>The remaining columns, with the rows of this range.</returns>
        public GridControlRange SubstractColumns(GridControlRange edge)
        {
            // An edge that doesn't touch this range returns this same instance.
            if (edge is null || edge.Column2 < Column || edge.Column > Column2)
            {
                return this;
            }
            if (edge.Column <= Column)
            {
                // The start is capped at Column2 + 1, so an edge covering every column leaves an
                // empty range with 0 columns.
                int column = Math.Min(edge.Column2 + 1, Column2 + 1);
                return new GridControlRange(Row, column, RowsCount, Column2 - column + 1);
            }
            // Only the columns left of the edge start are kept. Columns 1..6 with edge 5..6 give
            // columns 1..4.
            return new GridControlRange(Row, Column, RowsCount, edge.Column - Column);
        }

        /// <summary>
        /// Determines whether this range equals another one.
        /// </summary>
        /// <param name="other">The other range.</param>
        /// <returns>True if rows, columns and counts are equal.</returns>
        public bool Equals(GridControlRange other)
        {
            // Ranges compare by value. Two empty ranges with different origins are still
            // different.
            return other is not null && Row == other.Row && Column == other.Column &&
                RowsCount == other.RowsCount && ColumnsCount == other.ColumnsCount;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // A non-range object becomes null here and so compares unequal.
            return Equals(obj as GridControlRange);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash uses the same four fields as Equals, so equal ranges hash alike.
            return HashCode.Combine(Row, Column, RowsCount, ColumnsCount);
        }

        /// <summary>
        /// Determines whether two ranges are equal.
        /// </summary>
        public static bool operator ==(GridControlRange a, GridControlRange b)
        {
            // This null check lets two null ranges compare equal without a call on a null
            // instance.
            return a is null ? b is null : a.Equals(b);
        }

        /// <summary>
        /// Determines whether two ranges are different.
        /// </summary>
        public static bool operator !=(GridControlRange a, GridControlRange b)
        {
            return !(a == b);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"({Row},{Column}) {RowsCount}x{ColumnsCount}";
        }
    }
}
