namespace C1.Blazor.Grid
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::C1.Blazor.Core;
    using global::C1.CodeGeneration;
    using global::C1.DataCollection;

    /// <summary>
    /// Displays data in a grid format. Allows editing, sorting, and grouping of data.
    /// </summary>
    public partial class FlexGrid : C1GridControl
    {
        // Gets the headers visibility for the grid.
        internal GridHeadersVisibility ActualHeadersVisibility { get; private set; } = GridHeadersVisibility.Column;

        // Gets the default width of the columns in this grid. 
        // ActualDefaultColumnWidth has pixel width even ColumnWidth is defined as star width in FlexGrid.
        internal GridLength ActualDefaultColumnWidth { get; private set; } = new GridLength(GridColumn.DEFAULT_COLUMN_WIDTH);

        // Gets the default height of the rows in this grid.
        internal GridLength ActualDefaultRowHeight { get; private set; } = new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        // Gets the default height of the header rows in this grid.
        internal GridLength ActualDefaultColumnHeaderRowHeight { get; private set; } = new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        // Gets the default width of the header columns in this grid.
        internal GridLength ActualDefaultRowHeaderColumnWidth { get; private set; } = new GridLength(41d);

        // Gets the max width for the columns using * in this grid.
        internal double ActualMaxColumnWidth { get; private set; } = double.PositiveInfinity;

        // Gets the max height for the rows using * in this grid.
        internal double ActualMaxRowHeight { get; private set; } = double.PositiveInfinity;

        // Gets the autosize mode for the grid.
        internal GridAutoSizeMode ActualAutoSizeMode { get; private set; } = GridAutoSizeMode.Both;

        // Gets the height of the group rows.
        internal GridLength ActualDefaultGroupRowHeight { get; private set; } =
            new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        #region Properties

        /// <summary>
        /// Gets or sets the way the user can select content in the grid.
        /// </summary>
        [Parameter]
        public GridSelectionMode SelectionMode
        {
            get
            {
                return (GridSelectionMode)GetValue(SelectionModeProperty);
            }
            set
            {
                SetValue(SelectionModeProperty, value);
            }
        }
        [C1DependencyProperty]
        private GridSelectionMode _selectionMode = GridSelectionMode.Row;

        /// <summary>
        /// The selection is reset before the redraw, because ranges chosen under the old mode may
        /// not fit the new one. Refresh comes second so the redraw shows the reset selection.
        /// </summary>
        private void OnSelectionModeChanged()
        {
            // The two false arguments are passed as they stand here; changing them alters how this
            // reset reports itself, not the mode switch.
            Select((IEnumerable<GridCellRange>)null, false, false);
            Refresh();
        }

        /// <summary>
        /// Gets or sets the way to highlight the grid when the mouse pointer is over the control.
        /// </summary>
        [Parameter]
        public GridMouseOverMode MouseOverMode
        {
            get
            {
                return (GridMouseOverMode)GetValue(MouseOverModeProperty);
            }
            set
            {
                SetValue(MouseOverModeProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridMouseOverMode _mouseOverMode = GridMouseOverMode.Selection;

        /// <summary>
        /// Gets or sets the collection of objects used to generate content for rows.
        /// </summary>
        [Parameter]
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether columns should be automatically generated for the bound data.
        /// </summary>
        [Parameter]
        public bool AutoGenerateColumns
        {
            get
            {
                return (bool)GetValue(AutoGenerateColumnsProperty);
            }
            set
            {
                SetValue(AutoGenerateColumnsProperty, value);
            }
        }
        [C1DependencyProperty]
        private bool _autoGenerateColumns = true;

        /// <summary>
        /// Any change to the flag, on or off, runs GenerateColumns again for the current data.
        /// </summary>
        private void OnAutoGenerateColumnsChanged()
        {
            GenerateColumns();
        }

        /// <summary>
        /// Gets or sets the names of one or more properties that contain child items for items in ItemsSource collection.
        /// Property names should be comma-separated.
        /// </summary>
        [Parameter]
        public string ChildItemsPath
        {
            get
            {
                return (string)GetValue(ChildItemsPathProperty);
            }
            set
            {
                SetValue(ChildItemsPathProperty, value);
            }
        }

        private void OnChildItemsPathChanged()
        {
            // Split(',') keeps spaces and empty entries, so "Children,Items" gives two paths but
            // "Children, Items" gives "Children" and " Items", and "" gives one empty path. A null
            // ChildItemsPath throws here because Split is called on it directly.
            _rows.SetChildItemsPaths(ChildItemsPath.Split(','));
        }

        /// <summary>
        /// Gets or sets the minimum width of columns in this grid.
        /// </summary>
        [Parameter]
        public double MinColumnWidth
        {
            get
            {
                return (double)GetValue(MinColumnWidthProperty);
            }
            set
            {
                SetValue(MinColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// The Actual value is copied before the invalidation so the recomputed column sizes use
        /// the new minimum.
        /// </summary>
        private void OnMinColumnWidthChanged()
        {
            ActualMinColumnWidth = MinColumnWidth;
            InvalidateAllColumnsDimensions();
        }

        /// <summary>
        /// Gets or sets the maximum width of columns in this grid.
        /// </summary>
        [Parameter]
        public double MaxColumnWidth
        {
            get
            {
                return (double)GetValue(MaxColumnWidthProperty);
            }
            set
            {
                SetValue(MaxColumnWidthProperty, value);
            }
        }
        /// <summary>
        /// This default must match the initializer of ActualMaxColumnWidth. The Actual value is
        /// only copied from here when the property changes, so the two start equal only by their
        /// initializers.
        /// </summary>
        [C1DependencyProperty]
        private double _maxColumnWidth = double.PositiveInfinity;

        /// <summary>
        /// Copy first, then invalidate, so star-sized columns are re-measured against the new cap.
        /// </summary>
        private void OnMaxColumnWidthChanged()
        {
            ActualMaxColumnWidth = MaxColumnWidth;
            InvalidateAllColumnsDimensions();
        }


        /// <summary>
        /// Gets or sets the minimum height of rows in this grid.
        /// </summary>
        [Parameter]
        public double MinRowHeight
        {
            get
            {
                return (double)GetValue(MinRowHeightProperty);
            }
            set
            {
                SetValue(MinRowHeightProperty, value);
            }
        }

        /// <summary>
        /// Copy first, then invalidate, so row heights are recomputed against the new minimum.
        /// </summary>
        private void OnMinRowHeightChanged()
        {
            ActualMinRowHeight = MinRowHeight;
            InvalidateAllRowsDimensions();
        }

        /// <summary>
        /// Gets or sets the maximum height of rows in this grid.
        /// </summary>
        [Parameter]
        public double MaxRowHeight
        {
            get
            {
                return (double)GetValue(MaxRowHeightProperty);
            }
            set
            {
                SetValue(MaxRowHeightProperty, value);
            }
        }
        /// <summary>
        /// Keep equal to the initializer of ActualMaxRowHeight. Until this property changes, layout
        /// reads that initializer, not this field.
        /// </summary>
        [C1DependencyProperty]
        private double _maxRowHeight = double.PositiveInfinity;

        private void OnMaxRowHeightChanged()
        {
            ActualMaxRowHeight = MaxRowHeight;
            InvalidateAllRowsDimensions();
        }

        /// <summary>
        /// Gets or sets the default width of the <see cref="GridColumn"/> objects or the line width of the <see cref="GridRow"/> objects in this grid.
        /// </summary>
        /// <remarks>
        /// Note: LineWidth is the <see cref="GridRow"/> height or the <see cref="GridColumn"/> width. 
        /// </remarks>
        [Parameter]
        public GridLength DefaultColumnWidth
        {
            get
            {
                return (GridLength)GetValue(DefaultColumnWidthProperty);
            }
            set
            {
                SetValue(DefaultColumnWidthProperty, value);
            }
        }
        /// <summary>
        /// Keep equal to the initializer of ActualDefaultColumnWidth, which layout reads until the
        /// first change is copied over.
        /// </summary>
        [C1DependencyProperty]
        private GridLength _defaultColumnWidth = new GridLength(GridColumn.DEFAULT_COLUMN_WIDTH);

        /// <summary>
        /// The stored value may be a star length. The Actual property is overwritten with it here,
        /// and every column is invalidated because any of them may rely on the default.
        /// </summary>
        private void OnDefaultColumnWidthChanged()
        {
            ActualDefaultColumnWidth = DefaultColumnWidth;
            InvalidateAllColumnsDimensions();
        }


        /// <summary>
        /// Gets or sets the default height of the <see cref="GridRow"/> objects or the line width of the <see cref="GridColumn"/> objects in this grid.
        /// </summary>
        /// <remarks>
        /// Note: LineWidth is the <see cref="GridRow"/> height or the <see cref="GridColumn"/> width. 
        /// </remarks>
        [Parameter]
        public GridLength DefaultRowHeight
        {
            get
            {
                return (GridLength)GetValue(DefaultRowHeightProperty);
            }
            set
            {
                SetValue(DefaultRowHeightProperty, value);
            }
        }
        /// <summary>
        /// Keep equal to the initializer of ActualDefaultRowHeight, which layout reads until this
        /// property first changes.
        /// </summary>
        [C1DependencyProperty]
        private GridLength _defaultRowHeight = new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        private void OnDefaultRowHeightChanged()
        {
            ActualDefaultRowHeight = DefaultRowHeight;
            InvalidateAllRowsDimensions();
        }


        /// <summary>
        /// Gets or sets the default height of each column header row in this grid.
        /// </summary>
        [Parameter]
        public GridLength DefaultColumnHeaderRowHeight
        {
            get
            {
                return (GridLength)GetValue(DefaultColumnHeaderRowHeightProperty);
            }
            set
            {
                SetValue(DefaultColumnHeaderRowHeightProperty, value);
            }
        }
        /// <summary>
        /// Keep equal to the initializer of ActualDefaultColumnHeaderRowHeight.
        /// </summary>
        [C1DependencyProperty]
        private GridLength _defaultColumnHeaderRowHeight = new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        /// <summary>
        /// A header row height is a row dimension, so rows, not columns, are invalidated.
        /// </summary>
        private void OnDefaultColumnHeaderRowHeightChanged()
        {
            ActualDefaultColumnHeaderRowHeight = DefaultColumnHeaderRowHeight;
            InvalidateAllRowsDimensions();
        }


        /// <summary>
        /// Gets or sets the default width of each row header column in this grid.
        /// </summary>
        [Parameter]
        public GridLength DefaultRowHeaderColumnWidth
        {
            get
            {
                return (GridLength)GetValue(DefaultRowHeaderColumnWidthProperty);
            }
            set
            {
                SetValue(DefaultRowHeaderColumnWidthProperty, value);
            }
        }
        /// <summary>
        /// The 41 here must match the initializer of ActualDefaultRowHeaderColumnWidth; change both
        /// together.
        /// </summary>
        [C1DependencyProperty]
        private GridLength _defaultRowHeaderColumnWidth = new GridLength(41d);

        /// <summary>
        /// The row header is a column, so its width change invalidates column dimensions, not rows.
        /// </summary>
        private void OnDefaultRowHeaderColumnWidthChanged()
        {
            ActualDefaultRowHeaderColumnWidth = DefaultRowHeaderColumnWidth;
            InvalidateAllColumnsDimensions();
        }


        /// <summary>
        /// Gets or sets a value indicating which headers (if any) should be displayed.
        /// </summary>
        [Parameter]
        public GridHeadersVisibility HeadersVisibility
        {
            get
            {
                return (GridHeadersVisibility)GetValue(HeadersVisibilityProperty);
            }
            set
            {
                SetValue(HeadersVisibilityProperty, value);
            }
        }
        /// <summary>
        /// Both a changing and a changed callback are wired, so code can run with the old
        /// visibility still in place and again once the new one is stored.
        /// </summary>
        [C1DependencyProperty(OnChangingCallback = nameof(OnHeadersVisibilityChanging),
            OnChangedCallback = nameof(OnHeadersVisibilityChanged))]
        private GridHeadersVisibility _headersVisibility = GridHeadersVisibility.Column;

        /// <summary>
        /// Gets or sets a value determining how gridlines should be displayed within the <see cref="GridPanel"/> of <see cref="GridCellType.ColumnHeader"/>.
        /// </summary>
        [Parameter]
        public GridLinesVisibility ColumnHeaderGridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)GetValue(ColumnHeaderGridLinesVisibilityProperty);
            }
            set
            {
                SetValue(ColumnHeaderGridLinesVisibilityProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridLinesVisibility _columnHeaderGridLinesVisibility = GridLinesVisibility.Both;


        /// <summary>
        /// Gets or sets a value determining how gridlines should be displayed within the <see cref="GridPanel"/> of <see cref="GridCellType.ColumnFooter"/>.
        /// </summary>
        [Parameter]
        public GridLinesVisibility ColumnFooterGridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)GetValue(ColumnFooterGridLinesVisibilityProperty);
            }
            set
            {
                SetValue(ColumnFooterGridLinesVisibilityProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridLinesVisibility _columnFooterGridLinesVisibility = GridLinesVisibility.Both;


        /// <summary>
        /// Gets or sets a value determining how gridlines should be displayed within the <see cref="GridPanel"/> of <see cref="GridCellType.RowHeader"/>.
        /// </summary>
        [Parameter]
        public GridLinesVisibility RowHeaderGridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)GetValue(RowHeaderGridLinesVisibilityProperty);
            }
            set
            {
                SetValue(RowHeaderGridLinesVisibilityProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridLinesVisibility _rowHeaderGridLinesVisibility = GridLinesVisibility.Both;


        /// <summary>
        /// Gets or sets a value determining how gridlines should be displayed within the <see cref="GridPanel"/> of <see cref="GridCellType.TopLeft"/>.
        /// </summary>
        [Parameter]
        public GridLinesVisibility TopLeftHeaderGridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)GetValue(TopLeftHeaderGridLinesVisibilityProperty);
            }
            set
            {
                SetValue(TopLeftHeaderGridLinesVisibilityProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridLinesVisibility _topLeftHeaderGridLinesVisibility = GridLinesVisibility.Both;


        /// <summary>
        /// Gets or sets a value determining how gridlines should be displayed within the <see cref="GridPanel"/> of <see cref="GridCellType.BottomLeft"/>.
        /// </summary>
        [Parameter]
        public GridLinesVisibility BottomLeftHeaderGridLinesVisibility
        {
            get
            {
                return (GridLinesVisibility)GetValue(BottomLeftHeaderGridLinesVisibilityProperty);
            }
            set
            {
                SetValue(BottomLeftHeaderGridLinesVisibilityProperty, value);
            }
        }
        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridLinesVisibility _bottomLeftHeaderGridLinesVisibility = GridLinesVisibility.Both;

        /// <summary>
        /// Gets or sets the color of the gridlines within the <see cref="GridPanel"/> of <see cref="GridCellType.ColumnHeader"/>.
        /// </summary>
        [Parameter]
        public C1Color ColumnHeaderGridLinesBrush
        {
            get
            {
                return (C1Color)GetValue(ColumnHeaderGridLinesBrushProperty);
            }
            set
            {
                SetValue(ColumnHeaderGridLinesBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the gridlines within the <see cref="GridPanel"/> of <see cref="GridCellType.ColumnFooter"/>.
        /// </summary>
        [Parameter]
        public C1Color ColumnFooterGridLinesBrush
        {
            get
            {
                return (C1Color)GetValue(ColumnFooterGridLinesBrushProperty);
            }
            set
            {
                SetValue(ColumnFooterGridLinesBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the gridlines within the <see cref="GridPanel"/> of <see cref="GridCellType.RowHeader"/>.
        /// </summary>
        [Parameter]
        public C1Color RowHeaderGridLinesBrush
        {
            get
            {
                return (C1Color)GetValue(RowHeaderGridLinesBrushProperty);
            }
            set
            {
                SetValue(RowHeaderGridLinesBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the gridlines within the <see cref="GridPanel"/> of <see cref="GridCellType.TopLeft"/>.
        /// </summary>
        [Parameter]
        public C1Color TopLeftHeaderGridLinesBrush
        {
            get
            {
                return (C1Color)GetValue(TopLeftHeaderGridLinesBrushProperty);
            }
            set
            {
                SetValue(TopLeftHeaderGridLinesBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the gridlines within the <see cref="GridPanel"/> of <see cref="GridCellType.BottomLeft"/>.
        /// </summary>
        [Parameter]
        public C1Color BottomLeftHeaderGridLinesBrush
        {
            get
            {
                return (C1Color)GetValue(BottomLeftHeaderGridLinesBrushProperty);
            }
            set
            {
                SetValue(BottomLeftHeaderGridLinesBrushProperty, value);
            }
        }

        [C1DependencyProperty]
        private GridAllowResizing _allowResizing = GridAllowResizing.Columns;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridAllowDragging _allowDragging = GridAllowDragging.Columns;

        [C1DependencyProperty]
        private GridAutoSizeMode _autoSizeMode = GridAutoSizeMode.Both;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private string _groupHeaderFormat = "{value} ({count:n0} items)";

        [C1DependencyProperty]
        private bool _allowSorting = true;

        [C1DependencyProperty]
        private bool _allowFiltering = true;

        [C1DependencyProperty]
        private bool _allowGrouping = true;

        [C1DependencyProperty]
        private bool _allowDeleting = true;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private bool _showSort = true;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private bool _showFilter = true;

        [C1DependencyProperty]
        private double _treeIndent = DefaultTreeIndent;

        [C1DependencyProperty]
        private C1Style _groupRowStyle = DEFAULT_GROUP_ROW_STYLE;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private bool _showErrors = true;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _errorIconTemplate = C1IconTemplate.AlertCircle;

        [C1DependencyProperty]
        private GridLength _defaultGroupRowHeight = new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT);

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private GridSortIconPosition _sortIconPosition = GridSortIconPosition.Inline;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _groupExpandedIconTemplate = C1IconTemplate.ChevronDown;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _editIconTemplate = C1IconTemplate.Edit;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _newRowIconTemplate = C1IconTemplate.Asterisk;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _filterIconTemplate = C1IconTemplate.Funnel;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _columnOptionsIconTemplate = C1IconTemplate.ThreeDotsHorizontal;

        [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
        private RenderFragment<C1Style> _summaryIconTemplate = C1IconTemplate.Function;

        /// <summary>
        /// Gets or sets the style of columns header.
        /// </summary>
        [Parameter]
        public C1Style ColumnHeaderStyle
        {
            get
            {
                return (C1Style)GetValue(ColumnHeaderStyleProperty);
            }
            set
            {
                SetValue(ColumnHeaderStyleProperty, value);
            }
        }

        /// <summary>
        /// The cached header style is invalidated before Refresh; otherwise the redraw would read
        /// the style computed from the previous value.
        /// </summary>
        private void OnColumnHeaderStyleChanged()
        {
            InvalidateColumnHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style of column footers.
        /// </summary>
        [Parameter]
        public C1Style ColumnFooterStyle
        {
            get
            {
                return (C1Style)GetValue(ColumnFooterStyleProperty);
            }
            set
            {
                SetValue(ColumnFooterStyleProperty, value);
            }
        }

        /// <summary>
        /// Same order as for the header style: drop the cached footer style, then redraw.
        /// </summary>
        private void OnColumnFooterStyleChanged()
        {
            InvalidateColumnFooterStyle();
            Refresh();
        }


        /// <summary>
        /// Gets or sets the style of row headers.
        /// </summary>
        [Parameter]
        public C1Style RowHeaderStyle
        {
            get
            {
                return (C1Style)GetValue(RowHeaderStyleProperty);
            }
            set
            {
                SetValue(RowHeaderStyleProperty, value);
            }
        }

        [C1DependencyProperty]
        private bool _showSelectionMenu = true;

        [C1DependencyProperty]
        private bool _showDesignTimeData = true;

        #endregion Properties

        #region Object Model

        /// <summary>
        /// Starts at -1, which is outside every valid row index. Two-way binding is on by default,
        /// so changes made inside the grid flow back to a bound parent value.
        /// </summary>
        [C1DependencyProperty(TwoWayBindingByDefault = true)]
        private int _selectedIndex = -1;

        /// <summary>
        /// Starts at -1, outside every valid row index.
        /// </summary>
        private int _editingRow = -1;
        private List<int> _removingRows = new List<int>();
        /// <summary>
        /// An initial count of one lets a single holder in at a time, so code that waits on it runs
        /// one after another rather than overlapping.
        /// </summary>
        private SemaphoreSlim _editingRowSemaphore = new SemaphoreSlim(1);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FlexGrid"/> class.
        /// </summary>
        public FlexGrid()
        {
            // The theme is resolved lazily on first use rather than in the constructor. Dispose
            // checks IsValueCreated so teardown never creates a theme just to dispose it.
            _getThemeFunc = new Lazy<ThemeEx>(() => { return ThemeEx.ForContext(this); });

            // Validation runs before any model objects are built.
            LicenseManager.Validate();

            // Each font is built from lambdas, so it reads the current font properties whenever it
            // is asked, not a copy taken at construction.
            this._columnHeaderFont = new C1Font(
                        () => ColumnHeaderFontSize,
                        () => ColumnHeaderFontFamily,
                        () => ColumnHeaderFontWeight,
                        () => ColumnHeaderFontStyle
                        );
            this._columnFooterFont = new C1Font(
                        () => ColumnFooterFontSize,
                        () => ColumnFooterFontFamily,
                        () => ColumnFooterFontWeight,
                        () => ColumnFooterFontStyle
                        );
            this._rowHeaderFont = new C1Font(
                        () => RowHeaderFontSize,
                        () => RowHeaderFontFamily,
                        () => RowHeaderFontWeight,
                        () => RowHeaderFontStyle
                        );
            this._groupRowFont = new C1Font(
                        () => GroupRowFontSize,
                        () => GroupRowFontFamily,
                        () => GroupRowFontWeight,
                        () => GroupRowFontStyle
                        );
            // The model is built last, after the fonts and theme accessor exist.
            InitializeModel();
        }

        #region OnAfterRender (lifecycle control)

        /// <inheritdoc/>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Only the first render flips the flag; later renders leave it as set.
            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The guard releases owned objects once on repeated Dispose calls, but base.Dispose
            // below still runs on every call.
            if(!IsDisposed)
            {
                if(disposing)
                {
                    if (IsUIInitialized)
                    {
                        IsUIInitialized = false;
                    }

                    // The model is torn down first, while the theme and fonts it may still
                    // reference are alive.
                    FinalizeModel();

                    // Release theme related objects
                    if (_getThemeFunc != null && _getThemeFunc.IsValueCreated)
                    {
                        // Only a theme that was actually created is disposed.
                        _getThemeFunc.Value.Dispose();
                    }
                    // Nulling the Lazy makes the guard above skip on a second pass.
                    _getThemeFunc = null;

                    // The null-conditional calls let this block tolerate fonts already released.
                    _columnHeaderFont?.Dispose();
                    _columnHeaderFont = null;

                    _columnFooterFont?.Dispose();
                    _columnFooterFont = null;

                    _rowHeaderFont?.Dispose();
                    _rowHeaderFont = null;

                    _groupRowFont?.Dispose();
                    _groupRowFont = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion OnAfterRender

        #region Model


        private void InitializeModel()
        {
            // Both CSS classes are assigned together; any change replaces the whole string.
            Class = "c1view flexgrid";

            _columns = new GridColumnCollection(this);
            _rows = new GridContentRowCollection(this);
            _columnHeaderRows = new GridRowCollection(this);
            _columnFooterRows = new GridRowCollection(this);
            _rowHeaderColumns = new GridColumnCollection(this);

            // The grid always starts with exactly one column header row. It cannot be resized or
            // dragged, but it can take part in merging.
            _columnHeaderRows.Add(new GridRow()
            {
                AllowResizing = false,
                AllowDragging = false,
                AllowMerging = true
            });
            // The grid always starts with one row header column.
            _rowHeaderColumns.Add(new GridRowHeaderColumn());

            // Panels share collections. Cells and RowHeaders both use Rows, and ColumnHeaders and
            // ColumnFooters both use Columns, so adding a row or column shows up in every panel
            // built on it.
            Cells = new GridPanel(this, GridCellType.Cell, Rows, Columns);
            ColumnHeaders = new GridPanel(this, GridCellType.ColumnHeader, ColumnHeaderRows, Columns);
            ColumnFooters = new GridPanel(this, GridCellType.ColumnFooter, ColumnFooterRows, Columns);
            RowHeaders = new GridPanel(this, GridCellType.RowHeader, Rows, RowHeaderColumns);
            // The corner panels pair the header and footer rows with the row header columns, so
            // they line up with both headers.
            TopLeftCells = new GridPanel(this, GridCellType.TopLeft, ColumnHeaderRows, RowHeaderColumns);
            BottomLeftCells = new GridPanel(this, GridCellType.BottomLeft, ColumnFooterRows, RowHeaderColumns);
            CellFactory = new GridCellFactory();
            MergeManager = new GridMergeManager();
            KeyboardHandler = new GridKeyboardHandler();
            DefaultGroupHeaderConverter = new GroupHeaderConverter(this);
            SelectedItems = new GridSelectedItemsCollection(this);

            // The same handlers serve the content, header and footer collections. Any handler
            // logic must work for all of them.
            _columns.CollectionChanging += OnColumnsChanging;
            _columns.CollectionChanged += OnColumnsChanged;
            _rows.CollectionChanging += OnRowsChanging;
            _rows.CollectionChanged += OnRowsChanged;
            _columnHeaderRows.CollectionChanging += OnRowsChanging;
            _columnHeaderRows.CollectionChanged += OnRowsChanged;
            _columnFooterRows.CollectionChanging += OnRowsChanging;
            _columnFooterRows.CollectionChanged += OnRowsChanged;
            _rowHeaderColumns.CollectionChanging += OnColumnsChanging;
            _rowHeaderColumns.CollectionChanged += OnColumnsChanged;
            // Only the content rows report property changes to the grid.
            _rows.PropertyChanged += OnRowsPropertyChanged;

            ActualTreeIndent = DefaultTreeIndent;

            // Each cached style wraps its getter. All of them are disposed in FinalizeModel, so a
            // new one added here must be added there too.
            _actualRowStyle = new CachedValue<C1Style>(GetRowStyle);
            _actualAlternatingRowStyle = new CachedValue<C1Style>(GetAlternatingRowStyle);
            _actualNewRowStyle = new CachedValue<C1Style>(GetNewRowStyle);
            _actualGroupRowStyle = new CachedValue<C1Style>(GetGroupRowStyle);
            _actualColumnHeaderStyle = new CachedValue<C1Style>(GetColumnHeaderStyle);
            _actualColumnFooterStyle = new CachedValue<C1Style>(GetColumnFooterStyle);
            _actualRowHeaderStyle = new CachedValue<C1Style>(GetRowHeaderStyle);
            _actualTopLeftHeaderStyle = new CachedValue<C1Style>(GetTopLeftHeaderStyle);
            _actualBottomLeftHeaderStyle = new CachedValue<C1Style>(GetBottomLeftHeaderStyle);
            _actualColumnHeaderSelectedStyle = new CachedValue<C1Style>(GetColumnHeaderSelectedStyle);
            _actualColumnFooterSelectedStyle = new CachedValue<C1Style>(GetColumnFooterSelectedStyle);
            _actualRowHeaderSelectedStyle = new CachedValue<C1Style>(GetRowHeaderSelectedStyle);
            _actualErrorStyle = new CachedValue<C1Style>(GetErrorStyle);
            _actualRowErrorStyle = new CachedValue<C1Style>(GetRowErrorStyle);
            _actualRowHeaderErrorStyle = new CachedValue<C1Style>(GetRowHeaderErrorStyle);
        }

        private void FinalizeModel()
        {
            // This list must mirror the subscriptions in InitializeModel. Handlers are removed
            // before the collections are disposed, so changes raised during disposal no longer
            // reach the grid.
            _columns.CollectionChanging -= OnColumnsChanging;
            _columns.CollectionChanged -= OnColumnsChanged;
            _rows.CollectionChanging -= OnRowsChanging;
            _rows.CollectionChanged -= OnRowsChanged;
            _rows.PropertyChanged -= OnRowsPropertyChanged;
            _columnHeaderRows.CollectionChanging -= OnRowsChanging;
            _columnHeaderRows.CollectionChanged -= OnRowsChanged;
            _columnFooterRows.CollectionChanging -= OnRowsChanging;
            _columnFooterRows.CollectionChanged -= OnRowsChanged;
            _rowHeaderColumns.CollectionChanging -= OnColumnsChanging;
            _rowHeaderColumns.CollectionChanged -= OnColumnsChanged;

            _columns.Dispose();
            _rows.Dispose();
            _columnHeaderRows.Dispose();
            _columnFooterRows.Dispose();
            _rowHeaderColumns.Dispose();

            _columns = null;
            _rows = null;
            _columnHeaderRows = null;
            _columnFooterRows = null;
            _rowHeaderColumns = null;
            // The merge manager reference is only dropped, not disposed.
            _mergeManager = null;

            // Each panel is disposed before its reference is cleared.
            Cells.Dispose();
            Cells = null;

            ColumnHeaders.Dispose();
            ColumnHeaders = null;

            ColumnFooters.Dispose();
            ColumnFooters = null;

            RowHeaders.Dispose();
            RowHeaders = null;

            TopLeftCells.Dispose();
            TopLeftCells = null;

            BottomLeftCells.Dispose();
            BottomLeftCells = null;

            _actualRowStyle.Dispose();
            _actualAlternatingRowStyle.Dispose();
            _actualNewRowStyle.Dispose();
            _actualGroupRowStyle.Dispose();
            _actualColumnHeaderStyle.Dispose();
            _actualColumnFooterStyle.Dispose();
            _actualRowHeaderStyle.Dispose();
            _actualTopLeftHeaderStyle.Dispose();
            _actualBottomLeftHeaderStyle.Dispose();
            _actualColumnHeaderSelectedStyle.Dispose();
            _actualColumnFooterSelectedStyle.Dispose();
            _actualRowHeaderSelectedStyle.Dispose();
            _actualErrorStyle.Dispose();
            _actualRowErrorStyle.Dispose();
            _actualRowHeaderErrorStyle.Dispose();

            // The list is emptied and then nulled, so any later use after finalization fails
            // instead of reusing stale indices.
            _removingRows.Clear();
            _removingRows = null;

            // The converter is only unhooked when it is a GroupHeaderConverter pointing at this
            // grid. A converter of another type, or one tied to a different grid, is left
            // untouched.
            if (DefaultGroupHeaderConverter is GroupHeaderConverter converter && converter.Grid == this)
            {
                converter.Grid = null;
                DefaultGroupHeaderConverter = null;
            }

            // clear the live data
            if (_dataCollection != null)
            {
                // The grid detaches from the data collection before dropping the reference, so the
                // collection stops calling back into a disposed grid.
                DetachFromDataCollection();
                _dataCollection = null;
            }
        }

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }

        #endregion Model
    }
}
