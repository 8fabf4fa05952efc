using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    public partial class FlexGrid : C1GridControl
    {
        #region Theme properties

        /// <summary>
        /// Every style handler in this file follows this order: the cached style is invalidated
        /// first and Refresh runs second. That way the redraw rebuilds the style from the new
        /// value. Reversing the two calls would paint with the previously cached style until some
        /// later refresh.
        /// </summary>
        void OnRowHeaderStyleChanged()
        {
            InvalidateRowHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to the top-left cell panel.
        /// </summary>
        [Parameter]
        public C1Style TopLeftHeaderStyle
        {
            get => (C1Style)GetValue(TopLeftHeaderStyleProperty);
            set => SetValue(TopLeftHeaderStyleProperty, value);
        }

        /// <summary>
        /// Setting the whole top-left style object clears the same cache as the individual top-left
        /// colours, so either path rebuilds it before the redraw.
        /// </summary>
        void OnTopLeftHeaderStyleChanged()
        {
            InvalidateTopLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to the bottom-left cell panel.
        /// </summary>
        [Parameter]
        public C1Style BottomLeftHeaderStyle
        {
            get => (C1Style)GetValue(BottomLeftHeaderStyleProperty);
            set => SetValue(BottomLeftHeaderStyleProperty, value);
        }

        void OnBottomLeftHeaderStyleChanged()
        {
            InvalidateBottomLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to selected column header (row header) cells.
        /// </summary>
        [Parameter]
        public C1Style ColumnHeaderSelectedStyle
        {
            get => (C1Style)GetValue(ColumnHeaderSelectedStyleProperty);
            set => SetValue(ColumnHeaderSelectedStyleProperty, value);
        }

        /// <summary>
        /// Replacing the selected column header style clears the cache that the selected column
        /// header colours also clear. A later colour change rebuilds that cache again.
        /// </summary>
        void OnColumnHeaderSelectedStyleChanged()
        {
            InvalidateColumnHeaderSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to selected column footer cells.
        /// </summary>
        [Parameter]
        public C1Style ColumnFooterSelectedStyle
        {
            get => (C1Style)GetValue(ColumnFooterSelectedStyleProperty);
            set => SetValue(ColumnFooterSelectedStyleProperty, value);
        }

        void OnColumnFooterSelectedStyleChanged()
        {
            InvalidateColumnFooterSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to selected row header cells.
        /// </summary>
        [Parameter]
        public C1Style RowHeaderSelectedStyle
        {
            get => (C1Style)GetValue(RowHeaderSelectedStyleProperty);
            set => SetValue(RowHeaderSelectedStyleProperty, value);
        }

        /// <summary>
        /// Replacing the selected row header style clears the cache shared with the selected row
        /// header colours.
        /// </summary>
        void OnRowHeaderSelectedStyleChanged()
        {
            InvalidateRowHeaderSelectedStyle();
            Refresh();
        }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the user can resize rows and columns with the mouse.
        /// </summary>
        [Parameter]
        public GridAllowResizing AllowResizing
        {
            get => (GridAllowResizing)GetValue(AllowResizingProperty);
            set => SetValue(AllowResizingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can drag rows and columns with the mouse.
        /// </summary>
        [Parameter]
        public GridAllowDragging AllowDragging
        {
            get => (GridAllowDragging)GetValue(AllowDraggingProperty);
            set => SetValue(AllowDraggingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid should merge cells vertically.
        /// </summary>
        [Parameter]
        public GridAllowMerging AllowMerging
        {
            get => (GridAllowMerging)GetValue(AllowMergingProperty);
            set => SetValue(AllowMergingProperty, value);
        }

        /// <summary>
        /// The parameter is copied into ActualAllowMerging on every change, overwriting whatever it
        /// held before. The redraw then runs with the new effective value.
        /// </summary>
        void OnAllowMergingChanged()
        {
            ActualAllowMerging = AllowMerging;
            Refresh();
        }

        /// <summary>
        /// Gets or sets a value indicating how to size columns. If autosize mode is on,
        /// use the self-size method to calculate column widths.
        /// </summary>
        [Parameter]
        public GridAutoSizeMode AutoSizeMode
        {
            get => (GridAutoSizeMode)GetValue(AutoSizeModeProperty);
            set => SetValue(AutoSizeModeProperty, value);
        }

        /// <summary>
        /// The parameter is copied into ActualAutoSizeMode. Unlike most handlers in this file, no
        /// Refresh is issued, so this change alone redraws nothing.
        /// </summary>
        void OnAutoSizeModeChanged()
        {
            ActualAutoSizeMode = AutoSizeMode;
        }

        /// <summary>
        /// Gets or sets the number of rows to freeze at the top of the grid.
        /// </summary>
        [Parameter]
        public int FrozenRows
        {
            // The cast unboxes the stored value, so it must have been stored as an int. A boxed
            // long or short would throw InvalidCastException here even when the number fits in an
            // int.
            get => (int)GetValue(FrozenRowsProperty);
            set => SetValue(FrozenRowsProperty, value);
        }

        /// <summary>
        /// Top and bottom frozen row counts both go through Adapter.OnFrozenRowsChanged. Columns
        /// have their own callback.
        /// </summary>
        void OnFrozenRowsChanged()
        {
            Adapter.OnFrozenRowsChanged();
        }

        /// <summary>
        /// Gets or sets the number of rows to freeze at the bottom of the grid.
        /// </summary>
        [Parameter]
        public int FrozenBottomRows
        {
            get => (int)GetValue(FrozenBottomRowsProperty);
            set => SetValue(FrozenBottomRowsProperty, value);
        }

        /// <summary>
        /// Bottom frozen rows share the adapter callback used for top frozen rows. The call carries
        /// no argument, so the adapter gets no indication of which of the two counts changed.
        /// </summary>
        void OnFrozenBottomRowsChanged()
        {
            Adapter.OnFrozenRowsChanged();
        }

        /// <summary>
        /// Gets or sets the number of columns to freeze on the left of the grid.
        /// </summary>
        [Parameter]
        public int FrozenColumns
        {
            get => (int)GetValue(FrozenColumnsProperty);
            set => SetValue(FrozenColumnsProperty, value);
        }

        void OnFrozenColumnsChanged()
        {
            Adapter.OnFrozenColumnsChanged();
        }

        /// <summary>
        /// Gets or sets a value that determines when a dropdown button is displayed for column headings,
        /// enabling the user to customize the grid's behavior by sorting or filtering data.
        /// </summary>
        /// <remarks>
        /// Default value is null. See <see cref="GridColumnOptionsMenuVisibility"/>.
        /// </remarks>
        [Parameter]
        public GridColumnOptionsMenuVisibility? ColumnOptionsMenuVisibility
        {
            // The documented default is null, so the cast is to the nullable enum. Casting the
            // same stored null to the non-nullable enum would throw instead of returning null.
            get => (GridColumnOptionsMenuVisibility?)GetValue(ColumnOptionsMenuVisibilityProperty);
            set => SetValue(ColumnOptionsMenuVisibilityProperty, value);
        }

        /// <summary>
        /// The redraw is limited to column header cells, where the options dropdown button is
        /// shown. Other cell types are not refreshed by this change.
        /// </summary>
        void OnColumnOptionsMenuVisibilityChanged()
        {
            Refresh(GridCellType.ColumnHeader, null);
        }

        /// <summary>
        /// Gets or sets a value converter for Group row header cells
        /// </summary>
        [Parameter]
        public IValueConverter GroupHeaderConverter
        {
            get => (IValueConverter)GetValue(GroupHeaderConverterProperty);
            set => SetValue(GroupHeaderConverterProperty, value);
        }

        /// <summary>
        /// Gets or sets a format string to apply to the header of group rows.
        /// </summary>
        [Parameter]
        public string GroupHeaderFormat
        {
            get => (string)GetValue(GroupHeaderFormatProperty);
            set => SetValue(GroupHeaderFormatProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid is in read-only mode.
        /// </summary>
        [Parameter]
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to sort columns by clicking on column headings.
        /// </summary>
        [Parameter]
        public bool AllowSorting
        {
            get => (bool)GetValue(AllowSortingProperty);
            set => SetValue(AllowSortingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to filter columns using the options menu.
        /// </summary>
        [Parameter]
        public bool AllowFiltering
        {
            get => (bool)GetValue(AllowFilteringProperty);
            set => SetValue(AllowFilteringProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to group columns using the options menu.
        /// </summary>
        [Parameter]
        public bool AllowGrouping
        {
            get => (bool)GetValue(AllowGroupingProperty);
            set => SetValue(AllowGroupingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to delete rows using the keyboard. 
        /// </summary>
        [Parameter]
        public bool AllowDeleting
        {
            get => (bool)GetValue(AllowDeletingProperty);
            set => SetValue(AllowDeletingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Sort" command is visible in the column options menu.
        /// </summary>
        [Parameter]
        public bool ShowSort
        {
            get => (bool)GetValue(ShowSortProperty);
            set => SetValue(ShowSortProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Filter" command is visible in the column options menu.
        /// </summary>
        [Parameter]
        public bool ShowFilter
        {
            get => (bool)GetValue(ShowFilterProperty);
            set => SetValue(ShowFilterProperty, value);
        }

        /// <summary>
        /// Gets or sets the width of indent used to indent <see cref="TreeColumnIndex"/> column.
        /// </summary>
        [Parameter]
        public double TreeIndent
        {
            // The stored value must be a boxed double for this unboxing cast. A boxed int such as
            // 20, rather than 20.0, would throw InvalidCastException.
            get => (double)GetValue(TreeIndentProperty);
            set => SetValue(TreeIndentProperty, value);
        }

        /// <summary>
        /// ActualTreeIndent is updated before Refresh, so the redraw indents the tree column with
        /// the new width.
        /// </summary>
        void OnTreeIndentChanged()
        {
            ActualTreeIndent = TreeIndent;
            Refresh();
        }

        /// <summary>
        /// Gets or sets the column to use to show a tree-like structure in the grid.
        /// </summary>
        [Parameter]
        public int TreeColumnIndex
        {
            get => (int)GetValue(TreeColumnIndexProperty);
            set => SetValue(TreeColumnIndexProperty, value);
        }

        /// <summary>
        /// ActualTreeColumnIndex is updated before Refresh, so the redraw places the tree structure
        /// in the newly chosen column.
        /// </summary>
        void OnTreeColumnIndexChanged()
        {
            ActualTreeColumnIndex = TreeColumnIndex;
            Refresh();
        }

        /// <summary>
        /// Gets or sets a value indicating the expand mode of trees.
        /// </summary>
        [Parameter]
        public GridTreeExpandMode TreeExpandMode
        {
            get => (GridTreeExpandMode)GetValue(TreeExpandModeProperty);
            set => SetValue(TreeExpandModeProperty, value);
        }

        /// <summary>
        /// The expand mode is handed straight to the row collection, and no Refresh is called here.
        /// Any visible change comes from what _rows does with the new mode.
        /// </summary>
        void OnTreeExpandModeChanged()
        {
            _rows.SetTreeExpandMode(TreeExpandMode);
        }

        #region DataType related

        /// <summary>
        /// Gets or sets the background color of the scrollable areas.
        /// </summary>
        [Parameter]
        public C1Color RowBackground
        {
            get => (C1Color)GetValue(RowBackgroundProperty);

            set => SetValue(RowBackgroundProperty, value);
        }

        /// <summary>
        /// Both the regular and the alternating row style caches are cleared here, so a new row
        /// background shows on plain rows and alternating rows in the same refresh. Dropping the
        /// second invalidation would leave alternating rows drawn from the style cached before the
        /// change.
        /// </summary>
        void OnRowBackgroundChanged()
        {
            // The brush goes through FreezeBrush before either style is invalidated. Any style
            // rebuilt from it during Refresh therefore sees the brush after FreezeBrush has
            // handled it.
            FreezeBrush(RowBackground);
            InvalidateRowStyle();
            InvalidateAlternatingRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color of the scrollable areas.
        /// </summary>
        [Parameter]
        public C1Color RowForeground
        {
            get => (C1Color)GetValue(RowForegroundProperty);

            set => SetValue(RowForegroundProperty, value);
        }

        /// <summary>
        /// This is the same pair of invalidations as for the row background. Plain and alternating
        /// rows pick up the new foreground together rather than one set keeping its old cached
        /// colour.
        /// </summary>
        void OnRowForegroundChanged()
        {
            FreezeBrush(RowForeground);
            InvalidateRowStyle();
            InvalidateAlternatingRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for frozen column headers.
        /// </summary>
        [Parameter]
        public C1Color ColumnHeaderBackground
        {
            get => (C1Color)GetValue(ColumnHeaderBackgroundProperty);

            set => SetValue(ColumnHeaderBackgroundProperty, value);
        }

        /// <summary>
        /// The brush is frozen before the column header cache is cleared, so the rebuilt header
        /// style uses the brush after FreezeBrush has handled it.
        /// </summary>
        void OnColumnHeaderBackgroundChanged()
        {
            FreezeBrush(ColumnHeaderBackground);
            InvalidateColumnHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for frozen column headers.
        /// </summary>
        [Parameter]
        public C1Color ColumnHeaderForeground
        {
            get => (C1Color)GetValue(ColumnHeaderForegroundProperty);

            set => SetValue(ColumnHeaderForegroundProperty, value);
        }

        void OnColumnHeaderForegroundChanged()
        {
            FreezeBrush(ColumnHeaderForeground);
            InvalidateColumnHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the font size to use for frozen column headers.
        /// </summary>
        [Parameter]
        public C1StyleFontSize? ColumnHeaderFontSize
        {
            get => (C1StyleFontSize?)GetValue(ColumnHeaderFontSizeProperty);

            set => SetValue(ColumnHeaderFontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the font family to use for frozen column headers.
        /// </summary>
        [Parameter]
        public string ColumnHeaderFontFamily
        {
            get => (string)GetValue(ColumnHeaderFontFamilyProperty);

            set => SetValue(ColumnHeaderFontFamilyProperty, value);
        }

        /// <summary>
        /// Gets or sets the font weight to use for frozen column headers.
        /// </summary>
        [Parameter]
        public C1StyleFontWeight? ColumnHeaderFontWeight
        {
            get => (C1StyleFontWeight?)GetValue(ColumnHeaderFontWeightProperty);

            set => SetValue(ColumnHeaderFontWeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the font style to use for frozen column headers.
        /// </summary>
        [Parameter]
        public C1StyleFontStyle? ColumnHeaderFontStyle
        {
            get => (C1StyleFontStyle?)GetValue(ColumnHeaderFontStyleProperty);

            set => SetValue(ColumnHeaderFontStyleProperty, value);
        }

        /// <summary>
        /// Font values carry no brush, so unlike the colour handlers there is no FreezeBrush call.
        /// Only the cached column header style is cleared before the redraw.
        /// </summary>
        void OnColumnHeaderFontChanged()
        {
            InvalidateColumnHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for frozen column footers.
        /// </summary>
        [Parameter]
        public C1Color ColumnFooterBackground
        {
            get => (C1Color)GetValue(ColumnFooterBackgroundProperty);

            set => SetValue(ColumnFooterBackgroundProperty, value);
        }

        /// <summary>
        /// The footer background follows the same order as the headers: freeze the brush, clear the
        /// footer cache, then redraw.
        /// </summary>
        void OnColumnFooterBackgroundChanged()
        {
            FreezeBrush(ColumnFooterBackground);
            InvalidateColumnFooterStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for frozen column footers.
        /// </summary>
        [Parameter]
        public C1Color ColumnFooterForeground
        {
            get => (C1Color)GetValue(ColumnFooterForegroundProperty);

            set => SetValue(ColumnFooterForegroundProperty, value);
        }

        void OnColumnFooterForegroundChanged()
        {
            FreezeBrush(ColumnFooterForeground);
            InvalidateColumnFooterStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the font size to use for frozen column footers.
        /// </summary>
        [Parameter]
        public C1StyleFontSize? ColumnFooterFontSize
        {
            get => (C1StyleFontSize?)GetValue(ColumnFooterFontSizeProperty);

            set => SetValue(ColumnFooterFontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the font family to use for frozen column footers.
        /// </summary>
        [Parameter]
        public string ColumnFooterFontFamily
        {
            get => (string)GetValue(ColumnFooterFontFamilyProperty);

            set => SetValue(ColumnFooterFontFamilyProperty, value);
        }

        /// <summary>
        /// Gets or sets the font weight to use for frozen column footers.
        /// </summary>
        [Parameter]
        public C1StyleFontWeight? ColumnFooterFontWeight
        {
            get => (C1StyleFontWeight?)GetValue(ColumnFooterFontWeightProperty);

            set => SetValue(ColumnFooterFontWeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the font style to use for frozen column footers.
        /// </summary>
        [Parameter]
        public C1StyleFontStyle? ColumnFooterFontStyle
        {
            get => (C1StyleFontStyle?)GetValue(ColumnFooterFontStyleProperty);

            set => SetValue(ColumnFooterFontStyleProperty, value);
        }

        /// <summary>
        /// As for column headers, font changes skip FreezeBrush and only clear the column footer
        /// style cache.
        /// </summary>
        void OnColumnFooterFontChanged()
        {
            InvalidateColumnFooterStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for frozen row headers.
        /// </summary>
        [Parameter]
        public C1Color RowHeaderBackground
        {
            get => (C1Color)GetValue(RowHeaderBackgroundProperty);

            set => SetValue(RowHeaderBackgroundProperty, value);
        }

        /// <summary>
        /// The row header background follows the same order: freeze the brush, clear the row header
        /// cache, then redraw.
        /// </summary>
        void OnRowHeaderBackgroundChanged()
        {
            FreezeBrush(RowHeaderBackground);
            InvalidateRowHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for frozen row headers.
        /// </summary>
        [Parameter]
        public C1Color RowHeaderForeground
        {
            get => (C1Color)GetValue(RowHeaderForegroundProperty);

            set => SetValue(RowHeaderForegroundProperty, value);
        }

        void OnRowHeaderForegroundChanged()
        {
            FreezeBrush(RowHeaderForeground);
            InvalidateRowHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the font size to use for frozen row headers.
        /// </summary>
        [Parameter]
        public C1StyleFontSize? RowHeaderFontSize
        {
            get => (C1StyleFontSize?)GetValue(RowHeaderFontSizeProperty);

            set => SetValue(RowHeaderFontSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the font family to use for frozen row headers.
        /// </summary>
        [Parameter]
        public string RowHeaderFontFamily
        {
            get => (string)GetValue(RowHeaderFontFamilyProperty);

            set => SetValue(RowHeaderFontFamilyProperty, value);
        }

        /// <summary>
        /// Gets or sets the font weight to use for frozen row headers.
        /// </summary>
        [Parameter]
        public C1StyleFontWeight? RowHeaderFontWeight
        {
            get => (C1StyleFontWeight?)GetValue(RowHeaderFontWeightProperty);

            set => SetValue(RowHeaderFontWeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the font style to use for frozen row headers.
        /// </summary>
        [Parameter]
        public C1StyleFontStyle? RowHeaderFontStyle
        {
            get => (C1StyleFontStyle?)GetValue(RowHeaderFontStyleProperty);

            set => SetValue(RowHeaderFontStyleProperty, value);
        }

        /// <summary>
        /// Font changes for row headers clear only the row header style cache. There is no brush to
        /// freeze.
        /// </summary>
        void OnRowHeaderFontChanged()
        {
            InvalidateRowHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for the <see cref="TopLeftHeaderPanel"/>.
        /// </summary>
        [Parameter]
        public C1Color TopLeftHeaderBackground
        {
            get => (C1Color)GetValue(TopLeftHeaderBackgroundProperty);

            set => SetValue(TopLeftHeaderBackgroundProperty, value);
        }

        /// <summary>
        /// The top-left panel has its own style cache, separate from the row and column headers.
        /// Only that cache is cleared here.
        /// </summary>
        void OnTopLeftHeaderBackgroundChanged()
        {
            FreezeBrush(TopLeftHeaderBackground);
            InvalidateTopLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for the <see cref="TopLeftHeaderPanel"/>.
        /// </summary>
        [Parameter]
        public C1Color TopLeftHeaderForeground
        {
            get => (C1Color)GetValue(TopLeftHeaderForegroundProperty);

            set => SetValue(TopLeftHeaderForegroundProperty, value);
        }

        void OnTopLeftHeaderForegroundChanged()
        {
            FreezeBrush(TopLeftHeaderForeground);
            InvalidateTopLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for the <see cref="BottomLeftHeaderPanel"/>.
        /// </summary>
        [Parameter]
        public C1Color BottomLeftHeaderBackground
        {
            get => (C1Color)GetValue(BottomLeftHeaderBackgroundProperty);

            set => SetValue(BottomLeftHeaderBackgroundProperty, value);
        }

        /// <summary>
        /// The bottom-left panel keeps its own style cache, and only that cache is cleared. The
        /// top-left panel is left as cached.
        /// </summary>
        void OnBottomLeftHeaderBackgroundChanged()
        {
            FreezeBrush(BottomLeftHeaderBackground);
            InvalidateBottomLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for the <see cref="BottomLeftHeaderPanel"/>.
        /// </summary>
        [Parameter]
        public C1Color BottomLeftHeaderForeground
        {
            get => (C1Color)GetValue(BottomLeftHeaderForegroundProperty);

            set => SetValue(BottomLeftHeaderForegroundProperty, value);
        }

        void OnBottomLeftHeaderForegroundChanged()
        {
            FreezeBrush(BottomLeftHeaderForeground);
            InvalidateBottomLeftHeaderStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for alternating scrollable areas rows.
        /// </summary>
        [Parameter]
        public C1Color AlternatingRowBackground
        {
            get => (C1Color)GetValue(AlternatingRowBackgroundProperty);
            set => SetValue(AlternatingRowBackgroundProperty, value);
        }

        /// <summary>
        /// An alternating background change clears only the alternating style. Regular rows are not
        /// restyled by it.
        /// </summary>
        void OnAlternatingRowBackgroundChanged()
        {
            FreezeBrush(AlternatingRowBackground);
            InvalidateAlternatingRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for alternating scrollable areas rows.
        /// </summary>
        [Parameter]
        public C1Color AlternatingRowForeground
        {
            get => (C1Color)GetValue(AlternatingRowForegroundProperty);
            set => SetValue(AlternatingRowForegroundProperty, value);
        }

        /// <summary>
        /// An alternating foreground change clears only the alternating style. Regular rows keep
        /// their current foreground.
        /// </summary>
        void OnAlternatingRowForegroundChanged()
        {
            FreezeBrush(AlternatingRowForeground);
            InvalidateAlternatingRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for <see cref="GroupRow"/>s.
        /// </summary>
        [Parameter]
        public C1Color GroupRowBackground
        {
            get => (C1Color)GetValue(GroupRowBackgroundProperty);

            set => SetValue(GroupRowBackgroundProperty, value);
        }

        /// <summary>
        /// Group row colours clear only the group row cache. Regular and alternating data rows keep
        /// their cached styles.
        /// </summary>
        void OnGroupRowBackgroundChanged()
        {
            FreezeBrush(GroupRowBackground);
            InvalidateGroupRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for <see cref="GroupRow"/>s.
        /// </summary>
        [Parameter]
        public C1Color GroupRowForeground
        {
            get => (C1Color)GetValue(GroupRowForegroundProperty);

            set => SetValue(GroupRowForegroundProperty, value);
        }

        void OnGroupRowForegroundChanged()
        {
            FreezeBrush(GroupRowForeground);
            InvalidateGroupRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for the <see cref="NewRow"/>.
        /// </summary>
        [Parameter]
        public C1Color NewRowBackground
        {
            get => (C1Color)GetValue(NewRowBackgroundProperty);

            set => SetValue(NewRowBackgroundProperty, value);
        }

        /// <summary>
        /// New row colours clear only the new row cache. Other rows are not restyled by this
        /// change.
        /// </summary>
        void OnNewRowBackgroundChanged()
        {
            FreezeBrush(NewRowBackground);
            InvalidateNewRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for the <see cref="NewRow"/>.
        /// </summary>
        [Parameter]
        public C1Color NewRowForeground
        {
            get => (C1Color)GetValue(NewRowForegroundProperty);

            set => SetValue(NewRowForegroundProperty, value);
        }

        void OnNewRowForegroundChanged()
        {
            FreezeBrush(NewRowForeground);
            InvalidateNewRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to apply to the current selection.
        /// </summary>
        [Parameter]
        public C1Color SelectionBackground
        {
            get => (C1Color)GetValue(SelectionBackgroundProperty);

            set => SetValue(SelectionBackgroundProperty, value);
        }

        /// <summary>
        /// The cursor style is invalidated along with the selection style, so the current cell is
        /// restyled in the same refresh as the rest of the selection. Without the second call the
        /// current cell would keep the previous selection colour.
        /// </summary>
        void OnSelectionBackgroundChanged()
        {
            FreezeBrush(SelectionBackground);
            InvalidateSelectionStyle();
            InvalidateCursorStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to apply to the current selection.
        /// </summary>
        [Parameter]
        public C1Color SelectionForeground
        {
            get => (C1Color)GetValue(SelectionForegroundProperty);

            set => SetValue(SelectionForegroundProperty, value);
        }

        /// <summary>
        /// As with the selection background, both the selection and cursor caches are cleared so
        /// the current cell and the other selected cells change foreground together.
        /// </summary>
        void OnSelectionForegroundChanged()
        {
            FreezeBrush(SelectionForeground);
            InvalidateSelectionStyle();
            InvalidateCursorStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use for the current cell.
        /// </summary>
        [Parameter]
        public C1Color CursorBackground
        {
            get => (C1Color)GetValue(CursorBackgroundProperty);

            set => SetValue(CursorBackgroundProperty, value);
        }

        /// <summary>
        /// Cursor colours clear only the cursor cache. The selection style of the other selected
        /// cells is left as cached.
        /// </summary>
        void OnCursorBackgroundChanged()
        {
            FreezeBrush(CursorBackground);
            InvalidateCursorStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color to use for the current cell.
        /// </summary>
        [Parameter]
        public C1Color CursorForeground
        {
            get => (C1Color)GetValue(CursorForegroundProperty);

            set => SetValue(CursorForegroundProperty, value);
        }

        void OnCursorForegroundChanged()
        {
            FreezeBrush(CursorForeground);
            InvalidateCursorStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background color to use when editing the current cell.
        /// </summary>
        [Parameter]
        public C1Color EditorBackground
        {
            get => (C1Color)GetValue(EditorBackgroundProperty);

            set => SetValue(EditorBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the foreground color to use when editing the current cell.
        /// </summary>
        [Parameter]
        public C1Color EditorForeground
        {
            get => (C1Color)GetValue(EditorForegroundProperty);

            set => SetValue(EditorForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the background style for selected row headers.
        /// </summary>
        [Parameter]
        public C1Color RowHeaderSelectedBackground
        {
            get => (C1Color)GetValue(RowHeaderSelectedBackgroundProperty);

            set => SetValue(RowHeaderSelectedBackgroundProperty, value);
        }

        /// <summary>
        /// Selected row header colours clear only the selected-row-header cache. The plain row
        /// header style stays as cached.
        /// </summary>
        void OnRowHeaderSelectedBackgroundChanged()
        {
            FreezeBrush(RowHeaderSelectedBackground);
            InvalidateRowHeaderSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background style for selected column headers.
        /// </summary>
        [Parameter]
        public C1Color ColumnHeaderSelectedBackground
        {
            get => (C1Color)GetValue(ColumnHeaderSelectedBackgroundProperty);

            set => SetValue(ColumnHeaderSelectedBackgroundProperty, value);
        }

        /// <summary>
        /// Only the selected column header cache is cleared. Unselected column headers keep their
        /// cached style.
        /// </summary>
        void OnColumnHeaderSelectedBackgroundChanged()
        {
            FreezeBrush(ColumnHeaderSelectedBackground);
            InvalidateColumnHeaderSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the background style for selected column footers.
        /// </summary>
        [Parameter]
        public C1Color ColumnFooterSelectedBackground
        {
            get => (C1Color)GetValue(ColumnFooterSelectedBackgroundProperty);

            set => SetValue(ColumnFooterSelectedBackgroundProperty, value);
        }

        /// <summary>
        /// Only the selected column footer cache is cleared. Unselected footers are not restyled.
        /// </summary>
        void OnColumnFooterSelectedBackgroundChanged()
        {
            FreezeBrush(ColumnFooterSelectedBackground);
            InvalidateColumnFooterSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color for selected row headers.
        /// </summary>
        [Parameter]
        public C1Color RowHeaderSelectedForeground
        {
            get => (C1Color)GetValue(RowHeaderSelectedForegroundProperty);

            set => SetValue(RowHeaderSelectedForegroundProperty, value);
        }

        void OnRowHeaderSelectedForegroundChanged()
        {
            FreezeBrush(RowHeaderSelectedForeground);
            InvalidateRowHeaderSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color for selected column headers.
        /// </summary>
        [Parameter]
        public C1Color ColumnHeaderSelectedForeground
        {
            get => (C1Color)GetValue(ColumnHeaderSelectedForegroundProperty);

            set => SetValue(ColumnHeaderSelectedForegroundProperty, value);
        }

        void OnColumnHeaderSelectedForegroundChanged()
        {
            FreezeBrush(ColumnHeaderSelectedForeground);
            InvalidateColumnHeaderSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the foreground color for selected column footers.
        /// </summary>
        [Parameter]
        public C1Color ColumnFooterSelectedForeground
        {
            get => (C1Color)GetValue(ColumnFooterSelectedForegroundProperty);

            set => SetValue(ColumnFooterSelectedForegroundProperty, value);
        }

        void OnColumnFooterSelectedForegroundChanged()
        {
            FreezeBrush(ColumnFooterSelectedForeground);
            InvalidateColumnFooterSelectedStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to regular (non-alternating) cells.
        /// </summary>
        [Parameter]
        public C1Style RowStyle
        {
            get => (C1Style)GetValue(RowStyleProperty);
            set => SetValue(RowStyleProperty, value);
        }

        /// <summary>
        /// Unlike RowBackground and RowForeground, RowStyle clears only the regular row cache.
        /// Alternating rows keep their cached style.
        /// </summary>
        void OnRowStyleChanged()
        {
            InvalidateRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to alternate cells.
        /// </summary>
        [Parameter]
        public C1Style AlternatingRowStyle
        {
            get => (C1Style)GetValue(AlternatingRowStyleProperty);
            set => SetValue(AlternatingRowStyleProperty, value);
        }

        /// <summary>
        /// Only the alternating row cache is cleared. Regular rows keep their cached style.
        /// </summary>
        void OnAlternatingRowStyleChanged()
        {
            InvalidateAlternatingRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to group rows.
        /// </summary>
        [Parameter]
        public C1Style GroupRowStyle
        {
            get => (C1Style)GetValue(GroupRowStyleProperty);
            set => SetValue(GroupRowStyleProperty, value);
        }

        /// <summary>
        /// Replacing the group row style clears the same cache as the group row colours. Both paths
        /// end in a redraw.
        /// </summary>
        void OnGroupRowStyleChanged()
        {
            InvalidateGroupRowStyle();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to apply to the new row.
        /// </summary>
        [Parameter]
        public C1Style NewRowStyle
        {
            get => (C1Style)GetValue(NewRowStyleProperty);
            set => SetValue(NewRowStyleProperty, value);
        }

        void OnNewRowStyleChanged()
        {
            InvalidateNewRowStyle();
            Refresh();
        }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the grid should display validation errors as tooltips.
        /// </summary>
        [Parameter]
        public bool ShowErrors
        {
            get => (bool)GetValue(ShowErrorsProperty);
            set => SetValue(ShowErrorsProperty, value);
        }

        /// <summary>
        /// Gets or sets the style used to highlight cells with invalid editing data.
        /// </summary>
        [Parameter]
        public C1Style ErrorStyle
        {
            get => (C1Style)GetValue(ErrorStyleProperty);
            set => SetValue(ErrorStyleProperty, value);
        }

        /// <summary>
        /// Only the cached cell error style is cleared. The row and row-header error caches are
        /// untouched by this change.
        /// </summary>
        void OnErrorStyleChanged()
        {
            _actualErrorStyle.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to use when highlighting rows that are in edit mode.
        /// </summary>
        [Parameter]
        public C1Style RowErrorStyle
        {
            get => (C1Style)GetValue(RowErrorStyleProperty);

            set => SetValue(RowErrorStyleProperty, value);
        }

        /// <summary>
        /// The cell-level error style is cleared here as well as the row error style, so both are
        /// rebuilt against the new value in the same refresh. The ErrorStyle handler does the
        /// reverse: it clears only the cell-level cache and leaves the row error cache as it is.
        /// </summary>
        void OnRowErrorStyleChanged()
        {
            _actualRowErrorStyle.Invalidate();
            _actualErrorStyle.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Gets or sets the style to use when highlighting row headers for rows that are in edit mode.
        /// </summary>
        [Parameter]
        public C1Style RowHeaderErrorStyle
        {
            get => (C1Style)GetValue(RowHeaderErrorStyleProperty);

            set => SetValue(RowHeaderErrorStyleProperty, value);
        }

        /// <summary>
        /// Only the row-header error cache is cleared. Cell and row error styles keep their cached
        /// values.
        /// </summary>
        void OnRowHeaderErrorStyleChanged()
        {
            _actualRowHeaderErrorStyle.Invalidate();
            Refresh();
        }
    }
}
