/*
 * Defines the main part of the FlexGrid Blazor component. It holds the column, row, header and
 * footer collections and their panels, many styling and layout values declared as
 * C1DependencyProperty fields, and the handlers and events that consumers attach. Fields whose
 * change must redraw the grid name Refresh, or another method, as their change callback. StyleKind
 * drives UpdateStyle, which either applies a fixed Classic preset or clears the same properties
 * back to their defaults. Edit notifications from the base control are translated through
 * CellFactory.ConvertToPanelRange into GridCellEditEventArgs before the matching handler runs, and
 * for beginning and ending edits the handler's Cancel flows back to the base arguments.
 */
using C1.Blazor.Core;
using C1.CodeGeneration;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Blazor.Grid
{
  [C1Control(GenerateTheme = true)]
  public partial class FlexGrid : C1GridControl
  {
    /// <summary>
    /// Columns, Rows, RowHeaderColumns, ColumnHeaderRows and ColumnFooterRows return these fields
    /// unchanged. The three header and footer collections are also cleared by the FlexGrid*
    /// fragment setters, so they must already exist before one of those fragment parameters
    /// changes.
    /// </summary>
    private GridColumnCollection _columns;
    private GridContentRowCollection _rows;
    private GridColumnCollection _rowHeaderColumns;
    private GridRowCollection _columnHeaderRows;
    private GridRowCollection _columnFooterRows;
    /// <summary>
    /// Exposed read-only through DataCollection; nothing in this part assigns it.
    /// </summary>
    private IDataCollection<object> _dataCollection;
    private bool _isInternalDataCollection;
    /// <summary>
    /// Backs MergeManager, whose setter keeps this manager's Grid link pointing at this grid.
    /// </summary>
    private GridMergeManager _mergeManager;
    private const GridHeadersVisibility DEFAULT_HEADERS_VISIBILITY = GridHeadersVisibility.Column;
    /// <summary>
    /// Backing stores for the fragment parameters below, compared by reference in their setters to
    /// detect a real change.
    /// </summary>
    private RenderFragment _flexGridRowHeaderColumns;
    private RenderFragment _flexGridColumnHeaderRows;
    private RenderFragment _flexGridColumnFooterRows;
    private RenderFragment _contextMenu;

    /// <summary>
    /// When ItemsSource changes, the named callbacks run around the change: OnItemsSourceChanging
    /// raises ItemsSourceChanging before it, and OnItemsSourceChanged raises ItemsSourceChanged
    /// after it.
    /// </summary>
    [C1DependencyProperty(OnChangingCallback = nameof(OnItemsSourceChanging), OnChangingNeedsValues = true, OnChangedCallback = nameof(OnItemsSourceChanged), OnChangedNeedsValues = true)]
    private IEnumerable _itemsSource;
    [C1DependencyProperty]
    private string _childItemsPath;
    [C1DependencyProperty]
    private double _minColumnWidth;
    [C1DependencyProperty]
    private double _minRowHeight;
    /// <summary>
    /// Grid line brushes redraw the grid through Refresh as soon as they change, whereas the plain
    /// style fields further down declare no callback.
    /// </summary>
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Color _columnHeaderGridLinesBrush;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Color _columnFooterGridLinesBrush;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Color _rowHeaderGridLinesBrush;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Color _topLeftHeaderGridLinesBrush;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Color _bottomLeftHeaderGridLinesBrush;
    [C1DependencyProperty]
    private C1Style _columnHeaderStyle;
    [C1DependencyProperty]
    private C1Style _columnFooterStyle;
    [C1DependencyProperty]
    private C1Style _rowHeaderStyle;
    [C1DependencyProperty]
    private C1Style _topLeftHeaderStyle;
    [C1DependencyProperty]
    private C1Style _bottomLeftHeaderStyle;
    [C1DependencyProperty]
    private C1Style _columnHeaderSelectedStyle;
    [C1DependencyProperty]
    private C1Style _columnFooterSelectedStyle;
    [C1DependencyProperty]
    private C1Style _rowHeaderSelectedStyle;
    [C1DependencyProperty]
    private GridAllowMerging _allowMerging;
    [C1DependencyProperty]
    private int _frozenRows;
    [C1DependencyProperty]
    private int _frozenBottomRows;
    [C1DependencyProperty]
    private int _frozenColumns;
    [C1DependencyProperty]
    private GridColumnOptionsMenuVisibility? _columnOptionsMenuVisibility;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private IValueConverter _groupHeaderConverter;
    /// <summary>
    /// Changing IsReadOnly calls OnIsReadOnlyChanged rather than a general Refresh.
    /// </summary>
    [C1DependencyProperty(OnChangedCallback = nameof(OnIsReadOnlyChanged))]
    private bool _isReadOnly;
    [C1DependencyProperty]
    private int _treeColumnIndex;
    [C1DependencyProperty]
    private GridTreeExpandMode _treeExpandMode;
    [C1DependencyProperty]
    private C1Color _rowBackground;
    [C1DependencyProperty]
    private C1Color _rowForeground;
    [C1DependencyProperty]
    private C1Color _columnHeaderBackground;
    [C1DependencyProperty]
    private C1Color _columnHeaderForeground;
    [C1DependencyProperty]
    private C1Font _columnHeaderFont;
    [C1DependencyProperty]
    private C1Color _columnFooterBackground;
    [C1DependencyProperty]
    private C1Color _columnFooterForeground;
    [C1DependencyProperty]
    private C1Font _columnFooterFont;
    [C1DependencyProperty]
    private C1Color _rowHeaderBackground;
    [C1DependencyProperty]
    private C1Color _rowHeaderForeground;
    [C1DependencyProperty]
    private C1Font _rowHeaderFont;
    [C1DependencyProperty]
    private C1Color _topLeftHeaderBackground;
    [C1DependencyProperty]
    private C1Color _topLeftHeaderForeground;
    [C1DependencyProperty]
    private C1Color _bottomLeftHeaderBackground;
    [C1DependencyProperty]
    private C1Color _bottomLeftHeaderForeground;
    [C1DependencyProperty]
    private C1Color _alternatingRowBackground;
    [C1DependencyProperty]
    private C1Color _alternatingRowForeground;
    [C1DependencyProperty]
    private C1Color _groupRowBackground;
    [C1DependencyProperty]
    private C1Color _groupRowForeground;
    [C1DependencyProperty]
    private C1Color _newRowBackground;
    [C1DependencyProperty]
    private C1Color _newRowForeground;
    [C1DependencyProperty]
    private C1Color _selectionBackground;
    [C1DependencyProperty]
    private C1Color _selectionForeground;
    [C1DependencyProperty]
    private C1Color _cursorBackground;
    [C1DependencyProperty]
    private C1Color _cursorForeground;
    [C1DependencyProperty]
    private C1Color _editorBackground;
    [C1DependencyProperty]
    private C1Color _editorForeground;
    [C1DependencyProperty]
    private C1Color _rowHeaderSelectedBackground;
    [C1DependencyProperty]
    private C1Color _columnHeaderSelectedBackground;
    [C1DependencyProperty]
    private C1Color _columnFooterSelectedBackground;
    [C1DependencyProperty]
    private C1Color _rowHeaderSelectedForeground;
    [C1DependencyProperty]
    private C1Color _columnHeaderSelectedForeground;
    [C1DependencyProperty]
    private C1Color _columnFooterSelectedForeground;
    [C1DependencyProperty]
    private C1Style _rowStyle;
    [C1DependencyProperty]
    private C1Style _alternatingRowStyle;
    [C1DependencyProperty]
    private C1Style _newRowStyle;
    [C1DependencyProperty]
    private C1Style _errorStyle;
    [C1DependencyProperty]
    private C1Style _rowErrorStyle;
    [C1DependencyProperty]
    private C1Style _rowHeaderErrorStyle;
    /// <summary>
    /// Group row font, outline bar visibility and the sort and group icon templates below all call
    /// Refresh on change, so a new template reference redraws the grid.
    /// </summary>
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private C1Font _groupRowFont;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private bool _showOutlineBar;
    [C1DependencyProperty]
    private GridGroupRowPosition _groupRowPosition;
    [C1DependencyProperty]
    private GridGroupSummariesPosition _groupSummariesPosition;
    [C1DependencyProperty]
    private GridNewRowPosition _newRowPosition;
    [C1DependencyProperty]
    private string _newRowPlaceholder;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private RenderFragment<C1Style> _sortAscendingIconTemplate;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private RenderFragment<C1Style> _sortDescendingIconTemplate;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private RenderFragment<C1Style> _sortIndeterminateIconTemplate;
    [C1DependencyProperty(OnChangedCallback = nameof(Refresh))]
    private RenderFragment<C1Style> _groupCollapsedIconTemplate;

    /// <summary>
    /// Backs StyleKind; UpdateStyle reads the value only through that property.
    /// </summary>
    private GridStyle _style;

    /// <summary>
    /// Cached resolved styles, one for each style property above plus the group row style; none of
    /// them is read or filled in this part.
    /// </summary>
    private CachedValue<C1Style> _actualRowStyle;
    private CachedValue<C1Style> _actualAlternatingRowStyle;
    private CachedValue<C1Style> _actualNewRowStyle;
    private CachedValue<C1Style> _actualGroupRowStyle;
    private CachedValue<C1Style> _actualColumnHeaderStyle;
    private CachedValue<C1Style> _actualColumnFooterStyle;
    private CachedValue<C1Style> _actualRowHeaderStyle;
    private CachedValue<C1Style> _actualTopLeftHeaderStyle;
    private CachedValue<C1Style> _actualBottomLeftHeaderStyle;
    private CachedValue<C1Style> _actualColumnHeaderSelectedStyle;
    private CachedValue<C1Style> _actualColumnFooterSelectedStyle;
    private CachedValue<C1Style> _actualRowHeaderSelectedStyle;

    private CachedValue<C1Style> _actualErrorStyle;
    private CachedValue<C1Style> _actualRowErrorStyle;
    private CachedValue<C1Style> _actualRowHeaderErrorStyle;

    private GridRowEditingState _editingRowState;
    private bool _changingSelection;

    /// <summary>
    /// SelectedItem is declared two-way by default, so a binding to it both receives and pushes
    /// selection changes.
    /// </summary>
    [C1DependencyProperty(TwoWayBindingByDefault = true)]
    private object _selectedItem;

    private bool _isLoadingDesignTimeData;
    private bool _isItemsSourceForDesignTime;

    /// <summary>
    /// Lazy built with isThreadSafe true: ThemeEx.GetTheme runs at most once, on the first read of
    /// Value, even if several threads read it at the same time.
    /// </summary>
    private Lazy<ThemeEx> _getThemeFunc = new Lazy<ThemeEx>(ThemeEx.GetTheme, true);

    /// <summary>
    /// Effective layout values with private setters, so only this class can assign them; other grid
    /// classes read them through internal access.
    /// </summary>
    internal double ActualMinColumnWidth { get; private set; }
    internal double ActualMinRowHeight { get; private set; }
    internal GridAllowMerging ActualAllowMerging { get; private set; }
    internal double ActualTreeIndent { get; private set; }
    internal int ActualTreeColumnIndex { get; private set; }

    /// <summary>
    /// The cell factory is stored in the base Adapter property, and the getter casts it back. After
    /// any set the getter cannot return null, because a null value is replaced by a new
    /// GridCellFactory.
    /// </summary>
    [Parameter]
    public GridCellFactory CellFactory
    {
      get { return (GridCellFactory)Adapter; }
      set
      {
        // Setting the parameter to null installs a fresh default factory. Parent is then reset on
        // whichever factory was stored.
        Adapter = value ?? new GridCellFactory();
        ((GridCellFactory)Adapter).Parent = null;
      }
    }

    /// <summary>
    /// Null is replaced by a new GridMergeManager, so the getter never returns null after a set.
    /// </summary>
    [Parameter]
    public GridMergeManager MergeManager
    {
      get { return _mergeManager; }
      set
      {
        // The old manager is refreshed while it is still attached and only then unlinked. Doing it
        // in the other order would refresh with no grid set. On the first assignment there is
        // nothing to detach.
        if (_mergeManager != null)
        {
          Refresh();
          _mergeManager.Grid = null;
        }
        _mergeManager = value ?? new GridMergeManager();
        _mergeManager.Grid = this;
      }
    }

    /// <summary>
    /// Hides the base property with a typed view: the `as` cast returns null if the base holds a
    /// handler of another type.
    /// </summary>
    internal new GridKeyboardHandler KeyboardHandler
    {
      get { return base.KeyboardHandler as GridKeyboardHandler; }
      set { base.KeyboardHandler = value; }
    }

    public IDataCollection<object> DataCollection
    {
      get { return _dataCollection; }
    }

    public GridColumnCollection Columns
    {
      get { return _columns; }
    }

    public GridRowCollection Rows
    {
      get { return _rows; }
    }

    public GridColumnCollection RowHeaderColumns
    {
      get { return _rowHeaderColumns; }
    }

    public GridRowCollection ColumnHeaderRows
    {
      get { return _columnHeaderRows; }
    }

    public GridRowCollection ColumnFooterRows
    {
      get { return _columnFooterRows; }
    }

    /// <summary>
    /// Panels for the six grid areas; private setters mean only this class can replace them.
    /// </summary>
    public GridPanel Cells { get; private set; }
    public GridPanel ColumnHeaders { get; private set; }
    public GridPanel ColumnFooters { get; private set; }
    public GridPanel RowHeaders { get; private set; }
    public GridPanel TopLeftCells { get; private set; }
    public GridPanel BottomLeftCells { get; private set; }

    [Parameter]
    public RenderFragment FlexGridColumns { get; set; }
    [Parameter]
    public RenderFragment FlexGridRows { get; set; }
    /// <summary>
    /// A new fragment reference empties RowHeaderColumns before it is stored. Passing the same
    /// delegate again, as happens on re-renders that reuse it, leaves the existing columns
    /// untouched.
    /// </summary>
    [Parameter]
    public RenderFragment FlexGridRowHeaderColumns
    {
      get { return _flexGridRowHeaderColumns; }
      set
      {
        if (value != _flexGridRowHeaderColumns)
        {
          RowHeaderColumns.Clear();
          _flexGridRowHeaderColumns = value;
        }
      }
    }
    /// <summary>
    /// Same rule as FlexGridRowHeaderColumns, applied to ColumnHeaderRows.
    /// </summary>
    [Parameter]
    public RenderFragment FlexGridColumnHeaderRows
    {
      get { return _flexGridColumnHeaderRows; }
      set
      {
        if (value != _flexGridColumnHeaderRows)
        {
          ColumnHeaderRows.Clear();
          _flexGridColumnHeaderRows = value;
        }
      }
    }
    /// <summary>
    /// Same rule again, applied to ColumnFooterRows.
    /// </summary>
    [Parameter]
    public RenderFragment FlexGridColumnFooterRows
    {
      get { return _flexGridColumnFooterRows; }
      set
      {
        if (value != _flexGridColumnFooterRows)
        {
          ColumnFooterRows.Clear();
          _flexGridColumnFooterRows = value;
        }
      }
    }
    [Parameter]
    public RenderFragment FlexGridBehaviors { get; set; }

    /// <summary>
    /// Read straight from the content row collection; nothing is cached on the grid.
    /// </summary>
    public int MaxGroupLevel
    {
      get { return _rows.MaxGroupLevel; }
    }

    /// <summary>
    /// ConvertToPanelRange returns a pair. The edit handlers use its nullable first item and its
    /// second item as the cell range; here only the second item is kept, so the result is the
    /// visible base range re-expressed in the pair's range form.
    /// </summary>
    public GridCellRange ViewRange
    {
      get { return CellFactory.ConvertToPanelRange(base.ViewRange).Item2; }
    }

    /// <summary>
    /// UpdateStyle runs only when the value actually differs. Re-sending the same StyleKind on
    /// every render therefore does not overwrite properties the user changed after the preset was
    /// applied.
    /// </summary>
    [Parameter]
    public GridStyle StyleKind
    {
      get 
      { return _style; }
      set
      {
        if (_style != value)
        {
          _style = value;
          UpdateStyle();
        }
      }
    }

    /// <summary>
    /// The Classic branch assigns fixed values, and any other StyleKind calls ClearValue on each
    /// property the Classic branch sets through a registered property. Anything set after switching
    /// to Classic is lost on the next switch in either direction.
    /// </summary>
    private void UpdateStyle()
    {
      if(StyleKind == GridStyle.Classic)
      {
        // Classic shows both row and column headers, draws horizontal and vertical lines in the
        // cells and headers, and turns on the marquee and cell-range selection.
        HeadersVisibility = GridHeadersVisibility.All;
        GridLinesVisibility = GridLinesVisibility.Horizontal | GridLinesVisibility.Vertical;
        ColumnHeaderGridLinesVisibility = GridLinesVisibility.Horizontal | GridLinesVisibility.Vertical;
        RowHeaderGridLinesVisibility = GridLinesVisibility.Horizontal | GridLinesVisibility.Vertical;
        TopLeftHeaderGridLinesVisibility = GridLinesVisibility.Horizontal | GridLinesVisibility.Vertical;
        ShowMarquee = true;
        SelectionMode = GridSelectionMode.CellRange;
        AllowMerging = GridAllowMerging.All;
        DefaultRowHeight = new GridLength(38);
        DefaultGroupRowHeight = new GridLength(38);
        DefaultColumnHeaderRowHeight = new GridLength(38);
        DefaultRowHeaderColumnWidth = new GridLength(38);

        // Modifies the existing Style object in place instead of assigning a new one.
        Style.BorderStyle = C1StyleBorderStyle.Solid;
        Style.BorderWidth = 1;
        Style.BorderColor = ThemeEx.ApplicationTheme.BorderBrush;

        // Builds a new style object from the current CellStyle and sets Padding on it. The
        // property gets a new instance, so other holders of the old style object are not changed.
        CellStyle = new C1Style(CellStyle)
        {
          Padding = ThicknessEx.Create(4, 8),
        };
        // Each header and group style is a brand-new C1Style, so any header style set before
        // switching to Classic is replaced, not merged. The gradient is passed as a raw CSS
        // background-image entry through the indexer.
        ColumnHeaderStyle = new C1Style()
        {
          Color = ThemeEx.ApplicationTheme.ForegroundBrush,
          ["background-image"] = "linear-gradient(to bottom, rgba(250, 250, 250, 240) , rgba(219, 219, 219, 240))"
        };
        RowHeaderStyle = new C1Style()
        {
          Color = ThemeEx.ApplicationTheme.ForegroundBrush,
          ["background-image"] = "linear-gradient(to right, rgba(250, 250, 250, 240) , rgba(219, 219, 219, 240))"
        };
        TopLeftHeaderStyle = new C1Style()
        {
          Color = ThemeEx.ApplicationTheme.ForegroundBrush,
          ["background-image"] = "linear-gradient(to right bottom, rgba(250, 250, 250, 240) , rgba(219, 219, 219, 240))"
        };
        GroupRowStyle = new C1Style()
        {
          Color = ThemeEx.ApplicationTheme.ForegroundBrush,
          ["background-image"] = "linear-gradient(to bottom, rgba(250, 250, 250, 240) , rgba(219, 219, 219, 240))"
        };

        // Sort icons move to the right, and triangle icons replace the default sort-ascending and
        // group icons.
        SortIconPosition = GridSortIconPosition.Right;
        SortAscendingIconTemplate = C1IconTemplate.TriangleUp;
        GroupExpandedIconTemplate = C1IconTemplate.TriangleRightDown;
        GroupCollapsedIconTemplate = C1IconTemplate.TriangleRight;

        FrozenLinesBrush = ColorEx.FromArgb(255, 155, 155, 155).ToSolidBrush();

        // In Classic mode the Enter key uses the MoveAcross action.
        KeyActionEnter = GridEnterAction.MoveAcross;
      }
      else
      {
        // Each ClearValue drops the locally set value so the property returns to its default. This
        // also discards values the user set directly, not only those from the preset.
        ClearValue(HeadersVisibilityProperty);
        ClearValue(GridLinesVisibilityProperty);
        ClearValue(ColumnHeaderGridLinesVisibilityProperty);
        ClearValue(RowHeaderGridLinesVisibilityProperty);
        ClearValue(TopLeftHeaderGridLinesVisibilityProperty);
        ClearValue(ShowMarqueeProperty);

        ClearValue(ColumnHeaderStyleProperty);
        ClearValue(RowHeaderStyleProperty);
        ClearValue(TopLeftHeaderStyleProperty);
        ClearValue(GroupRowStyleProperty);

        ClearValue(SelectionModeProperty);
        ClearValue(AllowMergingProperty);

        ClearValue(DefaultRowHeightProperty);
        ClearValue(DefaultGroupRowHeightProperty);
        ClearValue(DefaultColumnHeaderRowHeightProperty);
        ClearValue(DefaultRowHeaderColumnWidthProperty);

        ClearValue(SortIconPositionProperty);
        ClearValue(SortAscendingIconTemplateProperty);
        ClearValue(GroupExpandedIconTemplateProperty);
        ClearValue(GroupCollapsedIconTemplateProperty);

        ClearValue(FrozenLinesBrushProperty);
        ClearValue(KeyActionEnterProperty);
      }
    }

    /// <summary>
    /// Handlers marked with [Parameter] are set as component attributes. CellLongPressed,
    /// CursorChanging, CursorChanged and CreatingSelectionMenu are ordinary C# events and must be
    /// subscribed in code.
    /// </summary>
    [Parameter]
    public EventHandler<GridAutoGeneratingColumnEventArgs> AutoGeneratingColumn { get; set; }
    [Parameter]
    public EventHandler ItemsSourceChanging { get; set; }
    [Parameter]
    public EventHandler ItemsSourceChanged { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> BeginningEdit { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> PrepareCellForEdit { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> CellEditEnding { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> CellEditEnded { get; set; }
    [Parameter]
    public EventHandler<GridInputEventArgs> CellTapped { get; set; }
    [Parameter]
    public EventHandler<GridInputEventArgs> CellDoubleTapped { get; set; }
    public event EventHandler<GridInputEventArgs> CellLongPressed;
    public event EventHandler<GridCellRangeEventArgs> CursorChanging;
    public event EventHandler<GridCellRangeEventArgs> CursorChanged;
    [Parameter]
    public EventHandler<GridSelectionEventArgs> SelectionChanging { get; set; }
    [Parameter]
    public EventHandler<GridSelectionEventArgs> SelectionChanged { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> ResizingColumn { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> ResizingRow { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> ResizedColumn { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> ResizedRow { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> GroupCollapsedChanging { get; set; }
    [Parameter]
    public EventHandler<GridCellRangeEventArgs> GroupCollapsedChanged { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> BeginningRowEdit { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> RowEditEnding { get; set; }
    [Parameter]
    public EventHandler<GridCellEditEventArgs> RowEditEnded { get; set; }
    [Parameter]
    public EventHandler<GridColumnOptionsLoadingEventArgs> ColumnOptionsLoading { get; set; }
    public event EventHandler<GridSelectionMenuEventArgs> CreatingSelectionMenu;

    /// <summary>
    /// Virtual hook: a derived grid can override it to inspect or change the arguments before, or
    /// instead of, invoking the parameter handler.
    /// </summary>
    protected virtual void OnAutoGeneratingColumn(GridAutoGeneratingColumnEventArgs e)
    {
      AutoGeneratingColumn?.Invoke(this, e);
    }

    /// <summary>
    /// Called as the ItemsSource changing callback. A new EventArgs is created for each call, and
    /// nothing is raised if no handler is set.
    /// </summary>
    private void OnItemsSourceChanging()
    {
      ItemsSourceChanging?.Invoke(this, new EventArgs());
    }

    private void OnItemsSourceChanged()
    {
      ItemsSourceChanged?.Invoke(this, new EventArgs());
    }

    protected internal void OnGroupCollapsedChanging(GridCellRangeEventArgs e)
    {
      GroupCollapsedChanging?.Invoke(this, e);
    }

    protected internal void OnGroupCollapsedChanged(GridCellRangeEventArgs e)
    {
      GroupCollapsedChanged?.Invoke(this, e);
    }

    protected void OnBeginningRowEdit(GridCellEditEventArgs e)
    {
      BeginningRowEdit?.Invoke(this, e);
    }

    protected void OnRowEditEnding(GridCellEditEventArgs e)
    {
      RowEditEnding?.Invoke(this, e);
    }

    protected void OnRowEditEnded(GridCellEditEventArgs e)
    {
      RowEditEnded?.Invoke(this, e);
    }

    protected void OnCursorChanging(GridCellRangeEventArgs e)
    {
      CursorChanging?.Invoke(this, e);
    }

    protected void OnCursorChanged(GridCellRangeEventArgs e)
    {
      CursorChanged?.Invoke(this, e);
    }

    protected internal void OnSelectionChanging(GridSelectionEventArgs e)
    {
      SelectionChanging?.Invoke(this, e);
    }

    /// <summary>
    /// Handlers run first, and UpdateSelectedItems runs only after they return.
    /// </summary>
    protected internal void OnSelectionChanged(GridSelectionEventArgs e)
    {
      SelectionChanged?.Invoke(this, e);

      UpdateSelectedItems();
    }

    protected void OnCellTapped(GridInputEventArgs e)
    {
      CellTapped?.Invoke(this, e);
    }

    protected void OnCellDoubleTapped(GridInputEventArgs e)
    {
      CellDoubleTapped?.Invoke(this, e);
    }
    
    protected void OnCellLongPressed(GridInputEventArgs e)
    {
      CellLongPressed?.Invoke(this, e);
    }
    
    protected internal void OnResizingColumn(GridCellRangeEventArgs e)
    {
      ResizingColumn?.Invoke(this, e);
    }

    protected internal void OnResizingRow(GridCellRangeEventArgs e)
    {
      ResizingRow?.Invoke(this, e);
    }

    protected internal void OnResizedColumn(GridCellRangeEventArgs e)
    {
      ResizedColumn?.Invoke(this, e);
    }

    protected internal void OnResizedRow(GridCellRangeEventArgs e)
    {
      ResizedRow?.Invoke(this, e);
    }

    /// <summary>
    /// Raised while the column options menu is being loaded, which gives the handler a point to
    /// change it.
    /// </summary>
    protected internal void OnColumnOptionsLoading(GridColumnOptionsLoadingEventArgs e)
    {
      ColumnOptionsLoading?.Invoke(this, e);
    }

    protected internal void OnCreatingSelectionMenu(GridSelectionMenuEventArgs e)
    {
      CreatingSelectionMenu?.Invoke(this, e);
    }

    /// <summary>
    /// Sealed so derived grids cannot change the translation. Nullable.Value throws
    /// InvalidOperationException if the first item of the converted pair is null. Copying Cancel
    /// back lets a BeginningEdit handler stop the edit in the base control.
    /// </summary>
    protected internal sealed override void OnBeginningEdit(GridControlEditEventArgs e)
    {
      var range = CellFactory.ConvertToPanelRange(e.CellRange);
      var eventArgs = new GridCellEditEventArgs(e.Cancellable, range.Item1.Value, range.Item2, e.Editor, e.CancelEdits);
      BeginningEdit?.Invoke(this, eventArgs);
      e.Cancel = eventArgs.Cancel;
    }

    /// <summary>
    /// Uses the same translation as OnBeginningEdit, but Cancel is not copied back into e, so
    /// setting it in a PrepareCellForEdit handler has no effect on the base arguments.
    /// </summary>
    protected internal sealed override void OnPrepareCellForEdit(GridControlEditEventArgs e)
    {
      var range = CellFactory.ConvertToPanelRange(e.CellRange);
      var eventArgs = new GridCellEditEventArgs(e.Cancellable, range.Item1.Value, range.Item2, e.Editor, e.CancelEdits);
      PrepareCellForEdit?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// The CellEditEnding handler can cancel the end of an edit because its Cancel is copied back
    /// into e. CellEditEnded has no override in this part.
    /// </summary>
    protected internal sealed override void OnCellEditEnding(GridControlEditEventArgs e)
    {
      var range = CellFactory.ConvertToPanelRange(e.CellRange);
      var eventArgs = new GridCellEditEventArgs(e.Cancellable, range.Item1.Value, range.Item2, e.Editor, e.CancelEdits);
      CellEditEnding?.Invoke(this, eventArgs);
      e.Cancel = eventArgs.Cancel;
    }
  }
}
