using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using System.Linq.Expressions;

namespace C1.Blazor.Grid
{
    public partial class FlexGrid : C1GridControl
    {
        #region style properties

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the error icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> ErrorIconTemplate
        {
            // Each parameter is stored through GetValue/SetValue under its own property key rather
            // than in a field.
            get { return (RenderFragment<C1Style>)GetValue(ErrorIconTemplateProperty); }
            set { SetValue(ErrorIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font size of the <see cref="CollectionViewGroup"/> header rows.
        /// </summary>
        [Parameter]
        public C1StyleFontSize? GroupRowFontSize
        {
            get { return (C1StyleFontSize?)GetValue(GroupRowFontSizeProperty); }
            set { SetValue(GroupRowFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font family of the <see cref="CollectionViewGroup"/> header rows.
        /// </summary>
        [Parameter]
        public string GroupRowFontFamily
        {
            get { return (string)GetValue(GroupRowFontFamilyProperty); }
            set { SetValue(GroupRowFontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font weight of the <see cref="CollectionViewGroup"/> header rows.
        /// </summary>
        [Parameter]
        public C1StyleFontWeight? GroupRowFontWeight
        {
            get { return (C1StyleFontWeight?)GetValue(GroupRowFontWeightProperty); }
            set { SetValue(GroupRowFontWeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the font style of the <see cref="CollectionViewGroup"/> header rows.
        /// </summary>
        [Parameter]
        public C1StyleFontStyle? GroupRowFontStyle
        {
            get { return (C1StyleFontStyle?)GetValue(GroupRowFontStyleProperty); }
            set { SetValue(GroupRowFontStyleProperty, value); }
        }

        #endregion

        /// <summary>
        /// Gets or sets default row height for the row group headers, as a number of pixels (for example, 24) or as a star-sizing value.
        /// Star-sizing is a number followed by an asterisk (for example, '1*'), specifies proportional height.
        /// Use 'Auto' to automatically size to content.
        /// </summary>
        [Parameter]
        public GridLength DefaultGroupRowHeight
        {
            get { return (GridLength)GetValue(DefaultGroupRowHeightProperty); }
            set { SetValue(DefaultGroupRowHeightProperty, value); }
        }

        private void OnDefaultGroupRowHeightChanged()
        {
            // The actual value is copied first, so the refresh draws with the new height.
            ActualDefaultGroupRowHeight = DefaultGroupRowHeight;
            Refresh();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the outline bar should be shown.
        /// </summary>
        [Parameter]
        public bool ShowOutlineBar
        {
            get { return (bool)GetValue(ShowOutlineBarProperty); }
            set { SetValue(ShowOutlineBarProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the position of the group row.
        /// </summary>
        [Parameter]
        public GridGroupRowPosition GroupRowPosition
        {
            get { return (GridGroupRowPosition)GetValue(GroupRowPositionProperty); }
            set { SetValue(GroupRowPositionProperty, value); }
        }

        private void OnGroupRowPositionChanged()
        {
            // The group rows are placed again when their position changes.
            _rows.UpdateGroupRowPosition();
        }

        /// <summary>
        /// Gets or sets a value indicating the position of the group summaries.
        /// </summary>
        [Parameter]
        public GridGroupSummariesPosition GroupSummariesPosition
        {
            get { return (GridGroupSummariesPosition)GetValue(GroupSummariesPositionProperty); }
            set { SetValue(GroupSummariesPositionProperty, value); }
        }

        private void OnGroupSummariesPositionChanged()
        {
            // The group summaries are placed again when their position changes.
            _rows.UpdateGroupSummariesPosition();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="GridNewRow"/> should be shown,
        /// and whether it should appears at the bottom or the top of the grid.
        /// </summary>
        [Parameter]
        public GridNewRowPosition NewRowPosition
        {
            get { return (GridNewRowPosition)GetValue(NewRowPositionProperty); }
            set { SetValue(NewRowPositionProperty, value); }
        }

        private void OnNewRowPositionChanged()
        {
            // A new position may show, hide or move the new row, so its visibility is recomputed.
            _rows.UpdateNewRowVisibility();
        }

        /// <summary>
        /// Gets or sets the text displayed in the new row.
        /// </summary>
        [Parameter]
        public string NewRowPlaceholder
        {
            get { return (string)GetValue(NewRowPlaceholderProperty); }
            set { SetValue(NewRowPlaceholderProperty, value); }
        }

        private void OnNewRowPlaceholderChanged()
        {
            // The new row is updated here because it does not read the placeholder from the grid.
            NewRow.Placeholder = NewRowPlaceholder;
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the ascending sort icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortAscendingIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(SortAscendingIconTemplateProperty); }
            set { SetValue(SortAscendingIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the descending sort icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortDescendingIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(SortDescendingIconTemplateProperty); }
            set { SetValue(SortDescendingIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the indeterminate sort icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortIndeterminateIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(SortIndeterminateIconTemplateProperty); }
            set { SetValue(SortIndeterminateIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the position of the sort icon.
        /// </summary>
        [Parameter]
        public GridSortIconPosition SortIconPosition
        {
            get { return (GridSortIconPosition)GetValue(SortIconPositionProperty); }
            set { SetValue(SortIconPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the group expanded icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> GroupExpandedIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(GroupExpandedIconTemplateProperty); }
            set { SetValue(GroupExpandedIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the group collapsed icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> GroupCollapsedIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(GroupCollapsedIconTemplateProperty); }
            set { SetValue(GroupCollapsedIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the row edit icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> EditIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(EditIconTemplateProperty); }
            set { SetValue(EditIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the new row icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> NewRowIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(NewRowIconTemplateProperty); }
            set { SetValue(NewRowIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the filter icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> FilterIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(FilterIconTemplateProperty); }
            set { SetValue(FilterIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the column options icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> ColumnOptionsIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(ColumnOptionsIconTemplateProperty); }
            set { SetValue(ColumnOptionsIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the template to use when rendering the content of the summary icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SummaryIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(SummaryIconTemplateProperty); }
            set { SetValue(SummaryIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the selection menu when the user taps the 
        /// top-left corner of the grid (for touch devices) or hits CTRL+A (for keyboards).
        /// </summary>
        [Parameter]
        public bool ShowSelectionMenu
        {
            get { return (bool)GetValue(ShowSelectionMenuProperty); }
            set { SetValue(ShowSelectionMenuProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show design time data.
        /// </summary>
        /// <remarks> The design time data are not used while the control is actually executed. </remarks>
        [Parameter]
        public bool ShowDesignTimeData
        {
            get { return (bool)GetValue(ShowDesignTimeDataProperty); }
            set { SetValue(ShowDesignTimeDataProperty, value); }
        }

        /// <summary>
        /// Gets or sets an item in the selected row.
        /// </summary>
        [Parameter]
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Triggered when value of property SelectedItem is changed.
        /// </summary>
        [Parameter]
        public EventCallback<object> SelectedItemChanged { get; set; }

        private void OnSelectedItemChanged()
        {
            // The guard is set while the grid itself updates the selection, so the change of this
            // property does not select again.
            if (_changingSelection) return;
            // The item is looked up among the grid rows, so the index refers to a row, not to a
            // position in the source.
            int iRow = _rows.IndexOfItem(SelectedItem);
            Select(iRow, -1, true, false);
        }

        /// <summary>
        /// Gets or sets the selected row index.
        /// </summary>
        [Parameter]
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Triggered when value of property SelectedIndex is changed.
        /// </summary>
        [Parameter]
        public EventCallback<int> SelectedIndexChanged { get; set; }

        private void OnSelectedIndexChanged()
        {
            // The guard stops a selection change from feeding back into itself.
            if (_changingSelection) return;
            Select(SelectedIndex, -1, true, false);
        }

        #region internal properties
        internal C1Font GetColumnHeaderFont()
        {
            // This returns the cached font field. The four font properties are not read back here.
            return _columnHeaderFont;
        }

        internal void SetColumnHeaderFont(C1Font font)
        {
            // The font is split into four parameters, each set through its setter. Every one can
            // therefore raise its own change handling. The size uses NativeFontSize.
            ColumnHeaderFontSize = font.NativeFontSize;
            ColumnHeaderFontFamily = font.FontFamily;
            ColumnHeaderFontWeight = font.FontWeight;
            ColumnHeaderFontStyle = font.FontStyle;
        }

        internal C1Font GetColumnFooterFont()
        {
            return _columnFooterFont;
        }

        internal void SetColumnFooterFont(C1Font font)
        {
            // The font is split into four parameters in the same order as the column header font.
            ColumnFooterFontSize = font.NativeFontSize;
            ColumnFooterFontFamily = font.FontFamily;
            ColumnFooterFontWeight = font.FontWeight;
            ColumnFooterFontStyle = font.FontStyle;
        }

        internal C1Font GetRowHeaderFont()
        {
            return _rowHeaderFont;
        }

        internal void SetRowHeaderFont(C1Font font)
        {
            // The font is split into four parameters in the same order as the column header font.
            RowHeaderFontSize = font.NativeFontSize;
            RowHeaderFontFamily = font.FontFamily;
            RowHeaderFontWeight = font.FontWeight;
            RowHeaderFontStyle = font.FontStyle;
        }

        internal C1Font GetGroupRowFont()
        {
            return _groupRowFont;
        }

        internal void SetGroupRowFont(C1Font font)
        {
            // The font is split into four parameters in the same order as the column header font.
            GroupRowFontSize = font.NativeFontSize;
            GroupRowFontFamily = font.FontFamily;
            GroupRowFontWeight = font.FontWeight;
            GroupRowFontStyle = font.FontStyle;
        }
        #endregion
    }
}
