using C1.DataCollection;
using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a panel for a specified type of cells.
    /// </summary>
    public class GridPanel : IDisposable
    {
        /// <summary>
        /// Panels are created only inside this assembly, one per cell type, sharing the grid's row
        /// and column collections.
        /// </summary>
        internal GridPanel(FlexGrid grid, GridCellType cellType, GridRowCollection rows, GridColumnCollection columns)
        {
            Grid = grid;
            CellType = cellType;
            Rows = rows;
            Columns = columns;
        }

        /// <summary>
        /// Gets a <see cref="FlexGrid"/> to which the panel belongs.
        /// </summary>
        public FlexGrid Grid
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a type of cells the panel is holding.
        /// </summary>
        public GridCellType CellType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="GridRowCollection"/> the panel is holding.
        /// </summary>
        public GridRowCollection Rows
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="GridColumnCollection"/> the panel is holding.
        /// </summary>
        public GridColumnCollection Columns
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value of the cell at the specified row/column.
        /// </summary>
        /// <param name="row">Row identifier.</param>
        /// <param name="col">Column identifier.</param>
        /// <returns>Cell value.</returns>
        public object this[GridRow row, GridColumn col]
        {
            // This indexer addresses cells by row and column objects; the integer indexer below
            // addresses them by position through a GridCellRange.
            get { return Grid.GetCellValue(CellType, row, col); }
            set { Grid.SetCellValue(CellType, row, col, value); }
        }

        /// <summary>
        /// Gets or sets by index a value of the cell at the specified row/column.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <returns>Cell value.</returns>
        public object this[int row, int col]
        {
            get { return Grid.GetCellValue(CellType, new GridCellRange(row, col)); }
            set { Grid.SetCellValue(CellType, new GridCellRange(row, col), value); }
        }

        /// <summary>
        /// Gets text for the cell with the specified row/column.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="col">Column index.</param>
        /// <returns>A cell text.</returns>
        public string GetCellText(int row, int col)
        {
            return Grid.GetCellText(CellType, new GridCellRange(row, col));
        }

        /// <summary>
        /// Gets text for the cell with the specified range.
        /// </summary>
        /// <param name="range">A cell range.</param>
        /// <returns>A cell text.</returns>
        public string GetCellText(GridCellRange range)
        {
            return Grid.GetCellText(CellType, range);
        }

        /// <summary>
        /// Releases resources if any.
        /// </summary>
        public void Dispose()
        {
            // After Dispose, every member that goes through Grid, Rows or Columns throws
            // NullReferenceException; CellType is still kept.
            Grid = null;
            Rows = null;
            Columns = null;
        }

        /// <summary>
        /// Gets a <see cref="GridCellRange"/> which indicates the current view of the <see cref="FlexGrid"/>.
        /// </summary>
        public GridCellRange ViewRange
        {
            get
            {
                switch (CellType)
                {
                    case GridCellType.Cell:
                        return Grid.ViewRange;
                    case GridCellType.ColumnHeader:
                    case GridCellType.ColumnFooter:
                        // Header and footer panels span all of their own rows but only the grid's
                        // visible columns. The result is null when the grid has no view or the
                        // panel has no rows.
                        if (Grid.ViewRange != null && Rows.Count > 0)
                            return new GridCellRange(0, Grid.ViewRange.Column, Rows.Count - 1, Grid.ViewRange.Column2);

                        return null;
                    case GridCellType.RowHeader:
                        // Row headers span the grid's visible rows and all of their own columns.
                        if (Grid.ViewRange != null && Columns.Count > 0)
                            return new GridCellRange(Grid.ViewRange.Row, 0, Grid.ViewRange.Row2, Columns.Count - 1);

                        return null;
                    case GridCellType.TopLeft:
                    case GridCellType.BottomLeft:
                        // Corner panels do not scroll, so their whole extent is always in view.
                        if (Rows.Count > 0 && Columns.Count > 0)
                            return new GridCellRange(0, 0, Rows.Count - 1, Columns.Count - 1);
                        return null;
                    default:
                        return Grid.ViewRange;
                }
            }
        }

        internal GridCellRange DisplayRange
        {
            // With no visible rows or columns the end index becomes -1. For example, 3 rows and 0
            // visible columns gives (0,0,2,-1), and merge searches then find no column to extend
            // into.
            get { return new GridCellRange(0, 0, VisibleRowsCount - 1, VisibleColumnsCount - 1); }
        }

        /// <summary>
        /// Gets a number of visible columns in the panel.
        /// </summary>
        public int VisibleColumnsCount
        {
            get
            {
                // Hidden row headers report zero columns, even though Columns may still hold
                // entries.
                if (CellType == GridCellType.RowHeader && !Grid.ActualHeadersVisibility.HasFlag(GridHeadersVisibility.Row))
                    return 0;

                return Columns.Count;
            }
        }

        /// <summary>
        /// Gets a number of visible rows in the panel.
        /// </summary>
        public int VisibleRowsCount
        {
            get
            {
                // Hidden column headers report zero rows, even though Rows may still hold entries.
                if (CellType == GridCellType.ColumnHeader && !Grid.ActualHeadersVisibility.HasFlag(GridHeadersVisibility.Column))
                    return 0;

                return Rows.Count;
            }
        }

        /// <summary>
        /// Gets a number of frozen columns.
        /// </summary>
        public int FrozenColumns
        {
            get
            {
                // Freezing applies only to data cells. Every other panel reports 0, so merges
                // there ignore frozen boundaries.
                if (CellType != GridCellType.Cell)
                    return 0;
                return Grid.ActualFrozenColumns;
            }
        }

        /// <summary>
        /// Gets a number of frozen rows.
        /// </summary>
        public int FrozenRows
        {
            get
            {
                if (CellType != GridCellType.Cell)
                    return 0;
                return Grid.ActualFrozenRows;
            }
        }
    }
}
