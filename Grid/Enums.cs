using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Defines supported aggregate functions used for calculating aggregates.
    /// </summary>
    public enum GridAggregate
    {
        /// <summary>
        /// No aggregation.
        /// </summary>
        None,
        /// <summary>
        /// The summary of all values.
        /// </summary>
        Sum,
        /// <summary>
        /// The count of the items that have a non-Null value.
        /// </summary>
        Count,
        /// <summary>
        /// The average of all values.
        /// </summary>
        Average,
        /// <summary>
        /// The maximum value.
        /// </summary>
        Maximum,
        /// <summary>
        /// The minimum value.
        /// </summary>
        Minimum,
        /// <summary>
        /// A string representing the range of the grid in which the aggregate 
        /// is being applied (i.e. A2:B5, A7:D8, etc.).
        /// </summary>
        Range,
        /// <summary>
        /// The standard deviation of all values.
        /// </summary>
        Std,
        /// <summary>
        /// The variance of all values.
        /// </summary>
        Var,
        /// <summary>
        /// The standard deviation of all values on population.
        /// </summary>
        StdPop,
        /// <summary>
        /// The variance of all values on population.
        /// </summary>
        VarPop,
        /// <summary>
        /// The custom aggregate that calculated by passed extension.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Defines settings for allowing rows or columns to be dragged by the user.
    /// </summary>
    public enum GridAllowDragging
    {
        /// <summary>
        /// Dragging is not allowed.
        /// </summary>
        None,
        /// <summary>
        /// Users allowed to drag column(s).
        /// </summary>
        Columns,
        /// <summary>
        /// Users allowed to drag row(s).
        /// </summary>
        Rows,
        /// <summary>
        /// Users allowed to drag column(s) and/or row(s).
        /// </summary>
        Both,
    }

    /// <summary>
    /// Defines settings for merging repeating cells, column headers, row headers and footers.
    /// </summary>
    [Flags]
    public enum GridAllowMerging
    {
        /// <summary>
        /// No cells are merged.
        /// </summary>
        None = 0,
        /// <summary>
        /// Repeating cells are merged in rows and columns.
        /// </summary>
        Cells = 1,
        /// <summary>
        /// Repeating cells are merged in column headers area.
        /// </summary>
        ColumnHeaders = 2,
        /// <summary>
        /// Repeating cells are merged in row headers area.
        /// </summary>
        RowHeaders = 4,
        /// <summary>
        /// Repeating cells are merged in column footers area.
        /// </summary>
        ColumnFooters = 8,
        /// <summary>
        /// Repeating cells are merged in row and column headers.
        /// </summary>
        AllHeaders = ColumnHeaders | RowHeaders,
        /// <summary>
        /// All cells are merged.
        /// </summary>
        All = Cells | ColumnHeaders | RowHeaders | ColumnFooters
    }

    /// <summary>
    /// Defines settings for allowing rows or columns to be resized by the user.
    /// </summary>
    public enum GridAllowResizing
    {
        /// <summary>
        /// Resizing is not allowed.
        /// </summary>
        None,
        /// <summary>
        /// Resizing columns is allowed.
        /// </summary>
        Columns,
        /// <summary>
        /// Resizing rows is allowed.
        /// </summary>
        Rows,
        /// <summary>
        /// Resizing columns and/or rows is allowed.
        /// </summary>
        Both
    }

    /// <summary>
    /// Defines settings for auto-sizing columns to fit their contents.
    /// </summary>
    [Flags]
    public enum GridAutoSizeMode
    {
        /// <summary>
        /// Autosize is not done.
        /// </summary>
        None = 0,
        /// <summary>
        /// Autosize is done for headers only.
        /// </summary>
        Headers = 1,
        /// <summary>
        /// Autosize is done for cells only (headers are not considered).
        /// </summary>
        Cells = 2,
        /// <summary>
        /// Autosize is done for headers and cells.
        /// </summary>
        Both = 3
    }

    /// <summary>
    /// Defines the type of a cell.
    /// </summary>
    public enum GridCellType
    {
        /// <summary>
        /// Generic cell type.
        /// </summary>
        Cell,
        /// <summary>
        /// Column header type.
        /// </summary>
        ColumnHeader,
        /// <summary>
        /// Row header type.
        /// </summary>
        RowHeader,
        /// <summary>
        /// The top left header that displays icons used to collapse and expand 
        /// all group rows and tree grid rows.
        /// </summary>
        TopLeft,
        /// <summary>
        /// The bottom left header that displays icons used to collapse and expand 
        /// all group rows and tree grid rows.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// Column footer type.
        /// </summary>
        ColumnFooter
    }

    /// <summary>
    /// Defines the conditions under which the option button inside 
    /// current column header on the minimized screen or started touch 
    /// is shown or hidden.
    /// </summary>
    [Flags]
    public enum GridColumnOptionsMenuVisibility
    {
        /// <summary>
        /// No options menu button in column header.
        /// </summary>
        Collapsed = 0,
        /// <summary>
        /// Options menu button visible in column header.
        /// </summary>
        Visible = 1,
        /// <summary>
        /// Options menu button visible in column header when mouse is over it.
        /// </summary>
        MouseOver = 4,
        /// <summary>
        /// Intelligent mode. Options menu button is visible under conditions 
        /// of <see cref="GridColumnOptionsMenuVisibility.Visible"/> on the 
        /// minimized screen or started touch and 
        /// <see cref="GridColumnOptionsMenuVisibility.MouseOver"/> on normal 
        /// screen.
        /// </summary>
        Auto = 8,
    }

    /// <summary>
    /// Defines whether a date/time column shows dates or times.
    /// </summary>
    public enum GridDateTimeColumnMode
    {
        /// <summary>
        /// Date column.
        /// </summary>
        Date,
        /// <summary>
        /// Time column.
        /// </summary>
        Time
    }

    /// <summary>
    /// Defines settings for how the row detail content is shown or hidden.
    /// </summary>
    public enum GridDetailVisibilityMode
    {
        /// <summary>
        /// The details of all rows are collapsed. Only one row can be expanded at a time.
        /// </summary>
        ExpandSingle,
        /// <summary>
        /// The details of all rows are collapsed. Can expand multiple rows.
        /// </summary>
        ExpandMultiple,
        /// <summary>
        /// The details of selected row are shown. Details of other rows are collapsed.
        /// </summary>
        Selection,
    }

    /// <summary>
    /// Defines the file format in which you want to save the GridControl from Client Side.
    /// </summary>
    public enum GridFileFormat
    {
        /// <summary>
        /// Saves the grid in csv format.
        /// </summary>
        Csv,
        /// <summary>
        /// Saves the grid in text format.
        /// </summary>
        Text,
        /// <summary>
        /// Saves the grid in html format.
        /// </summary>
        Html,
    }

    /// <summary>
    /// Defines settings for placement of the group row.
    /// </summary>
    public enum GridGroupRowPosition
    {
        /// <summary>
        /// Above the group content.
        /// </summary>
        AboveData,
        /// <summary>
        /// Below the group content.
        /// </summary>
        BelowData,
        /// <summary>
        /// No group rows.
        /// </summary>
        None
    }

    /// <summary>
    /// Defines settings for placement of the group summaries.
    /// </summary>
    public enum GridGroupSummariesPosition
    {
        /// <summary>
        /// Show aggregates in group row.
        /// </summary>
        Group,
        /// <summary>
        /// Show aggregates at the bottom of the table
        /// (group rows will be hidden).
        /// </summary>
        Bottom,
        /// <summary>
        /// No aggregates.
        /// </summary>
        None
    }

    /// <summary>
    /// Defines settings for showing or hiding the scrollable and 
    /// fixed column or row headers.
    /// </summary>
    [Flags]
    public enum GridHeadersVisibility
    {
        /// <summary>
        /// No Headers.
        /// </summary>
        None = 0,
        /// <summary>
        /// Show column headers.
        /// </summary>
        Column = 1,
        /// <summary>
        /// Show row headers.
        /// </summary>
        Row = 2,
        /// <summary>
        /// Show column and row headers.
        /// </summary>
        All = Row | Column
    }

    /// <summary>
    /// Defines settings for selecting the cell, row or column after mouse is over it.
    /// </summary>
    public enum GridMouseOverMode
    {
        /// <summary>
        /// Nothing selected by mouse over.
        /// </summary>
        None,
        /// <summary>
        /// Selected all cells, that selected normally.
        /// </summary>
        Selection,
        /// <summary>
        /// Selected one cell by mouse over.
        /// </summary>
        Cell,
        /// <summary>
        /// Selected one row by mouse over.
        /// </summary>
        Row,
        /// <summary>
        /// Selected one column by mouse over.
        /// </summary>
        Column
    }

    /// <summary>
    /// Defines settings for placement of a 'new row' template.
    /// </summary>
    public enum GridNewRowPosition
    {
        /// <summary>
        /// No 'new row' template.
        /// </summary> 
        None,
        /// <summary>
        /// 'New row' template on the top of the grid.
        /// </summary>
        Top,
        /// <summary>
        /// 'New row' template at the bottom of the grid.
        /// </summary>
        Bottom
    }

    /// <summary>
    /// Defines the row type.
    /// </summary>
    public enum GridRowColType
    {
        /// <summary>
        /// Row with column headers.
        /// </summary>
        Header,
        /// <summary>
        /// Normal data row.
        /// </summary>
        Cell,
        /// <summary>
        /// Row with column footers.
        /// </summary>
        Footer
    }

    /// <summary>
    /// Internal editing state of a row; it is not part of the public API. It is not marked [Flags],
    /// so a row holds exactly one of these states at a time.
    /// </summary>
    internal enum GridRowEditingState
    {
        /// <summary>
        /// As the first member, Normal is 0 and is also default(GridRowEditingState), so a field of
        /// this type that was never assigned reads as Normal.
        /// </summary>
        Normal,
        /// <summary>
        /// The values are implicit and follow declaration order: Normal 0, Beginning 1, Editing 2,
        /// Removing 3, Finishing 4. Inserting or reordering members shifts every later number.
        /// </summary>
        Beginning,
        Editing,
        Removing,
        Finishing
    }

    /// <summary>
    /// Defines save options to use when a grid saved to string, file or stream.
    /// </summary>
    [Flags]
    public enum GridSaveOptions
    {
        /// <summary>
        /// The grid saved with ordinary options.
        /// </summary>
        None = 0,
        /// <summary>
        /// Column headers will be saved.
        /// </summary>
        SaveColumnHeaders = 1 << 0,
        /// <summary>
        /// Row headers will be saved.
        /// </summary>
        SaveRowHeaders = 1 << 2,
        /// <summary>
        /// Headers will be saved.
        /// </summary>
        SaveHeaders = SaveColumnHeaders | SaveRowHeaders,
        /// <summary>
        /// Only visible rows will be saved.
        /// </summary>
        VisibleRows = 1 << 3,
        /// <summary>
        /// Only visible columns will be saved.
        /// </summary>
        VisibleColumns = 1 << 4,
        /// <summary>
        /// Only visible cells will be saved.
        /// </summary>
        VisibleOnly = VisibleRows | VisibleColumns,
        /// <summary>
        /// Values will be saved in formatted view.
        /// </summary>
        Formatted = 1 << 5
    }

    /// <summary>
    /// Defines settings for selecting the grid cells.
    /// </summary>
    public enum GridSelectionMode
    {
        /// <summary>
        /// No selection.
        /// </summary>
        None,
        /// <summary>
        /// Select one cell.
        /// </summary>
        Cell,
        /// <summary>
        /// Select range of cells.
        /// </summary>
        CellRange,
        /// <summary>
        /// Select one row.
        /// </summary>
        Row,
        /// <summary>
        /// Select range of rows.
        /// </summary>
        RowRange,
        /// <summary>
        /// Select one column.
        /// </summary>
        Column,
        /// <summary>
        /// Select range of columns.
        /// </summary>
        ColumnRange,
        /// <summary>
        /// Select multiple ranges.
        /// </summary>
        MultiRange,
        /// <summary>
        /// ListBox mode.
        /// <para>
        /// In this mode the grid operates like ListBox.
        /// You can select multiple rows by clicking with Shift and Ctrl keys pressed,
        /// but clicking without the modifier keys will select a single row.
        /// When the user selects multiple rows at once, the Selection collection(range) will
        /// not be updated automatically. To get an array of the selected rows use the
        /// ListBoxSource property.
        /// </para>
        /// </summary>
        ListBox,
        /// <summary>
        /// Selects multiple columns.
        /// </summary>
        MultiColumns
    }

    /// <summary>
    /// Defines settings for placement of sorting icons.
    /// </summary>
    public enum GridSortIconPosition
    {
        /// <summary>
        /// Sort icon on the left side of header.
        /// </summary>
        Left,
        /// <summary>
        /// Sort icon inline header depend on <see cref="GridColumn"/> align.
        /// </summary>
        Inline,
        /// <summary>
        /// Sort icon on the right side of header.
        /// </summary>
        Right
    }

    /// <summary>
    /// GridControl render as Default style or Classic style.
    /// </summary>
    public enum GridStyle
    {
        /// <summary>
        /// Default style render grid
        /// </summary>
        Default,
        /// <summary>
        /// Classic style render grid
        /// </summary>
        Classic
    }

    /// <summary>
    /// Defines settings for how tree grids display nested levels.
    /// </summary>
    [Flags]
    public enum GridTreeExpandMode
    {
        /// <summary>
        /// Tree nodes are expanded/collapsed in response to collapse/expand icon clicks.
        /// </summary>
        OnDemand = 0,
        /// <summary>
        /// Tree nodes are initially collapsed.
        /// </summary>
        Collapsed = 1,
        /// <summary>
        /// Tree nodes are initially expanded.
        /// </summary>
        Expanded = 3,
    }

    /// <summary>
    /// Defines visual indicator for cell with invalid value.
    /// </summary>
    [Flags]
    public enum GridValidationIndicator
    {
        /// <summary>
        /// No visual indicator is displayed.
        /// </summary>
        None = 0,
        /// <summary>
        /// The visual indicator is a line under any cell with validation error.
        /// </summary>
        Underline = 1,
        /// <summary>
        /// The visual indicator is a equal triangle in the top left corner of any cell with validation error.
        /// </summary>
        Triangle = 2,
        /// <summary>
        /// Displays a border around any cell with validation error.
        /// </summary>
        Border = 4,
    }
}
