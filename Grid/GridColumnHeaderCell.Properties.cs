using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    public partial class GridColumnHeaderCell
    {
        /// <summary>
        /// Gets or sets the title of the cell, typically the header text of the column.
        /// </summary>
        [Parameter]
        public string Title
        {
            // The default is an empty string, not null. A change reruns UpdateTitle.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Gets or sets the padding of the title.
        /// </summary>
        [Parameter]
        public C1Thickness TitlePadding
        {
            // The default is ThicknessEx.Create(4). A change reruns UpdateTitle, the same handler
            // Title uses.
            get => (C1Thickness)GetValue(TitlePaddingProperty);
            set => SetValue(TitlePaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the column header content.
        /// </summary>
        [Parameter]
        public C1HorizontalAlignment TitleAlignment
        {
            // The default is HorizontalAlignmentEx.Left. A change only calls
            // UpdateElementsPositions, which SortIconPosition shares, so alignment and icon
            // placement are laid out together.
            get => (C1HorizontalAlignment)GetValue(TitleAlignmentProperty);
            set => SetValue(TitleAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets the active sort direction of the column.
        /// </summary>
        [Parameter]
        public SortDirection? SortState
        {
            // Null, the default, means the column is not sorted. A change calls UpdateSort, the
            // same handler as ShowSort, so the sort state and the indeterminate icon are refreshed
            // from one place.
            get => (SortDirection?)GetValue(SortStateProperty);
            set => SetValue(SortStateProperty, value);
        }

        /// <summary>
        /// Gets or sets whether to show the sort indeterminate icon when the column is not sorted.
        /// </summary>
        [Parameter]
        public bool ShowSort
        {
            // The default is true, so an unsorted column shows the indeterminate icon unless this
            // is turned off. A change reruns UpdateSort.
            get => (bool)GetValue(ShowSortProperty);
            set => SetValue(ShowSortProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the sort ascending icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortAscendingIconTemplate
        {
            // The default is null. A change to either the ascending or the descending template
            // calls UpdateSortIcons.
            get => (RenderFragment<C1Style>)GetValue(SortAscendingIconTemplateProperty);
            set => SetValue(SortAscendingIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the sort descending icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortDescendingIconTemplate
        {
            // The default is null and a change calls UpdateSortIcons, matching the ascending
            // template.
            get => (RenderFragment<C1Style>)GetValue(SortDescendingIconTemplateProperty);
            set => SetValue(SortDescendingIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the sort indeterminate icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> SortIndeterminateIconTemplate
        {
            // The default is null. Unlike the ascending and descending templates, a change goes to
            // OnSortIndeterminateIconTemplateChanged instead of UpdateSortIcons.
            get => (RenderFragment<C1Style>)GetValue(SortIndeterminateIconTemplateProperty);
            set => SetValue(SortIndeterminateIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the position of the sort icon in the cell.
        /// </summary>
        [Parameter]
        public GridSortIconPosition SortIconPosition
        {
            // The default is GridSortIconPosition.Inline. A change calls UpdateElementsPositions,
            // the same handler as TitleAlignment.
            get => (GridSortIconPosition)GetValue(SortIconPositionProperty);
            set => SetValue(SortIconPositionProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum outline level shown as outline buttons in the column header.
        /// </summary>
        [Parameter]
        public int MaxOutline
        {
            // The default is -1. The unboxing cast needs an int stored under this property. A
            // change reruns UpdateOutlines.
            get => (int)GetValue(MaxOutlineProperty);
            set => SetValue(MaxOutlineProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the outline buttons.
        /// </summary>
        [Parameter]
        public C1Color OutlineColor
        {
            // The default is null. The registered change callback is empty, so setting this
            // triggers no update from this class.
            get => (C1Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the border color of the outline buttons.
        /// </summary>
        [Parameter]
        public C1Color OutlineBorderColor
        {
            // The default is null and the change callback is empty, as with OutlineColor.
            get => (C1Color)GetValue(OutlineBorderColorProperty);
            set => SetValue(OutlineBorderColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the border width of the outline buttons.
        /// </summary>
        [Parameter]
        public double OutlineBorderWidth
        {
            // The default is 0. The value must be stored as a double for the unboxing cast to
            // succeed. The change callback is empty.
            get => (double)GetValue(OutlineBorderWidthProperty);
            set => SetValue(OutlineBorderWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the visibility of the options menu.
        /// </summary>
        [Parameter]
        public GridColumnOptionsMenuVisibility OptionsMenuVisibility
        {
            // The default is GridColumnOptionsMenuVisibility.Auto. A change calls
            // OnOptionsMenuVisibilityChanged.
            get => (GridColumnOptionsMenuVisibility)GetValue(OptionsMenuVisibilityProperty);
            set => SetValue(OptionsMenuVisibilityProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the options menu is open.
        /// </summary>
        [Parameter]
        public bool IsOptionsDropDownOpen
        {
            // The default is false. Every change, whether opening or closing, calls
            // OnIsOptionsDropDownOpenChanged.
            get => (bool)GetValue(IsOptionsDropDownOpenProperty);
            set => SetValue(IsOptionsDropDownOpenProperty, value);
        }

        /// <summary>
        /// Gets or sets the content of the column options menu.
        /// </summary>
        [Parameter]
        public RenderFragment OptionsDropDownContent
        {
            // The default is null. The change callback is empty, so replacing the content triggers
            // no handler from this class.
            get => (RenderFragment)GetValue(OptionsDropDownContentProperty);
            set => SetValue(OptionsDropDownContentProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the options menu icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> OptionsIconTemplate
        {
            // The default is C1IconTemplate.ThreeDotsHorizontal, not null. The change callback is
            // empty.
            get => (RenderFragment<C1Style>)GetValue(OptionsIconTemplateProperty);
            set => SetValue(OptionsIconTemplateProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, string>(
            nameof(Title), "", null, delegate (GridColumnHeaderCell c, string o, string n) { c.UpdateTitle(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="TitlePadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitlePaddingProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, C1Thickness>(
            nameof(TitlePadding), ThicknessEx.Create(4), null, delegate (GridColumnHeaderCell c, C1Thickness o, C1Thickness n) { c.UpdateTitle(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="TitleAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, C1HorizontalAlignment>(
            nameof(TitleAlignment), HorizontalAlignmentEx.Left, null, delegate (GridColumnHeaderCell c, C1HorizontalAlignment o, C1HorizontalAlignment n) { c.UpdateElementsPositions(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="SortState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortStateProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, SortDirection?>(
            nameof(SortState), null, null, delegate (GridColumnHeaderCell c, SortDirection? o, SortDirection? n) { c.UpdateSort(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="ShowSort"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowSortProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, bool>(
            nameof(ShowSort), true, null, delegate (GridColumnHeaderCell c, bool o, bool n) { c.UpdateSort(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="SortAscendingIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortAscendingIconTemplateProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, RenderFragment<C1Style>>(
            nameof(SortAscendingIconTemplate), null, null, delegate (GridColumnHeaderCell c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { c.UpdateSortIcons(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="SortDescendingIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortDescendingIconTemplateProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, RenderFragment<C1Style>>(
            nameof(SortDescendingIconTemplate), null, null, delegate (GridColumnHeaderCell c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { c.UpdateSortIcons(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="SortIndeterminateIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortIndeterminateIconTemplateProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, RenderFragment<C1Style>>(
            nameof(SortIndeterminateIconTemplate), null, null, delegate (GridColumnHeaderCell c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { c.OnSortIndeterminateIconTemplateChanged(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="SortIconPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortIconPositionProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, GridSortIconPosition>(
            nameof(SortIconPosition), GridSortIconPosition.Inline, null, delegate (GridColumnHeaderCell c, GridSortIconPosition o, GridSortIconPosition n) { c.UpdateElementsPositions(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="MaxOutline"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxOutlineProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, int>(
            nameof(MaxOutline), -1, null, delegate (GridColumnHeaderCell c, int o, int n) { c.UpdateOutlines(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="OutlineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutlineColorProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, C1Color>(
            nameof(OutlineColor), null, null, delegate (GridColumnHeaderCell c, C1Color o, C1Color n) { }, null, false);

        /// <summary>
        /// Identifies the <see cref="OutlineBorderColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutlineBorderColorProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, C1Color>(
            nameof(OutlineBorderColor), null, null, delegate (GridColumnHeaderCell c, C1Color o, C1Color n) { }, null, false);

        /// <summary>
        /// Identifies the <see cref="OutlineBorderWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OutlineBorderWidthProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, double>(
            nameof(OutlineBorderWidth), 0d, null, delegate (GridColumnHeaderCell c, double o, double n) { }, null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsMenuVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsMenuVisibilityProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, GridColumnOptionsMenuVisibility>(
            nameof(OptionsMenuVisibility), GridColumnOptionsMenuVisibility.Auto, null, delegate (GridColumnHeaderCell c, GridColumnOptionsMenuVisibility o, GridColumnOptionsMenuVisibility n) { c.OnOptionsMenuVisibilityChanged(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="IsOptionsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOptionsDropDownOpenProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, bool>(
            nameof(IsOptionsDropDownOpen), false, null, delegate (GridColumnHeaderCell c, bool o, bool n) { c.OnIsOptionsDropDownOpenChanged(); }, null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsDropDownContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsDropDownContentProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, RenderFragment>(
            nameof(OptionsDropDownContent), null, null, delegate (GridColumnHeaderCell c, RenderFragment o, RenderFragment n) { }, null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsIconTemplateProperty = DependencyPropertyEx.Register<GridColumnHeaderCell, RenderFragment<C1Style>>(
            nameof(OptionsIconTemplate), C1IconTemplate.ThreeDotsHorizontal, null, delegate (GridColumnHeaderCell c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { }, null, false);
    }
}
