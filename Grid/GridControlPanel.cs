/*
 * Renders a rectangular range of grid cells as a single CSS grid element, drawing sizes, styles,
 * content and editors from the grid's adapter. Setting DisplayRange, Viewport or Offset schedules
 * a re-render. BuildRenderTree then picks which rows and columns get HTML: with virtualization on,
 * a window of at most 1000 tracks around the visible area, with skipped tracks replaced by an
 * equal margin. Template rows and columns are compressed with repeat(), and one div is emitted per
 * merged cell range, keyed by that range. Grid must be assigned before rendering, since Adapter
 * reads through it.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Exposes ExtentWidth, ExtentHeight and Offset for a scroll viewer, derived from DisplayRange
    /// and the adapter's desired sizes.
    /// </summary>
    public class GridControlPanel : C1View, IScollViewerLargeScrolling
    {
        /// <summary>
        /// Visible area, compared against row and column offsets measured from the start of
        /// DisplayRange when picking the first and last rendered tracks.
        /// </summary>
        private C1.Blazor.Core.C1Rect _viewport = C1.Blazor.Core.C1Rect.Empty;
        private C1.Blazor.Core.C1Point _offset;
        private GridControlRange _displayRange = GridControlRange.Empty;

        /// <summary>
        /// Render cells and cache the desired size. Make sense for performance.
        /// </summary>
        internal bool SaveCellsDesiredSize
        {
            get; set;
        } = true;

        /// <summary>
        /// When false - the selection is not drawn.
        /// </summary>
        internal bool ApplySelection
        {
            get; set;
        } = true;

        [Parameter]
        public C1Thickness OuterBorders
        {
            get; set;
        } = ThicknessEx.Create(1);

        public C1GridControl Grid
        {
            get; internal set;
        } = null;

        internal GridControlRange DisplayRange
        {
            get { return _displayRange; }
            set
            {
                // Assigning an equal range returns early, so it causes no extra render.
                if (value == _displayRange)
                    return;
                _displayRange = value;
                this.Invalidate();
            }
        }

        internal C1Rect Viewport
        {
            get { return _viewport; }
            set
            {
                if (value != _viewport)
                {
                    // Only width and height count as a change, so a viewport that merely moves
                    // leaves changed false; with virtualization on the rendered window follows the
                    // position, so a move still invalidates.
                    var changed = value.Width != _viewport.Width || value.Height != _viewport.Height;
                    _viewport = value;
                    // actually we don't need to do any measure/arrange for cells that are rendered because
                    // they are in the display range! so, potentially we may skip invalidation cycle,
                    // just repaint, as the scroll viewer does scrolling quite well
                    if(changed || Grid.IsVirtualizationEnabled)
                        this.Invalidate(); 
                }
            }
        }

        public GridControlAdapter Adapter
        {
            // Reads through Grid, so this throws if Grid is null, for example after Dispose.
            get { return Grid.Adapter; } 
        }

        public bool IsReadOnly
        {
            get; set;
        }

        [Parameter]
        public bool RenderModel { get; set; }

        internal GridControlRange MergingRange
        {
            get; set;
        }

        GridLength GetColumnMeasureLength(GridControlRange range)
        {
            // Sums every column width in the range; any star width makes the sum GridLength.Star,
            // e.g. 100 + 50 gives 150 but 100 + 2* gives 1*.
            GridLength len = new GridLength(0);
            foreach (var c in range.Columns)
            {
                len = GridLengthEx.Sum(len, Adapter.GetActualColumnInfo(c).Width);
            }
            return len;
        }

        GridLength GetRowMeasureLength(GridControlRange range)
        {
            GridLength len = new GridLength(0);
            foreach (var c in range.Rows)
            {
                len = GridLengthEx.Sum(len, Adapter.GetActualRowInfo(c).Height);
            }
            return len;
        }

        /// <summary>
        /// Usually rendering size is about .5 seconds faster, for 500x500 test, but not so 'cause discrepance with measuring size is possible
        /// </summary>
        private C1Size GetMeasureSize(GridControlRange range, GridControlAdapter.RowInfo rowInfo, GridControlAdapter.ColumnInfo colInfo)
        {
            // A single-column or single-row range uses the passed info directly and skips the
            // per-track loop; wider ranges sum every track, and a star anywhere becomes an
            // infinite measure size.
            GridLength w;
            if (range.IsSingleColumn)
                w = colInfo.Width;
            else
                w = GetColumnMeasureLength(range);
            GridLength h;
            if (range.IsSingleRow)
                h = rowInfo.Height;
            else
                h = GetRowMeasureLength(range);
            var width = ToMeasureSize(w);
            var height = ToMeasureSize(h);

            return new C1Size(width, height);
        }

        double ToMeasureSize(GridLength length)
        {
            // Star lengths have no fixed pixel size, so they measure as unbounded
            // (PositiveInfinity).
            if (length.IsAbsolute)
                return length.Value;
            else
                return double.PositiveInfinity;
        }

        IEnumerable<(int, GridControlAdapter.RowInfo)> EnumerateRows()
        {
            // With virtualization on, only rows overlapping the viewport are yielded; otherwise
            // every row of DisplayRange is, in order.
            if (Grid.IsVirtualizationEnabled)
            {
                var firstRow = Adapter.GetRowAtPosition(DisplayRange, Viewport.Top, true);
                // Top edge of firstRow, measured from the first row of DisplayRange, so the
                // running sum can be compared with Viewport.Bottom.
                double offset = Adapter.GetRowOffset(DisplayRange.Row, firstRow);
                foreach (var row in Adapter.EnumerateRows(firstRow, DisplayRange.Row + DisplayRange.RowsCount - firstRow))
                {
                    yield return row;
                    var rh = row.Item2.DesiredHeight;
                    offset += rh;
                    // The check runs after the yield, so the row that crosses the bottom edge is
                    // still rendered, giving partially visible rows their cell.
                    if (offset > Viewport.Bottom)
                        break;
                }
            }
            else
            {
                foreach (var row in Adapter.EnumerateRows(DisplayRange.Row, DisplayRange.RowsCount))
                {
                    yield return row;
                }
            }
        }

        IEnumerable<(int, GridControlAdapter.ColumnInfo)> EnumerateColumns()
        {
            if (Grid.IsVirtualizationEnabled)
            {
                var firstColumn = Adapter.GetColumnAtPosition(DisplayRange, Viewport.Left, true);
                // A position past the last column would leave nothing to enumerate, so it falls
                // back to the first column of DisplayRange.
                firstColumn = firstColumn >= DisplayRange.Column + DisplayRange.ColumnsCount ? DisplayRange.Column : firstColumn;
                double offset = Adapter.GetColumnOffset(DisplayRange.Column, firstColumn);
                foreach (var column in Adapter.EnumerateColumns(firstColumn, DisplayRange.Column + DisplayRange.ColumnsCount - firstColumn))
                {
                    yield return column;
                    var dw = column.Item2.DesiredWidth;
                    offset += dw;
                    if (offset > Viewport.Right)
                        break;
                }
            }
            else
            {
                foreach (var column in Adapter.EnumerateColumns(DisplayRange.Column, DisplayRange.ColumnsCount))
                {
                    yield return column;
                }
            }
        }

        /// <summary>
        /// "Internal" borders are those that left/right/top/botton or sides that we do not need to select or margin in the <see cref="Grid"/> range.
        /// The first and the last border in a row/column should have "outer" (i.e. bold) border property
        /// </summary>
        private C1Thickness GetCellInternalBorders(GridControlRange range)
        {
            // A side touching the matching edge of DisplayRange gets the OuterBorders side, every
            // other side gets 1; with DisplayRange columns 0..9, a cell at column 0 takes
            // OuterBorders.Left on its left and 1 on its right.
            return ThicknessEx.Create(
                range.Column == DisplayRange.Column ? OuterBorders.Left : 1,
                range.Row == DisplayRange.Row ? OuterBorders.Top : 1,
                range.Column + range.ColumnsCount == DisplayRange.Column + DisplayRange.ColumnsCount ? OuterBorders.Right : 1,
                range.Row + range.RowsCount == DisplayRange.Row + DisplayRange.RowsCount ? OuterBorders.Bottom : 1);
        }

        private bool ShowEditor(GridControlRange extendedRange)
        {
            // The editor is shown only when the panel is writable and the cell's merged range
            // overlaps the grid's current EditorRange.
            return !IsReadOnly && Grid.EditorRange != null && extendedRange.Intersects(Grid.EditorRange);
        }
        #region IScollViewerLargeScrolling

        public double ExtentWidth
        {
            get
            {
                // Recomputed from the adapter on every read, for the whole DisplayRange.
                var len = Adapter.GetDesiredExtentSize(DisplayRange);
                return len.Width;
            }
        }

        public double ExtentHeight
        {
            get
            {
                var s = Adapter.GetDesiredExtentSize(DisplayRange);
                return s.Height;
            }
        }

        public C1.Blazor.Core.C1Point Offset
        {
            get
            {
                return _offset;
            }

            set
            {
                // No equality check here, so every assignment, even of the same point, triggers a
                // re-render.
                _offset = value;
                InvalidateMeasure();
            }
        }

        #endregion

        #region rendering

        internal void InvalidateMeasure()
        {
            Invalidate();
        }

        /// <summary>
        /// Largest number of rows, and separately of columns, given HTML tracks in one render when
        /// virtualization is on.
        /// </summary>
        private const int MAX_HTML_ROWS_AND_COL = 1000;

        // without virtualization every row and column is rendered, so the grid template must hold them all
        private int MaxHtmlRowsAndColumns => Grid.IsVirtualizationEnabled ? MAX_HTML_ROWS_AND_COL : int.MaxValue;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Before the grid is initialized nothing is emitted, not even the container div.
            if (!Grid.IsInitialized)
                return;
            var extraRenderCount = 500;
            // before, after, left and right count the rows and columns left out of the HTML. E.g.
            // rows 0..4999 with row 2000 at Viewport.Top: before = 2000 - 500 = 1500, after = 5000
            // - (1500 + 1000) = 2500, so rows 1500..2499 are rendered. Without virtualization the
            // window is int.MaxValue, so all four are 0.
            int before = Grid.IsVirtualizationEnabled ? Math.Max(0, Adapter.GetRowAtPosition(DisplayRange, Viewport.Top, true) - DisplayRange.Row - extraRenderCount) : 0,
                after = Math.Max(0, DisplayRange.RowsCount - (before + MaxHtmlRowsAndColumns)),
                left = Grid.IsVirtualizationEnabled ? Math.Max(0, Adapter.GetColumnAtPosition(DisplayRange, Viewport.Left, true) - DisplayRange.Column - extraRenderCount) : 0,
                right = Math.Max(0, DisplayRange.ColumnsCount - (left + MaxHtmlRowsAndColumns));
            // Style is filled in here because the container div below serializes it with
            // Style.ToString().
            Style.Display = C1StyleDisplay.Grid;
            Style.GridTemplateColumns = GetTemplateColumns(left);
            Style.GridTemplateRows = GetTemplateRows(before);
            // The margin reserves the pixel size of the skipped rows and columns, so the rendered
            // window sits at its true position and the scrollable extent stays the full range.
            if (before > 0 || after > 0 || left > 0 || right > 0)
            {
                var oy = Adapter.GetRowOffset(DisplayRange.Row, DisplayRange.Row + before);
                var ay = Adapter.GetRowOffset(DisplayRange.Row + DisplayRange.RowsCount - after, DisplayRange.Row + DisplayRange.RowsCount);
                var ox = Adapter.GetColumnOffset(DisplayRange.Column, DisplayRange.Column + left);
                var ax = Adapter.GetColumnOffset(DisplayRange.Column + DisplayRange.ColumnsCount - right, DisplayRange.Column + DisplayRange.ColumnsCount);
                // Left and top margins are the offsets of the skipped leading columns and rows;
                // right and bottom are the offsets covering the skipped trailing ones.
                Style.Margin = ThicknessEx.Create(ox, oy, ax, ay);
            }
            else
                Style.Margin = null;

            // Optionally emits columns and rows elements describing counts, frozen tracks and
            // resize permissions, for the tracks EnumerateColumns and EnumerateRows yield.
            if (RenderModel)
            {
                // add columns
                builder.OpenElement(0, "columns");
                builder.AddAttribute(1, "count", DisplayRange.ColumnsCount);
                builder.AddAttribute(1, "frozen-columns", Adapter.GetFrozenColumns());
                // Index -1 asks for the grid-wide default; a column gets its own allowResizing
                // attribute only when it differs from that default, which keeps the model small.
                var gDefAllow = Adapter.CanSetColumnWidth(-1, -1);
                // bool.ToString gives "True"/"False", so it is lowercased to the "true"/"false"
                // attribute form.
                builder.AddAttribute(2, "allowResizing", gDefAllow.ToString().ToLower());
                foreach (var columnTuple in EnumerateColumns())
                {
                    builder.OpenElement(3, "column");
                    builder.AddAttribute(4, "index", columnTuple.Item1);
                    bool defAllow = Adapter.CanSetColumnWidth(-1, columnTuple.Item1);
                    if (gDefAllow != defAllow)
                    { 
                        builder.AddAttribute(5, "allowResizing", defAllow.ToString().ToLower());
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                //add rows
                builder.OpenElement(10, "rows");
                builder.AddAttribute(11, "count", DisplayRange.RowsCount);
                builder.AddAttribute(11, "frozen-rows", Adapter.GetFrozenRows());
                bool gRowDefAllow = Adapter.CanSetRowHeight(-1, -1);
                builder.AddAttribute(12, "allowResizing", gRowDefAllow.ToString().ToLower());
                foreach (var rowTuple in EnumerateRows())
                {
                    builder.OpenElement(13, "row");
                    builder.AddAttribute(14, "index", rowTuple.Item1);
                    bool defAllow = Adapter.CanSetRowHeight(rowTuple.Item1, -1);
                    if (gRowDefAllow != defAllow)
                    { 
                        builder.AddAttribute(15, "allowResizing", defAllow.ToString().ToLower());
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            } 

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", Style.ToString());

            // A merged range covers several row/column pairs; the first pair reached emits the
            // cell and the later ones find the range already in this set and are skipped.
            var selectedCells = new HashSet<GridControlRange>();

            foreach (var rowTuple in EnumerateRows())
            {
                foreach (var colTuple in EnumerateColumns())
                {
                    var cellRange = new GridControlRange(rowTuple.Item1, colTuple.Item1);
                    // MergingRange here is Changing/Changed event args range
                    var extendedRange = Adapter.GetMergedRange(cellRange).Intersection(MergingRange ?? DisplayRange);// skip merging calculation when refreshing one cell event known args (when need refresh particular cell)
                    if (!selectedCells.Contains(extendedRange))
                    {
                        selectedCells.Add(extendedRange);

                        bool isEditing = ShowEditor(extendedRange);

                        // open cell
                        builder.OpenElement(22, "div");
                        // Keying by range lets Blazor match each cell div to its previous render
                        // by range instead of by position.
                        builder.SetKey(extendedRange);
                        var dragColumn = Adapter.CanDragColumn(rowTuple.Item1, colTuple.Item1);
                        var dragRow = Adapter.CanDragRow(rowTuple.Item1, colTuple.Item1);

                        var cellClass = new StringBuilder();

                        // When border is set for grid control we always use border, but when drawing selection we should ignore some of the rows/columns
                        var internalBorders = GetCellInternalBorders(extendedRange);
                        // Adapter classes come first; the drag, resize and merged-cell markers are
                        // then appended, each with its own leading space.
                        cellClass.Append(String.Join(" ", Adapter.GetCellCssClasses(extendedRange, internalBorders)));

                        if (dragColumn)
                            cellClass.Append(" column-draggable");
                        if (dragRow)
                            cellClass.Append(" row-draggable");
                        if (Adapter.CanSetRowHeight(rowTuple.Item1, colTuple.Item1))
                            cellClass.Append(" row-resizable");
                        if (extendedRange.ColumnsCount > 1 || extendedRange.RowsCount > 1)
                            cellClass.Append(" merged-cell");

                        builder.AddAttribute(23, "class", cellClass.ToString());
                        builder.AddAttribute(24, "row-index", extendedRange.Row);
                        builder.AddAttribute(25, "col-index", extendedRange.Column);

                        // Each cell starts from a new style built from the grid-wide CellStyle,
                        // which the adapter then adjusts for this range.
                        var cellStyle = new C1Style(Grid.CellStyle);
                        var title = Adapter.GetCellTitle(extendedRange);
                        if (!string.IsNullOrWhiteSpace(title))
                            builder.AddAttribute(26, "title", title);

                        // ApplySelection is passed through, so with it false the adapter prepares
                        // the style without the selection.
                        Adapter.PrepareCellStyle(extendedRange, cellStyle, ApplySelection, internalBorders);

                        // set cell grid position
                        cellStyle.GridColumn = new C1StyleGridSpan(extendedRange.Column - DisplayRange.Column + 1 - left, extendedRange.ColumnsCount);
                        cellStyle.GridRow = new C1StyleGridSpan(extendedRange.Row - DisplayRange.Row + 1 - before, extendedRange.RowsCount);

                        RenderFragment content;
                        if (isEditing)
                        {
                            // cell already has external borders, so clear padding to not make bigger indentation for cell than other cells
                            cellStyle.Padding = default(C1Thickness);
                            // A valueless "edit" attribute marks the cell that hosts the editor.
                            builder.AddAttribute(27, "edit");
                            content = Adapter.GetCellEditorFragment(extendedRange);
                        }
                        else
                        {
                            content = Adapter.GetCellContentRenderFragment(extendedRange);
                        }
                        builder.AddAttribute(28, "style", cellStyle.ToString());
                        // When the adapter returns no fragment the cell div is emitted empty.
                        if (content != null)
                            builder.AddContent(40, content);

                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Builds grid-template-columns for the rendered window starting at offset, collapsing runs
        /// of equal tracks; three equal tracks A followed by B give "repeat(3,A) B".
        /// </summary>
        private string GetTemplateColumns(int offset)
        {
            var res = new List<string>();
            int cnt = 0;
            string last = null;
            // The window ends at the smaller of the range's column count and offset plus the HTML
            // track limit, matching the columns BuildRenderTree renders.
            for (int vi = Math.Min(DisplayRange.ColumnsCount, offset + MaxHtmlRowsAndColumns), i = offset; i < vi; i++)
            {
                var ci = DisplayRange.Column + i;
                var cell = Adapter.GetActualColumnInfo(ci);
                string cur = GetLength(cell.Width, cell.MinWidth, cell.MaxWidth, cell.IsVisible);
                // Extends the current run while the track text repeats; on a change, the finished
                // run is written as a plain track or as repeat(count,track).
                if (last == null || last == cur) cnt++;
                else
                {
                    if (cnt == 1)
                        res.Add(last);
                    else
                    if (cnt > 1)
                        res.Add($"repeat({cnt},{last})");
                    cnt = 1;
                }
                last = cur;
            }
            // Flushes the last run; an empty window leaves cnt at 0 and returns an empty string.
            if (cnt == 1)
                res.Add(last);
            else
            if (cnt > 1)
                res.Add($"repeat({cnt},{last})");
            return String.Join(" ", res);
        }

        /// <summary>
        /// Same run-length scheme as GetTemplateColumns, applied to row heights.
        /// </summary>
        private string GetTemplateRows(int offset)
        {
            var res = new List<string>();
            int cnt = 0;
            string last = null;
            for (int vi = Math.Min(DisplayRange.RowsCount, offset + MaxHtmlRowsAndColumns), i = offset; i < vi; i++)
            {
                var ri = DisplayRange.Row + i;
                var cell = Adapter.GetActualRowInfo(ri);
                string cur = GetLength(cell.Height, cell.MinHeight, cell.MaxHeight, cell.IsVisible);
                if (last == null || last == cur) cnt++;
                else
                {
                    if (cnt == 1)
                        res.Add(last);
                    else
                    if (cnt > 1)
                        res.Add($"repeat({cnt},{last})");
                    cnt = 1;
                }
                last = cur;
            }
            if (cnt == 1)
                res.Add(last);
            else
            if (cnt > 1)
                res.Add($"repeat({cnt},{last})");
            return String.Join(" ", res);
        }

        private static string GetLength(GridLength length, double min, double max, bool visible)
        {
            // A hidden track gets size 0 but keeps its grid line, so the positions of later cells
            // stay correct.
            if (!visible)
                return "0";
            if (length.IsAuto)
                return "max-content";
            if (length.IsStar)
            {
                // Star lengths become fr units; a positive minimum wraps them as minmax(min, Nfr)
                // so the track cannot shrink below it.
                string track = $"{length.Value}fr";
                if (min > 0)
                    track = $"minmax({new C1StyleLength(min)},{track})";
                return track;
            }
            // Absolute lengths are written through C1StyleLength.
            return new C1StyleLength(length.Value).ToString();
        }

        #endregion

        internal void Refresh(GridControlRange intersection, bool recycleCells = true)
        {
            // Schedules a re-render of the whole panel.
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // Drops the grid reference before base disposal; Adapter and every member reading Grid
            // fail after this.
            Grid = null; // fix memory leak
            base.Dispose(disposing);
        }
    }
}
