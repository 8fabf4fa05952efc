using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a range of cells in a panel of the <see cref="FlexGrid"/>, from (<see cref="Row"/>, <see cref="Column"/>)
    /// to (<see cref="Row2"/>, <see cref="Column2"/>). A negative row or column stands for all the rows or columns.
    /// </summary>
    public class GridCellRange
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRange"/> class that contains the cell (0, 0).
        /// </summary>
        public GridCellRange()
            : this(0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRange"/> class that contains a whole row.
        /// </summary>
        /// <param name="row">Index of the row.</param>
        public GridCellRange(int row)
            : this(row, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRange"/> class that contains a single cell.
        /// </summary>
        /// <param name="row">Index of the row.</param>
        /// <param name="column">Index of the column.</param>
        public GridCellRange(int row, int column)
            : this(row, column, row, column)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRange"/> class that contains the cells between two corners.
        /// </summary>
        /// <param name="row">Index of the first row.</param>
        /// <param name="column">Index of the first column.</param>
        /// <param name="row2">Index of the last row.</param>
        /// <param name="column2">Index of the last column.</param>
        public GridCellRange(int row, int column, int row2, int column2)
        {
            // No corner order is enforced: Row2 may be less than Row, which gives a negative
            // RowsCount and empty Rows and Cells.
            Row = row;
            Column = column;
            Row2 = row2;
            Column2 = column2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRange"/> class that is a copy of another range.
        /// </summary>
        /// <param name="other">The range to copy.</param>
        public GridCellRange(GridCellRange other)
            : this(other.Row, other.Column, other.Row2, other.Column2)
        {
        }

        /// <summary>
        /// Gets or sets the index of the first row.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// Gets or sets the index of the first column.
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the index of the last row.
        /// </summary>
        public int Row2 { get; set; }

        /// <summary>
        /// Gets or sets the index of the last column.
        /// </summary>
        public int Column2 { get; set; }

        /// <summary>
        /// Gets the number of rows in the range.
        /// </summary>
        public int RowsCount => Row2 - Row + 1;

        /// <summary>
        /// Gets the number of columns in the range.
        /// </summary>
        public int ColumnsCount => Column2 - Column + 1;

        /// <summary>
        /// Gets whether the range contains a single cell.
        /// </summary>
        public bool IsSingleCell => Row == Row2 && Column == Column2;

        /// <summary>
        /// Gets the indexes of the rows of the range.
        /// </summary>
        public IEnumerable<int> Rows => Enumerable.Range(Row, Math.Max(0, RowsCount));

        /// <summary>
        /// Gets the indexes of the columns of the range.
        /// </summary>
        public IEnumerable<int> Columns => Enumerable.Range(Column, Math.Max(0, ColumnsCount));

        /// <summary>
        /// Gets the single-cell ranges of the range, row by row.
        /// </summary>
        public IEnumerable<GridCellRange> Cells
        {
            get
            {
                // Rows and Columns clamp a negative count to zero, so a reversed range yields no
                // cells instead of Enumerable.Range throwing. A range built by GridCellRange(row)
                // has Column and Column2 both -1, so ColumnsCount is 1 and it yields the one cell
                // (row, -1), not one cell per grid column.
                foreach (int r in Rows)
                {
                    foreach (int c in Columns)
                    {
                        // Each cell is a new range, and the rows loop is outermost: a 2 by 2 range
                        // from (0, 0) yields (0, 0), (0, 1), (1, 0), (1, 1).
                        yield return new GridCellRange(r, c);
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether this range and <paramref name="other"/> have a cell in common.
        /// </summary>
        /// <param name="other">The range to test.</param>
        public bool Intersects(GridCellRange other)
        {
            if (other is null)
            {
                return false;
            }
            // A negative Row on either side counts as all rows, so it overlaps any rows. Otherwise
            // the spans overlap when each starts no later than the other ends: rows 2..5 and 5..9
            // share row 5.
            bool rows = Row < 0 || other.Row < 0 || (other.Row <= Row2 && other.Row2 >= Row);
            bool columns = Column < 0 || other.Column < 0 || (other.Column <= Column2 && other.Column2 >= Column);
            return rows && columns;
        }

        /// <summary>
        /// Gets whether this range contains every cell of <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The range to test.</param>
        public bool Contains(GridCellRange other)
        {
            if (other is null)
            {
                return false;
            }
            // Only this range's negative index means all. A range whose Row is negative is never
            // contained by one whose Row is non-negative, because other.Row >= Row fails.
            bool rows = Row < 0 || (other.Row >= Row && other.Row2 <= Row2);
            bool columns = Column < 0 || (other.Column >= Column && other.Column2 <= Column2);
            return rows && columns;
        }

        /// <summary>
        /// Gets whether the range contains the specified row.
        /// </summary>
        /// <param name="row">Index of the row.</param>
        public bool ContainsRow(int row)
        {
            // A negative Row contains every row, whatever Row2 holds.
            return Row < 0 || (row >= Row && row <= Row2);
        }

        /// <summary>
        /// Gets whether the range contains the specified column.
        /// </summary>
        /// <param name="column">Index of the column.</param>
        public bool ContainsColumn(int column)
        {
            return Column < 0 || (column >= Column && column <= Column2);
        }

        /// <summary>
        /// Gets the parts of this range that remain when the rows from <paramref name="index"/> to
        /// <paramref name="index"/> + <paramref name="count"/> - 1 are taken out (the rows are not shifted).
        /// </summary>
        /// <param name="index">Index of the first row to take out.</param>
        /// <param name="count">Number of rows to take out.</param>
        public IEnumerable<GridCellRange> RemoveRows(int index, int count)
        {
            // Example: rows 2..8 with index 4 and count 2 give last 5, and the parts 2..3 and
            // 6..8. Removed rows that cover the whole range yield nothing, and rows wholly outside
            // it yield a copy.
            int last = index + count - 1;
            if (last < Row || index > Row2)
            {
                yield return new GridCellRange(this);
                yield break;
            }
            // A count of zero gives last = index - 1, so an index inside the range splits it in
            // two at index without dropping a row.
            if (Row < index)
            {
                yield return new GridCellRange(Row, Column, index - 1, Column2);
            }
            if (Row2 > last)
            {
                yield return new GridCellRange(last + 1, Column, Row2, Column2);
            }
        }

        /// <summary>
        /// Gets whether two ranges contain the same cells.
        /// </summary>
        public static bool operator ==(GridCellRange a, GridCellRange b)
        {
            // Two nulls compare equal. A null right side reaches Equals, which returns false for
            // it.
            if (a is null)
            {
                return b is null;
            }
            return a.Equals(b);
        }

        /// <summary>
        /// Gets whether two ranges contain different cells.
        /// </summary>
        public static bool operator !=(GridCellRange a, GridCellRange b)
        {
            return !(a == b);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Equality compares the four stored corners, not the cells they cover, so two ranges
            // that spell the same cells differently are not equal.
            return obj is GridCellRange other
                && other.Row == Row && other.Column == Column && other.Row2 == Row2 && other.Column2 == Column2;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash follows the settable corners, so a range must not be changed while it is a
            // key in a hash set or dictionary.
            return HashCode.Combine(Row, Column, Row2, Column2);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"({Row}, {Column}) - ({Row2}, {Column2})";
        }
    }
}
