/*
 * Helper extensions that classify grid enums, plus a converter that builds group header text. Cell
 * types map to row and column kinds and back, and merge settings decide which cell types may
 * merge. Selection modes are sorted into cell, row or column categories and into single or
 * multiple, and tree expand modes are tested for on-demand or expanded. GroupHeaderConverter reads
 * its grid's GroupHeaderFormat on each conversion and fills the named placeholders from a group
 * row.
 */
using System;
using C1.Blazor.Input;
using C1.Blazor.Core;

namespace C1.Blazor.Grid
{
    internal static class GridCellTypeEx
    {
        /// <summary>
        /// Gets the column type associated with this cell type.
        /// </summary>
        public static GridRowColType GetColumnType(this GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.TopLeft:
                case GridCellType.RowHeader:
                case GridCellType.BottomLeft:
                    return GridRowColType.Header;
            }
            return GridRowColType.Cell;
        }

        /// <summary>
        /// Gets the row type associated with this cell type.
        /// </summary>
        public static GridRowColType GetRowType(this GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.TopLeft:
                case GridCellType.ColumnHeader:
                    return GridRowColType.Header;
                case GridCellType.BottomLeft:
                case GridCellType.ColumnFooter:
                    return GridRowColType.Footer;
            }
            return GridRowColType.Cell;
        }

        /// <summary>
        /// Inverse of the two methods above: for each of the six named cell types,
        /// Create(t.GetRowType(), t.GetColumnType()) returns t, e.g. Footer and Header give
        /// BottomLeft. Any column kind other than Header is treated as a data column, and any row
        /// kind other than Header or Footer as a data row.
        /// </summary>
        internal static GridCellType Create(GridRowColType rowType, GridRowColType columnType)
        {
            switch (rowType)
            {
                case GridRowColType.Header:
                    switch (columnType)
                    {
                        case GridRowColType.Header:
                            return GridCellType.TopLeft;
                        default:
                            return GridCellType.ColumnHeader;
                    }
                case GridRowColType.Footer:
                    switch (columnType)
                    {
                        case GridRowColType.Header:
                            return GridCellType.BottomLeft;
                        default:
                            return GridCellType.ColumnFooter;
                    }
                default:
                    switch (columnType)
                    {
                        case GridRowColType.Header:
                            return GridCellType.RowHeader;
                        default:
                            return GridCellType.Cell;
                    }
            }
        }
    }

    /// <summary>
    /// Each test lists the GridAllowMerging values that enable merging for one area. All enables
    /// every area, while AllHeaders covers column headers, row headers and both corners but not
    /// footers or data cells.
    /// </summary>
    internal static class GridAllowMergingEx
    {
        public static bool MergeCells(this GridAllowMerging allowMerging)
        {
            return allowMerging == GridAllowMerging.Cells ||
                   allowMerging == GridAllowMerging.All;
        }
        public static bool MergeColumnHeaders(this GridAllowMerging allowMerging)
        {
            switch (allowMerging)
            {
                case GridAllowMerging.ColumnHeaders:
                case GridAllowMerging.AllHeaders:
                case GridAllowMerging.All:
                    return true;
            }
            return false;
        }
        public static bool MergeRowHeaders(this GridAllowMerging allowMerging)
        {
            switch (allowMerging)
            {
                case GridAllowMerging.RowHeaders:
                case GridAllowMerging.AllHeaders:
                case GridAllowMerging.All:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Corner cells merge only when both header kinds do, which among the listed values means
        /// AllHeaders or All.
        /// </summary>
        public static bool MergeTopLeftCells(this GridAllowMerging allowMerging)
        {
            return allowMerging.MergeColumnHeaders() && allowMerging.MergeRowHeaders();
        }
        public static bool MergeBottomLeftCells(this GridAllowMerging allowMerging)
        {
            return allowMerging.MergeColumnHeaders() && allowMerging.MergeRowHeaders();
        }
        public static bool MergeColumnFooters(this GridAllowMerging allowMerging)
        {
            return allowMerging == GridAllowMerging.ColumnFooters ||
                   allowMerging == GridAllowMerging.All;
        }
        /// <summary>
        /// Dispatches on cell type; any type not listed, including Cell, falls back to MergeCells,
        /// which is true only for Cells or All.
        /// </summary>
        public static bool CanMergeCellType(this GridAllowMerging allowMerging, GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.ColumnHeader:
                    return allowMerging.MergeColumnHeaders();
                case GridCellType.ColumnFooter:
                    return allowMerging.MergeColumnFooters();
                case GridCellType.RowHeader:
                    return allowMerging.MergeRowHeaders();
                case GridCellType.TopLeft:
                    return allowMerging.MergeTopLeftCells();
                case GridCellType.BottomLeft:
                    return allowMerging.MergeBottomLeftCells();
            }
            return allowMerging.MergeCells();
        }
    }

    internal static class GridSelectionModeEx
    {
        public static bool IsCellSelection(this GridSelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case GridSelectionMode.Cell:
                case GridSelectionMode.CellRange:
                case GridSelectionMode.MultiRange:
                    return true;
            }
            return false;
        }

        public static bool IsRowSelection(this GridSelectionMode selectionMode) 
        {
            switch (selectionMode)
            {
                case GridSelectionMode.Row:
                case GridSelectionMode.RowRange:
                case GridSelectionMode.ListBox:
                    return true;
            }
            return false;
        }

        public static bool IsColumnSelection(this GridSelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case GridSelectionMode.Column:
                case GridSelectionMode.ColumnRange:
                case GridSelectionMode.MultiColumns:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for the three Range modes and for MultiRange, ListBox and MultiColumns;
        /// IsMultiRange below is the same set without the Range modes.
        /// </summary>
        public static bool IsMultiple(this GridSelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case GridSelectionMode.CellRange:
                case GridSelectionMode.RowRange:
                case GridSelectionMode.ColumnRange:
                case GridSelectionMode.MultiRange:
                case GridSelectionMode.ListBox:
                case GridSelectionMode.MultiColumns:
                    return true;
            }
            return false;
        }

        public static bool IsMultiRange(this GridSelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case GridSelectionMode.MultiRange:
                case GridSelectionMode.ListBox:
                case GridSelectionMode.MultiColumns:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Produces GroupHeaderFormat text when a GridGroupRow is passed as the parameter. For any
    /// other parameter the input value comes back unchanged, and ConvertBack always returns the
    /// value.
    /// </summary>
    internal class GroupHeaderConverter : IValueConverter
    {
        public GroupHeaderConverter(C1.Blazor.Grid.FlexGrid grid)
        {
            Grid = grid;
        }

        public FlexGrid Grid { get; set; }

        /// <summary>
        /// Matches a placeholder such as {name} or {count:N0}; the first group captures the key,
        /// and the optional second group captures the colon and the format letters.
        /// </summary>
        static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("{(?<name>name|value|level|count)(?<format>:\\w*)?\\}");
        /// <summary>
        /// Key order sets each placeholder's positional index and must match the argument order
        /// given to string.Format below: name 0, value 1, level 2, count 3.
        /// </summary>
        static System.Collections.Generic.List<string> values = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select("name|value|level|count".Split('|'), x => x));

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is GridGroupRow gr)
            {
                // With no placeholder, the format string is returned as is and never passes
                // through string.Format.
                if (!regex.IsMatch(Grid.GroupHeaderFormat))
                    return Grid.GroupHeaderFormat;
                // Example: "{name}: {value} ({count:N0})" is rewritten to "{0}: {1} ({3:N0})",
                // which then fills in GroupName, GroupText and ItemsCount, the last formatted with
                // N0.
                return string.Format(
                    regex.Replace(Grid.GroupHeaderFormat, m =>
                    {
                        var index = values.IndexOf(m.Groups[1].Value).ToString();
                        string format = "";
                        if (m.Groups[2].Success)
                        {
                            format = m.Groups[2].Value;
                        }
                        return "{" + index + format + "}";
                    }),
                    gr.GroupName, gr.GroupText, gr.Level, 
                    gr.ItemsCount);
            }
            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// IsOnDemand and IsExpanded are each true for exactly one GridTreeExpandMode value and false
    /// for every other.
    /// </summary>
    internal static class GridTreeExpandModeEx
    {
        public static bool IsOnDemand(this GridTreeExpandMode treeExpandMode)
        {
            switch (treeExpandMode)
            {
                case GridTreeExpandMode.OnDemand:
                    return true;
            }
            return false;
        }

        public static bool IsExpanded(this GridTreeExpandMode treeExpandMode)
        {
            switch (treeExpandMode)
            {
                case GridTreeExpandMode.Expanded:
                    return true;
            }
            return false;
        }
    }
}
