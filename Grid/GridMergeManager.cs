/*
 * Finds the block of cells that a given grid cell is drawn merged with. A row can supply its own
 * merge first. Only when that yields a single cell do the grid's AllowMerging flags, per panel
 * type, decide whether the panel's text is compared. For panels that merge, the code first extends
 * along one direction over neighbours with equal text, then widens sideways. A sideways neighbour
 * joins only if its own primary merge covers exactly the same span, so the result stays a
 * rectangle. Every walk stays inside either the frozen or the scrolling part of the panel. The
 * walks stop at cells covered by the open editor.
 */
using System;
using System.Linq;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Merges cells in <see cref="FlexGrid"/>.
    /// </summary>
    public class GridMergeManager
    {
        /// <summary>
        /// Gets a <see cref="FlexGrid"/>.
        /// </summary>
        public FlexGrid Grid
        {
            // Must be assigned before any other member is used, since AllowMerging and
            // GetMergedRange both dereference it.
            get;
            internal set;
        }

        /// <summary>
        /// Gets cells which grid can merge.
        /// </summary>
        public GridAllowMerging AllowMerging
        {
            get
            {
                // Read from the grid on every access, so a change to the grid's setting applies to
                // the next merge query.
                return Grid.ActualAllowMerging;
            }
        }

        /// <summary>
        /// Gets merged range for specified cell range.
        /// </summary>
        public virtual GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range)
        {
            // The row is asked first, with the column passed along; the grid-level rules below
            // apply only when the row returns a single cell.
            GridRow row = Grid.GetRow(cellType, range.Row);
            GridColumn column = Grid.GetColumn(cellType, range.Column);
            range = row.GetMergedRange(cellType, range, column);
            if (range.IsSingleCell)
            {
                switch (cellType)
                {
                    case GridCellType.Cell:
                        // While an editor is open over the cell, the editor's range is returned as
                        // the block, so edited cells never merge with their neighbours.
                        if (Grid.EditorRange != null && Grid.EditorRange.Contains(range))
                            return Grid.EditorRange;
                        else if (GridAllowMergingEx.MergeCells(AllowMerging))
                            return GetMergedRange(Grid.Cells, Grid.Cells.DisplayRange, range, true, true);
                        break;
                    // Header and footer rows merge horizontally first, then expand vertically;
                    // data cells, row headers and the left corner panels do the reverse.
                    case GridCellType.ColumnHeader:
                        if (GridAllowMergingEx.MergeColumnHeaders(AllowMerging))
                            return GetMergedRange(Grid.ColumnHeaders, Grid.ColumnHeaders.DisplayRange, range, false, true);
                        break;
                    case GridCellType.ColumnFooter:
                        if (GridAllowMergingEx.MergeColumnFooters(AllowMerging))
                            return GetMergedRange(Grid.ColumnFooters, Grid.ColumnFooters.DisplayRange, range, false, true);
                        break;
                    case GridCellType.RowHeader:
                        if (GridAllowMergingEx.MergeRowHeaders(AllowMerging))
                            return GetMergedRange(Grid.RowHeaders, Grid.RowHeaders.DisplayRange, range, true, true);
                        break;
                    case GridCellType.TopLeft:
                        if (GridAllowMergingEx.MergeTopLeftCells(AllowMerging))
                            return GetMergedRange(Grid.TopLeftCells, Grid.TopLeftCells.DisplayRange, range, true, true);
                        break;
                    case GridCellType.BottomLeft:
                        if (GridAllowMergingEx.MergeBottomLeftCells(AllowMerging))
                            return GetMergedRange(Grid.BottomLeftCells, Grid.BottomLeftCells.DisplayRange, range, true, true);
                        break;
                }
            }
            // Reached when the row already returned a multi-cell range or when the flag for this
            // panel type is off.
            return range;
        }

        /// <summary>
        /// Gets merged range for specified cell range.
        /// </summary>
        /// <param name="panel">Grid panel.</param>
        /// <param name="extentRange">Extent range.</param>
        /// <param name="range">Cell range.</param>
        /// <param name="vertical">Merges vertically.</param>
        /// <param name="expand">Expands merge range.</param>
        /// <param name="mergeNullOrWhitespace">Merges null or white space cells.</param>
        /// <returns>Merged cell range.</returns>
        protected static GridCellRange GetMergedRange(GridPanel panel, GridCellRange extentRange, GridCellRange range,
            bool vertical = true, bool expand = false, bool mergeNullOrWhitespace = false)
        {
            // Without expand only a single pass in one direction is made; no sideways widening
            // happens.
            if (!expand)
            {
                return vertical ? GetVerticallyMergedRange(panel, extentRange, range, mergeNullOrWhitespace) : GetHorizontallyMergedRange(panel, extentRange, range, mergeNullOrWhitespace);
            }
            else // compute both direction existing merges.
            {
                if (vertical)
                {
                    // preliminarily merge vertically.
                    GridCellRange merge = GetVerticallyMergedRange(panel, extentRange, range, mergeNullOrWhitespace);

                    // prevent any further search beyond frozen areas.
                    GridCellRange maxRange = extentRange;
                    // For a start in the frozen columns, the sideways search is limited to columns
                    // 0..FrozenColumns-1.
                    bool frozen = merge.Column < panel.FrozenColumns;
                    if (frozen)
                    {
                        maxRange.Column = 0;
                        maxRange.Column2 = panel.FrozenColumns - 1;
                    }

                    // initial text for comparison purpose.
                    string text = panel.GetCellText(merge);

                    // [Others to try]..[Previous column][Original column][Next column]..[Others to try]
                    if (mergeNullOrWhitespace || !string.IsNullOrWhiteSpace(text))
                    {
                        // The (col < FrozenColumns) == frozen test ends the walk at the frozen
                        // boundary. Example: with FrozenColumns 2 and a start at column 3, column
                        // 2 is tried but column 1 stops the walk. Hidden columns are skipped
                        // without ending it.
                        for (int col = merge.Column - 1; col >= maxRange.Column && (col < panel.FrozenColumns == frozen); col--)
                        {
                            var column = panel.Columns[col];
                            if (column.IsVisible)
                            {
                                // A column that disallows merging or touches the editor ends the
                                // walk.
                                if (!column.AllowMerging || IntersectsEditing(panel, merge.Row, col))
                                {
                                    break;
                                }

                                string mergedText = panel.GetCellText(new GridCellRange(merge.Row, col));
                                // object.Equals on two strings compares them exactly and
                                // case-sensitively.
                                if (!Equals(text, mergedText))
                                {
                                    break;
                                }

                                // The neighbour column's own vertical merge must cover the same
                                // rows. Example: merge rows 2–4 in column 3 while column 2 merges
                                // only rows 2–3 stops the walk, and column 3 stays alone.
                                var prevMerged = GetVerticallyMergedRange(panel, extentRange, new GridCellRange(merge.Row, col), mergeNullOrWhitespace);
                                if (prevMerged.Row != merge.Row ||
                                    prevMerged.Row2 != merge.Row2)
                                {
                                    break;
                                }

                                merge.Column = col;
                            }
                        }
                        for (int col = merge.Column + 1; col <= maxRange.Column2 && (col < panel.FrozenColumns == frozen); col++)
                        {
                            var column = panel.Columns[col];
                            if (column.IsVisible)
                            {
                                if (!column.AllowMerging || IntersectsEditing(panel, merge.Row, col))
                                {
                                    break;
                                }

                                string mergedText = panel.GetCellText(new GridCellRange(merge.Row, col));
                                if (!Equals(text, mergedText))
                                {
                                    break;
                                }


                                var nextMerged = GetVerticallyMergedRange(panel, extentRange, new GridCellRange(merge.Row, col), mergeNullOrWhitespace);
                                if (nextMerged.Row != merge.Row ||
                                    nextMerged.Row2 != merge.Row2)
                                {
                                    break;
                                }

                                merge.Column2 = col;
                            }
                        }
                    }

                    // Its rows come from the vertical pass and its columns from the sideways
                    // walks.
                    return merge;
                }
                else
                {
                    // preliminarily merge horizontally.
                    GridCellRange merge = GetHorizontallyMergedRange(panel, extentRange, range, mergeNullOrWhitespace);

                    // prevent any further search beyond frozen areas.
                    GridCellRange maxRange = extentRange;
                    // Mirror of the vertical branch: a start inside the frozen rows limits the
                    // search to rows 0..FrozenRows-1.
                    bool frozen = merge.Row < panel.FrozenRows;
                    if (frozen)
                    {
                        maxRange.Row = 0;
                        maxRange.Row2 = panel.FrozenRows - 1;
                    }

                    // initial text for comparison purpose.
                    string text = panel.GetCellText(merge);

                    // [Others to try]..[Previous row][Original row][Next row]..[Others to try]
                    if (mergeNullOrWhitespace || !string.IsNullOrWhiteSpace(text))
                    {
                        // Walks upward, skipping hidden rows; a group row, a row that disallows
                        // merging or a row touching the editor ends it.
                        for (int row = merge.Row - 1; row >= maxRange.Row && (row < panel.FrozenRows == frozen); row--)
                        {
                            var r = panel.Rows[row];
                            if (r.IsVisible)
                            {
                                // do not merge group row.
                                if (!r.AllowMerging || r is GridGroupRow || IntersectsEditing(panel, row, merge.Column))
                                {
                                    break;
                                }

                                string mergedText = panel.GetCellText(new GridCellRange(row, merge.Column));
                                if (!Equals(text, mergedText))
                                {
                                    break;
                                }

                                // The neighbour row's horizontal merge must cover exactly the same
                                // columns, keeping the block rectangular.
                                var prevMerged = GetHorizontallyMergedRange(panel, extentRange, new GridCellRange(row, merge.Column), mergeNullOrWhitespace);
                                if (prevMerged.Column != merge.Column ||
                                    prevMerged.Column2 != merge.Column2)
                                {
                                    break;
                                }

                                merge.Row = row;
                            }
                        }
                        // Walks downward under the same rules as the upward walk.
                        for (int row = merge.Row + 1; row <= maxRange.Row2 && (row < panel.FrozenRows == frozen); row++)
                        {
                            var r = panel.Rows[row];
                            if (r.IsVisible)
                            {
                                // do not merge group row.
                                if (!r.AllowMerging || r is GridGroupRow || IntersectsEditing(panel, row, merge.Column))
                                {
                                    break;
                                }

                                string mergedText = panel.GetCellText(new GridCellRange(row, merge.Column));
                                if (!Equals(text, mergedText))
                                {
                                    break;
                                }

                                var nextMerged = GetHorizontallyMergedRange(panel, extentRange, new GridCellRange(row, merge.Column), mergeNullOrWhitespace);
                                if (nextMerged.Column != merge.Column ||
                                    nextMerged.Column2 != merge.Column2)
                                {
                                    break;
                                }

                                merge.Row2 = row;
                            }
                        }
                    }

                    return merge;
                }
            }
        }

        /// <summary>
        /// Extends a single cell left and right along its row over visible columns with equal text.
        /// Only a single cell in a row that allows merging can grow; any other input comes back as
        /// an unchanged copy. Column AllowMerging is not checked in this pass.
        /// </summary>
        private static GridCellRange GetHorizontallyMergedRange(GridPanel panel, GridCellRange extentRange, GridCellRange range, bool mergeNullOrWhitespace)
        {
            // Works on a new range, so the caller's range is not modified.
            var merge = new GridCellRange(range);

            GridCellRange maxRange = extentRange;
            // Same frozen limit as in the expanding pass, applied to columns.
            bool frozen = merge.Column < panel.FrozenColumns;
            if (frozen)
            {
                maxRange.Column = 0;
                maxRange.Column2 = panel.FrozenColumns - 1;
            }

            // do not merge if merge is not a single cell or the row does not allow merging.
            if (merge.IsSingleCell && panel.Rows[merge.Row].AllowMerging)
            {
                string text = panel.GetCellText(merge);
                if (mergeNullOrWhitespace || !string.IsNullOrWhiteSpace(text))
                {
                    // Hidden columns are stepped over, so a merge can span them.
                    for (int col = merge.Column - 1; col >= maxRange.Column && (col < panel.FrozenColumns == frozen); col--)
                    {
                        if (panel.Columns[col].IsVisible)
                        {
                            if (IntersectsEditing(panel, merge.Row, col))
                            {
                                break;
                            }

                            string mergedText = panel.GetCellText(new GridCellRange(merge.Row, col));
                            if (!Equals(text, mergedText))
                            {
                                break;
                            }

                            merge.Column = col;
                        }
                    }
                    // Stops at the first visible column whose text differs or which touches the
                    // editor.
                    for (int col = merge.Column + 1; col <= maxRange.Column2 && (col < panel.FrozenColumns == frozen); col++)
                    {
                        if (panel.Columns[col].IsVisible)
                        {
                            if (IntersectsEditing(panel, merge.Row, col))
                            {
                                break;
                            }
                            
                            string mergedText = panel.GetCellText(new GridCellRange(merge.Row, col));
                            if (!Equals(text, mergedText))
                            {
                                break;
                            }

                            merge.Column2 = col;
                        }
                    }
                }
            }
            return merge;
        }

        /// <summary>
        /// Extends a cell up and down its column over visible rows with equal text, provided the
        /// column allows merging. Row AllowMerging is not checked here, but a group row always ends
        /// the walk.
        /// </summary>
        private static GridCellRange GetVerticallyMergedRange(GridPanel panel, GridCellRange extentRange, GridCellRange range, bool mergeNullOrWhitespace)
        {
            var merge = new GridCellRange(range);

            GridCellRange maxRange = extentRange;
            // Keeps the vertical walk on the frozen or scrolling side of the start row.
            bool frozen = merge.Row < panel.FrozenRows;
            if (frozen)
            {
                maxRange.Row = 0;
                maxRange.Row2 = panel.FrozenRows - 1;
            }

            if (panel.Columns[merge.Column].AllowMerging)
            {
                string text = panel.GetCellText(merge);
                if (mergeNullOrWhitespace || !string.IsNullOrWhiteSpace(text))
                {
                    // Walks upward; hidden rows are skipped, and a differing text, a group row or
                    // the editor range ends the walk.
                    for (int row = merge.Row - 1; row >= maxRange.Row && (row < panel.FrozenRows == frozen); row--)
                    {
                        var r = panel.Rows[row];
                        if (r.IsVisible)
                        {
                            // do not merge group row.
                            if (r is GridGroupRow || IntersectsEditing(panel, row, merge.Column))
                            {
                                break;
                            }

                            string mergedText = panel.GetCellText(new GridCellRange(row, merge.Column));
                            if (!Equals(text, mergedText))
                            {
                                break;
                            }

                            merge.Row = row;
                        }
                    }
                    // Walks downward with the same stopping rules as the upward walk.
                    for (int row = merge.Row + 1; row <= maxRange.Row2 && (row < panel.FrozenRows == frozen); row++)
                    {
                        var r = panel.Rows[row];
                        if (r.IsVisible)
                        {
                            // do not merge group row.
                            if (r is GridGroupRow || IntersectsEditing(panel, row, merge.Column))
                            {
                                break;
                            }

                            string mergedText = panel.GetCellText(new GridCellRange(row, merge.Column));
                            if (!Equals(text, mergedText))
                            {
                                break;
                            }

                            merge.Row2 = row;
                        }
                    }
                }
            }
            return merge;
        }

        /// <summary>
        /// Only the data-cell panel is checked against the editor range; header, footer and corner
        /// panels are never blocked by editing.
        /// </summary>
        private static bool IntersectsEditing(GridPanel panel, int row, int col)
        {
            if (panel.CellType == GridCellType.Cell)
            {
                var editingRange = panel.Grid.EditorRange;
                if (editingRange != null)
                {
                    var cell = new GridCellRange(row, col);
                    if (cell.Intersects(editingRange))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
