using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.Blazor.Menu;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a grid which presents data in rows and columns. Rows and columns can be easily reordered, 
    /// merged, and resized. The rows and columns size can be set manually or automatically 
    /// to fit the content. In addition, rows and columns can be frozen, so they do not 
    /// scroll with the remainder of the data.
    /// </summary>
    public partial class FlexGrid : C1GridControl
    {
        #region ** Fields

        /// <summary>
        /// Static field initializers run in the order they appear in this file, and
        /// TreeIndentProperty reads this field when it is registered further down. If the field
        /// were moved below that registration, the property would be registered with a default of 0
        /// instead of 14. In a partial class, the relative order of initializers in different files
        /// is not defined, so a move into another file has the same risk. The value is in the
        /// grid's own length units, the same units as MinColumnWidth and the other sizes.
        /// </summary>
        private static double DefaultTreeIndent = 14;

        /// <summary>
        /// GroupRowStyleProperty takes this object as its default value while the static fields are
        /// being initialized. It must stay declared above that registration in this file, for the
        /// same ordering reason as DefaultTreeIndent; otherwise the default would be null.
        /// GroupRowStyle is the only style property here whose default is an object rather than
        /// null, so code that reads GroupRowStyle can get a style without anyone setting one.
        /// </summary>
        private static C1Style DEFAULT_GROUP_ROW_STYLE = new C1Style();
        #endregion

        #region ** Dependency properties
        /// <summary>
        /// Identifies the 'SelectionMode' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'SelectionMode' dependency property.</returns>
        public static readonly DependencyProperty SelectionModeProperty = DependencyPropertyEx.Register<FlexGrid, GridSelectionMode>(nameof(SelectionMode), GridSelectionMode.Row, null, (c, o, n) =>
        {
            // SelectionMode has its own handler rather than a plain Refresh, because the existing
            // selection may not fit the new mode. The default is Row.
            c.OnSelectionModeChanged();
        }); 

        /// <summary>
        /// Identifies the 'MouseOverMode' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'MouseOverMode' dependency property.</returns>
        public static readonly DependencyProperty MouseOverModeProperty = DependencyPropertyEx.Register<FlexGrid, GridMouseOverMode>(nameof(MouseOverMode), GridMouseOverMode.Selection, null, (c, o, n) =>
        {
            // MouseOverMode only repaints; no selection or layout state depends on it. The
            // default, Selection, ties hover highlighting to the selection mode.
            c.Refresh();
        });

        /// <summary>
        /// Identifies the 'ItemsSource' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ItemsSource' dependency property.</returns>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyPropertyEx.Register<FlexGrid, IEnumerable>(nameof(ItemsSource), null, (c, o, n) =>
        {
            // ItemsSource and HeadersVisibility are the only properties here that register a
            // handler in the slot every other property leaves null. This handler gets both the old
            // and the new source, so it can still act on the collection being replaced. Either
            // argument may be null, because null is the default and any source can be cleared.
            c.OnItemsSourceChanging(o, n);
        }, (c, o, n) =>
        {
            // The second handler also receives the old and new sources. It is the one registered
            // in the same slot that all other properties here use for their change handler. The
            // new source is typed only as IEnumerable, so it may be a plain sequence without list
            // or change-notification support.
            c.OnItemsSourceChanged(o, n);
        });

        /// <summary>
        /// Identifies the 'AutoGenerateColumns' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AutoGenerateColumns' dependency property.</returns>
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(AutoGenerateColumns), true, null, (c, o, n) =>
        {
            // The default is true, so columns are generated from the items unless the caller turns
            // this off. Turning it off after a source is bound goes through this handler, not
            // through ItemsSource.
            c.OnAutoGenerateColumnsChanged();
        });
        /// <summary>
        /// Identifies the 'ChildItemsPath' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ChildItemsPath' dependency property.</returns>
        public static readonly DependencyProperty ChildItemsPathProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(ChildItemsPath), null, null, (s, o, n) =>
        {
            // The path defaults to null, which means no child items are followed. The handler
            // takes no arguments and reads the new path from the property itself.
            s.OnChildItemsPathChanged();
        });

        /// <summary>
        /// Identifies the 'MinColumnWidth' depdendency property.
        /// </summary>
        /// <returns>The identifier for the 'MinColumnWidth' depdendency property.</returns>
        public static readonly DependencyProperty MinColumnWidthProperty = DependencyPropertyEx.Register<FlexGrid, double>(nameof(MinColumnWidth), 0.0, null, (g, o, n) =>
        {
            // The default of 0 puts no lower limit on column width. MinColumnWidth and
            // MaxColumnWidth are stored separately and nothing here checks that min stays at or
            // below max.
            g.OnMinColumnWidthChanged();
        });

        /// <summary>
        /// Identifies the 'MaxColumnWidth' depdendency property.
        /// </summary>
        /// <returns>The identifier for the 'MaxColumnWidth' depdendency property.</returns>
        public static readonly DependencyProperty MaxColumnWidthProperty = DependencyPropertyEx.Register<FlexGrid, double>(nameof(MaxColumnWidth), double.PositiveInfinity, null, (g, o, n) =>
        {
            // The default is positive infinity, so there is no upper limit on column width until
            // one is set. Any finite value caps it.
            g.OnMaxColumnWidthChanged();
        });

        /// <summary>
        /// Identifies the 'MinRowHeight' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'MinRowHeight' dependency property.</returns>
        public static readonly DependencyProperty MinRowHeightProperty = DependencyPropertyEx.Register<FlexGrid, double>(nameof(MinRowHeight), 0.0, null, (g, o, n) =>
        {
            // This is the row counterpart of MinColumnWidth. Its default of 0 places no lower
            // limit on row height.
            g.OnMinRowHeightChanged();
        });

        /// <summary>
        /// Identifies the 'MaxRowHeight' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'MaxRowHeight' dependency property.</returns>
        public static readonly DependencyProperty MaxRowHeightProperty = DependencyPropertyEx.Register<FlexGrid, double>(nameof(MaxRowHeight), double.PositiveInfinity, null, (g, o, n) =>
        {
            // The default is positive infinity, so row height has no upper limit unless a finite
            // value is set. As with columns, min and max are not checked against each other here.
            g.OnMaxRowHeightChanged();
        });

        /// <summary>
        /// Identifies the <see cref="DefaultColumnWidth"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty DefaultColumnWidthProperty = DependencyPropertyEx.Register<FlexGrid, GridLength>(nameof(DefaultColumnWidth), new GridLength(GridColumn.DEFAULT_COLUMN_WIDTH), null, (s, o, n) =>
        {
            // The default wraps GridColumn.DEFAULT_COLUMN_WIDTH in a GridLength. It is a separate
            // property, so columns that carry their own width are not tied to it by this
            // registration.
            s.OnDefaultColumnWidthChanged();
        });

        /// <summary>
        /// Identifies the <see cref="DefaultRowHeight"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty DefaultRowHeightProperty = DependencyPropertyEx.Register<FlexGrid, GridLength>(nameof(DefaultRowHeight), new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT), null, (s, o, n) =>
        {
            // DefaultColumnHeaderRowHeight and DefaultGroupRowHeight start from the same constant
            // as this property. They are independent properties, so changing DefaultRowHeight
            // leaves header and group rows at their own values.
            s.OnDefaultRowHeightChanged();
        });

        /// <summary>
        /// Identifies the <see cref="DefaultColumnHeaderRowHeight"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty DefaultColumnHeaderRowHeightProperty = DependencyPropertyEx.Register<FlexGrid, GridLength>(nameof(DefaultColumnHeaderRowHeight), new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT), null, (s, o, n) =>
        {
            // This shares its default with DefaultRowHeight but has its own handler. Setting
            // DefaultRowHeight does not resize the column header row.
            s.OnDefaultColumnHeaderRowHeightChanged();
        });

        /// <summary>
        /// Identifies the <see cref="DefaultRowHeaderColumnWidth"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty DefaultRowHeaderColumnWidthProperty = DependencyPropertyEx.Register<FlexGrid, GridLength>(nameof(DefaultRowHeaderColumnWidth), new GridLength(41.0), null, (s, o, n) =>
        {
            // This has its own handler, separate from DefaultColumnWidth, so data columns and the
            // row header column are sized independently.
            s.OnDefaultRowHeaderColumnWidthChanged();
        });

        /// <summary>
        /// Identifies the <see cref="HeadersVisibility"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty HeadersVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridHeadersVisibility>(nameof(HeadersVisibility),
            GridHeadersVisibility.Column, (s, o, n) =>
            {
                // Like ItemsSource, HeadersVisibility has a handler in both slots. This first one
                // takes no arguments, so it works from the grid's state rather than from o and n.
                // The default is column headers only, so row headers start hidden.
                s.OnHeadersVisibilityChanging();
            },
            (s, o, n) =>
            {
                // This is the second of the two HeadersVisibility handlers. Keep the pair together
                // when the property is changed, since layout code may rely on work done in the
                // first.
                s.OnHeadersVisibilityChanged();
            });
        /// <summary>
        /// Identifies the 'ColumnHeaderGridLinesVisibility' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ColumnHeaderGridLinesVisibility' dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderGridLinesVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridLinesVisibility>(nameof(ColumnHeaderGridLinesVisibility),
            GridLinesVisibility.Horizontal, null, (s, o, n) =>
            {
                // All five GridLinesVisibility properties default to Horizontal and only repaint
                // on change. Adding a sixth header area would need its own property and the same
                // Refresh call.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'ColumnFooterGridLinesVisibility' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ColumnFooterGridLinesVisibility' dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterGridLinesVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridLinesVisibility>(nameof(ColumnFooterGridLinesVisibility),
            GridLinesVisibility.Horizontal, null, (s, o, n) =>
            {
                // The footer area has its own grid-line setting, independent of the column header
                // area above.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'RowHeaderGridLinesVisibility' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'RowHeaderGridLinesVisibility' dependency property.</returns>
        public static readonly DependencyProperty RowHeaderGridLinesVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridLinesVisibility>(nameof(RowHeaderGridLinesVisibility),
            GridLinesVisibility.Horizontal, null, (s, o, n) =>
            {
                // The row header area has its own grid-line setting, independent of the column
                // header and footer areas.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'TopLeftHeaderGridLinesVisibility' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'TopLeftHeaderGridLinesVisibility' dependency property.</returns>
        public static readonly DependencyProperty TopLeftHeaderGridLinesVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridLinesVisibility>(nameof(TopLeftHeaderGridLinesVisibility),
            GridLinesVisibility.Horizontal, null, (s, o, n) =>
            {
                // The top-left corner has a separate setting from both the row and column header
                // areas it touches.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'BottomLeftHeaderGridLinesVisibility' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'BottomLeftHeaderGridLinesVisibility' dependency property.</returns>
        public static readonly DependencyProperty BottomLeftHeaderGridLinesVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridLinesVisibility>(nameof(BottomLeftHeaderGridLinesVisibility),
            GridLinesVisibility.Horizontal, null, (s, o, n) =>
            {
                // The bottom-left corner is configured independently of the top-left one.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the 'ColumnHeaderGridLinesBrush' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ColumnHeaderGridLinesBrush' dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderGridLinesBrushProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnHeaderGridLinesBrush),
            null, null, (s, o, n) =>
            {
                // All grid-line brushes default to null and only repaint. A null brush leaves the
                // line color to whatever the rendering code applies when no brush is given.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'ColumnFooterGridLinesBrush' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ColumnFooterGridLinesBrush' dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterGridLinesBrushProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnFooterGridLinesBrush),
            null, null, (s, o, n) =>
            {
                // The footer grid-line brush is independent of the column header brush.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'RowHeaderGridLinesBrush' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'RowHeaderGridLinesBrush' dependency property.</returns>
        public static readonly DependencyProperty RowHeaderGridLinesBrushProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowHeaderGridLinesBrush),
            null, null, (s, o, n) =>
            {
                // The row header grid-line brush is independent of the brushes for the other
                // header areas.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'TopLeftHeaderGridLinesBrush' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'TopLeftHeaderGridLinesBrush' dependency property.</returns>
        public static readonly DependencyProperty TopLeftHeaderGridLinesBrushProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(TopLeftHeaderGridLinesBrush),
            null, null, (s, o, n) =>
            {
                // The top-left corner's grid-line brush is set on its own.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'BottomLeftHeaderGridLinesBrush' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'BottomLeftHeaderGridLinesBrush' dependency property.</returns>
        public static readonly DependencyProperty BottomLeftHeaderGridLinesBrushProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(BottomLeftHeaderGridLinesBrush),
            null, null, (s, o, n) =>
            {
                // The bottom-left corner's grid-line brush is set on its own.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the "ColumnHeaderStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(ColumnHeaderStyle),
            null, null, (s, o, n) =>
            {
                // Each header area's style has a dedicated handler rather than a plain Refresh.
                // Keep the handler per area when adding areas, so a change in one area does not
                // re-apply the styles of the others.
                s.OnColumnHeaderStyleChanged();
            });

        /// <summary>
        /// Identifies the "ColumnFooterStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(ColumnFooterStyle),
            null, null, (s, o, n) =>
            {
                // The column footer style defaults to null and is handled separately from the
                // column header style.
                s.OnColumnFooterStyleChanged();
            });

        /// <summary>
        /// Identifies the "RowHeaderStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(RowHeaderStyle), 
            null, null, (s, o, n) =>
            {
                // The row header style defaults to null and has its own handler.
                s.OnRowHeaderStyleChanged();
            });

        /// <summary>
        /// Identifies the "TopLeftHeaderStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="TopLeftHeaderStyle"/> dependency property.</returns>
        public static readonly DependencyProperty TopLeftHeaderStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(TopLeftHeaderStyle),
            null, null, (s, o, n) =>
            {
                // The top-left corner style has its own handler, separate from the row and column
                // header styles.
                s.OnTopLeftHeaderStyleChanged();
            });

        /// <summary>
        /// Identifies the "BottomLeftHeaderStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="BottomLeftHeaderStyle"/> dependency property.</returns>
        public static readonly DependencyProperty BottomLeftHeaderStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(BottomLeftHeaderStyle),
            null, null, (s, o, n) =>
            {
                // The bottom-left corner style has its own handler, separate from the top-left
                // one.
                s.OnBottomLeftHeaderStyleChanged();
            });

        /// <summary>
        /// Identifies the "ColumnHeaderSelectedStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderSelectedStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderSelectedStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(ColumnHeaderSelectedStyle),
            null, null, (s, o, n) =>
            {
                // The selected-state style for column headers is a separate property from
                // ColumnHeaderStyle, so each can be set without the other.
                s.OnColumnHeaderSelectedStyleChanged();
            });

        /// <summary>
        /// Identifies the "ColumnFooterSelectedStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterSelectedStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterSelectedStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(ColumnFooterSelectedStyle),
            null, null, (s, o, n) =>
            {
                // The selected-state style for column footers is kept apart from
                // ColumnFooterStyle.
                s.OnColumnFooterSelectedStyleChanged();
            });
        /// <summary>
        /// Identifies the "RowHeaderSelectedStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderSelectedStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderSelectedStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(RowHeaderSelectedStyle),
            null, null, (s, o, n) =>
            {
                // The selected-state style for row headers is kept apart from RowHeaderStyle.
                s.OnRowHeaderSelectedStyleChanged();
            });

        /// <summary>
        /// Identifies the 'AllowResizing' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowResizing' dependency property.</returns>
        public static readonly DependencyProperty AllowResizingProperty = DependencyPropertyEx.Register<FlexGrid, GridAllowResizing>(nameof(AllowResizing),
            GridAllowResizing.Columns, null, (g, o, n) =>
            {
            });

        /// <summary>
        /// Identifies the 'AllowDragging' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowDragging' dependency property.</returns>
        public static readonly DependencyProperty AllowDraggingProperty = DependencyPropertyEx.Register<FlexGrid, GridAllowDragging>(nameof(AllowDragging),
            GridAllowDragging.Columns, null, (s, o, n) =>
            {
                // The default allows dragging columns only. A change only repaints, so a drag
                // already in progress is not cancelled by this handler.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the 'AllowMerging' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowMerging' dependency property.</returns>
        public static readonly DependencyProperty AllowMergingProperty = DependencyPropertyEx.Register<FlexGrid, GridAllowMerging>(nameof(AllowMerging),
            GridAllowMerging.None, null, (s, o, n) =>
            {
                // The default is None, so no cells merge until this is set. It has its own handler
                // because merging changes cell spans, not just appearance.
                s.OnAllowMergingChanged();
            });

        /// <summary>
        /// Identifies the 'AutoSizeMode' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AutoSizeMode' dependency property.</returns>
        public static readonly DependencyProperty AutoSizeModeProperty = DependencyPropertyEx.Register<FlexGrid, GridAutoSizeMode>(nameof(AutoSizeMode),
            GridAutoSizeMode.Both, null, (s, o, n) =>
            {
                // The default is Both. A change goes through its own handler, since it affects how
                // sizes are computed and not just how they are drawn.
                s.OnAutoSizeModeChanged();
            });

        /// <summary>
        /// Identifies the 'FrozenRows' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'FrozenRows' dependency property.</returns>
        public static readonly DependencyProperty FrozenRowsProperty = DependencyPropertyEx.Register<FlexGrid, int>(nameof(FrozenRows),
            0, null, (s, o, n) =>
            {
                // The default of 0 freezes no rows. Nothing here limits the count to the number of
                // rows in the grid.
                s.OnFrozenRowsChanged();
            });

        /// <summary>
        /// Identifies the 'FrozenBottomRows' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'FrozenBottomRows' dependency property.</returns>
        public static readonly DependencyProperty FrozenBottomRowsProperty = DependencyPropertyEx.Register<FlexGrid, int>(nameof(FrozenBottomRows),
            0, null, (s, o, n) =>
            {
                // This is counted from the bottom, separately from FrozenRows. Its default of 0
                // freezes nothing.
                s.OnFrozenBottomRowsChanged();
            });

        /// <summary>
        /// Identifies the 'FrozenColumns' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'FrozenColumns' dependency property.</returns>
        public static readonly DependencyProperty FrozenColumnsProperty = DependencyPropertyEx.Register<FlexGrid, int>(nameof(FrozenColumns),
            0, null, (s, o, n) =>
            {
                // The default of 0 freezes no columns. Like the row counts, this value is not
                // range-checked here.
                s.OnFrozenColumnsChanged();
            });
        /// <summary>
        /// Identifies the 'ColumnOptionsMenuVisibility' dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="ColumnOptionsMenuVisibilityProperty"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty ColumnOptionsMenuVisibilityProperty = DependencyPropertyEx.Register<FlexGrid, GridColumnOptionsMenuVisibility?>(nameof(ColumnOptionsMenuVisibility),
            null, null, (s, o, n) =>
            {
                // The property is nullable and defaults to null, a value that matches none of the
                // enum's members. Code that reads it must handle null separately from every real
                // visibility setting.
                s.OnColumnOptionsMenuVisibilityChanged();
            });

        /// <summary>
        /// Identifies the <see cref="GroupHeaderConverter"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupHeaderConverter"/> dependency property.</returns>
        public static readonly DependencyProperty GroupHeaderConverterProperty = DependencyPropertyEx.Register<FlexGrid, IValueConverter>(nameof(GroupHeaderConverter), null, null, (s, o, n) =>
        {
            // GroupHeaderConverter and GroupHeaderFormat both only repaint, so neither one
            // regroups the data when it changes. The converter defaults to null, and then only the
            // format string shapes the header.
            s.Refresh();
        });

        /// <summary>
        /// Identifies the <see cref="GroupHeaderFormat"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupHeaderFormat"/> dependency property.</returns>
        public static readonly DependencyProperty GroupHeaderFormatProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(GroupHeaderFormat), 
            "{value} ({count:n0} items)", null, (s, o, n) =>
        {
            // The placeholders are named, not positional. The text is therefore not a
            // string.Format pattern and would throw if passed to string.Format as it stands. The
            // n0 after the colon is the standard .NET numeric specifier for digit grouping with no
            // decimals. Changing the format only triggers a repaint; no grouping is redone.
            s.Refresh();
        });

        /// <summary>
        /// Identifies the 'IsReadOnly' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'IsReadOnly' dependency property.</returns>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(IsReadOnly), 
            false, null, (s, o, n) =>
            {
                // IsReadOnly has a real handler. AllowSorting, AllowFiltering, AllowGrouping and
                // AllowDeleting register empty ones, so changing those triggers no work at the
                // moment of the change.
                s.OnIsReadOnlyChanged();
            });

        /// <summary>
        /// Identifies the 'AllowSorting' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowSorting' dependency property.</returns>
        public static readonly DependencyProperty AllowSortingProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(AllowSorting),
            true, null, (s, o, n) =>
            {
            });

        /// <summary>
        /// Identifies the 'AllowFiltering' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowFiltering' dependency property.</returns>
        public static readonly DependencyProperty AllowFilteringProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(AllowFiltering),
            true, null, (s, o, n) =>
            {
            });

        /// <summary>
        /// Identifies the 'AllowGrouping' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowGrouping' dependency property.</returns>
        public static readonly DependencyProperty AllowGroupingProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(AllowGrouping),
            true, null, (s, o, n) =>
            {
            });

        /// <summary>
        /// Identifies the 'AllowDeleting' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'AllowDeleting' dependency property.</returns>
        public static readonly DependencyProperty AllowDeletingProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(AllowDeleting),
            true, null, (s, o, n) =>
            {
            });
        /// <summary>
        /// Identifies the 'ShowSort' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ShowSort' dependency property.</returns>
        public static readonly DependencyProperty ShowSortProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowSort),
            true, null, (s, o, n) =>
            {
                // This only repaints. Whether sorting is allowed at all is governed by
                // AllowSorting, not by this property.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the 'ShowFilter' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'ShowFilter' dependency property.</returns>
        public static readonly DependencyProperty ShowFilterProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowFilter),
            true, null, (s, o, n) =>
            {
                // This only repaints. Whether filtering is allowed is a separate setting,
                // AllowFiltering.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the 'TreeIndent' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'TreeIndent' dependency property.</returns>
        public static readonly DependencyProperty TreeIndentProperty = DependencyPropertyEx.Register<FlexGrid, double>(nameof(TreeIndent), DefaultTreeIndent, null, (g, o, n) =>
        {
            // The default comes from DefaultTreeIndent, which is read once when this property is
            // registered. Changing that field later does not change this default.
            g.OnTreeIndentChanged();
        });

        /// <summary>
        /// Identifies the 'TreeColumnIndex' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'TreeColumnIndex' dependency property.</returns>
        public static readonly DependencyProperty TreeColumnIndexProperty = DependencyPropertyEx.Register<FlexGrid, int>(nameof(TreeColumnIndex), 0, null, (g, o, n) =>
        {
            // The default of 0 puts the tree lines in the first column. The index is not
            // range-checked here against the column count.
            g.OnTreeColumnIndexChanged();
        });

        /// <summary>
        /// Identifies the 'TreeExpandMode' dependency property.
        /// </summary>
        /// <returns>The identifier for the 'TreeExpandMode' dependency property.</returns>
        public static readonly DependencyProperty TreeExpandModeProperty = DependencyPropertyEx.Register<FlexGrid, GridTreeExpandMode>(nameof(TreeExpandMode), 
            GridTreeExpandMode.OnDemand, null, (g, o, n) =>
            {
                // The default is OnDemand. This has its own handler, since a different mode can
                // change which child rows exist, not just how they look.
                g.OnTreeExpandModeChanged();
            });


        /// <summary>
        /// Identifies the <see cref="RowBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowBackground"/> dependency property.</returns>
        public static readonly DependencyProperty RowBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowBackground), 
            null, null, (s, o, n) =>
            {
                // All row and header color properties default to null, which leaves the style or
                // theme in effect. Each one has its own handler instead of a shared one.
                s.OnRowBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowForeground"/> dependency property.</returns>
        public static readonly DependencyProperty RowForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowForeground), 
            null, null, (s, o, n) =>
            {
                // The foreground counterpart of RowBackground; it defaults to null.
                s.OnRowForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderBackground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnHeaderBackground), 
            null, null, (s, o, n) =>
            {
                // The column header background is set independently of ColumnHeaderStyle. How the
                // two combine is decided by this handler, not by the registration.
                s.OnColumnHeaderBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderForeground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnHeaderForeground), 
            null, null, (s, o, n) =>
                {
                    // The foreground counterpart of ColumnHeaderBackground.
                    s.OnColumnHeaderForegroundChanged();
                });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderFontSize"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderFontSize"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderFontSizeProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontSize?>(nameof(ColumnHeaderFontSize), 
            null, null, (s, o, n) =>
            {
                // All four column header font properties route to this one handler. A new font
                // property for this area should call the same handler rather than add its own.
                s.OnColumnHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderFontFamily"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderFontFamily"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderFontFamilyProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(ColumnHeaderFontFamily), 
            null, null, (s, o, n) =>
            {
                // A null family is the default and leaves the family to the style in effect.
                s.OnColumnHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderFontWeight"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderFontWeight"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderFontWeightProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontWeight?>(nameof(ColumnHeaderFontWeight), 
            null, null, (s, o, n) =>
            {
                // The weight is nullable, and null is the default, meaning the weight is not set.
                s.OnColumnHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnHeaderFontStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderFontStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderFontStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontStyle?>(nameof(ColumnHeaderFontStyle), 
            null, null, (s, o, n) =>
            {
                // The style is nullable, and null is the default, meaning the style is not set.
                s.OnColumnHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterBackground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnFooterBackground), 
            null, null, (s, o, n) =>
            {
                // The column footer colors have handlers separate from the column header ones.
                s.OnColumnFooterBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterForeground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnFooterForeground), 
            null, null, (s, o, n) =>
                {
                    // The foreground counterpart of ColumnFooterBackground.
                    s.OnColumnFooterForegroundChanged();
                });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterFontSize"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterFontSize"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterFontSizeProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontSize?>(nameof(ColumnFooterFontSize), 
            null, null, (s, o, n) =>
            {
                // All four column footer font properties share this handler, in the same way as
                // the column header fonts.
                s.OnColumnFooterFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterFontFamily"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterFontFamily"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterFontFamilyProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(ColumnFooterFontFamily), 
            null, null, (s, o, n) =>
            {
                // A null family is the default and leaves the family to the style in effect.
                s.OnColumnFooterFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterFontWeight"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterFontWeight"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterFontWeightProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontWeight?>(nameof(ColumnFooterFontWeight), 
            null, null, (s, o, n) =>
            {
                // A null weight is the default, meaning no weight is set.
                s.OnColumnFooterFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ColumnFooterFontStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterFontStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterFontStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontStyle?>(nameof(ColumnFooterFontStyle), 
            null, null, (s, o, n) =>
            {
                // A null style is the default, meaning no font style is set.
                s.OnColumnFooterFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderBackground"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowHeaderBackground), 
            null, null, (s, o, n) =>
            {
                // The row header colors have their own handlers, separate from the row colors.
                s.OnRowHeaderBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderForeground"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowHeaderForeground), 
            null, null, (s, o, n) =>
                {
                    // The foreground counterpart of RowHeaderBackground.
                    s.OnRowHeaderForegroundChanged();
                });

        /// <summary>
        /// Identifies the <see cref="RowHeaderFontSize"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderFontSize"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderFontSizeProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontSize?>(nameof(RowHeaderFontSize), 
            null, null, (s, o, n) =>
            {
                // All four row header font properties share this handler.
                s.OnRowHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderFontFamily"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderFontFamily"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderFontFamilyProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(RowHeaderFontFamily),
            null, null, (s, o, n) =>
            {
                // A null family is the default for the row header font.
                s.OnRowHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderFontWeight"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderFontWeight"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderFontWeightProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontWeight?>(nameof(RowHeaderFontWeight), 
            null, null, (s, o, n) =>
            {
                // A null weight is the default for the row header font.
                s.OnRowHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderFontStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderFontStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderFontStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontStyle?>(nameof(RowHeaderFontStyle), 
            null, null, (s, o, n) =>
            {
                // A null style is the default for the row header font.
                s.OnRowHeaderFontChanged();
            });

        /// <summary>
        /// Identifies the <see cref="TopLeftHeaderBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="TopLeftHeaderBackground"/> dependency property.</returns>
        public static readonly DependencyProperty TopLeftHeaderBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(TopLeftHeaderBackground), 
            null, null, (s, o, n) =>
            {
                // The corner areas have only background and foreground properties; unlike the
                // header areas, they have no font properties.
                s.OnTopLeftHeaderBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="TopLeftHeaderForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="TopLeftHeaderForeground"/> dependency property.</returns>
        public static readonly DependencyProperty TopLeftHeaderForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(TopLeftHeaderForeground), 
            null, null, (s, o, n) =>
            {
                // The foreground counterpart of TopLeftHeaderBackground.
                s.OnTopLeftHeaderForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="BottomLeftHeaderBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="BottomLeftHeaderBackground"/> dependency property.</returns>
        public static readonly DependencyProperty BottomLeftHeaderBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(BottomLeftHeaderBackground), 
            null, null, (s, o, n) =>
            {
                // The bottom-left corner's colors are independent of the top-left corner's.
                s.OnBottomLeftHeaderBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="BottomLeftHeaderForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="BottomLeftHeaderForeground"/> dependency property.</returns>
        public static readonly DependencyProperty BottomLeftHeaderForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(BottomLeftHeaderForeground), 
            null, null, (s, o, n) =>
            {
                // The foreground counterpart of BottomLeftHeaderBackground.
                s.OnBottomLeftHeaderForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="AlternatingRowBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="AlternatingRowBackground"/> dependency property.</returns>
        public static readonly DependencyProperty AlternatingRowBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(AlternatingRowBackground), 
            null, null, (s, o, n) =>
            {
                // With the default of null, alternating rows are not colored differently from
                // other rows by this property.
                s.OnAlternatingRowBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="AlternatingRowForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="AlternatingRowForeground"/> dependency property.</returns>
        public static readonly DependencyProperty AlternatingRowForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(AlternatingRowForeground), 
            null, null, (s, o, n) =>
            {
                // The foreground for alternating rows, separate from RowForeground.
                s.OnAlternatingRowForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowBackground"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(GroupRowBackground), 
            null, null, (s, o, n) =>
            {
                // The group row background, applied alongside GroupRowStyle.
                s.OnGroupRowBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowForeground"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(GroupRowForeground), 
            null, null, (s, o, n) =>
            {
                // The group row foreground, separate from the row foreground.
                s.OnGroupRowForegroundChanged();
            });

        /// <summary>
        /// Identifies the "NewRowBackground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowBackground"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(NewRowBackground),
            null, null, (s, o, n) =>
            {
                // The new-row background only matters when NewRowPosition is not None, which is
                // its default.
                s.OnNewRowBackgroundChanged();
            });

        /// <summary>
        /// Identifies the "NewRowForeground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowForeground"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(NewRowForeground),
            null, null, (s, o, n) =>
            {
                // The new-row foreground only matters when NewRowPosition is not None.
                s.OnNewRowForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="SelectionBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SelectionBackground"/> dependency property.</returns>
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(SelectionBackground), 
            null,  null, (s, o, n) =>
            {
                // The selection background, separate from the cursor colors below.
                s.OnSelectionBackgroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="SelectionForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SelectionForeground"/> dependency property.</returns>
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(SelectionForeground), 
            null, null, (s, o, n) =>
            {
                // The selection foreground, separate from the cursor colors.
                s.OnSelectionForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="CursorBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="CursorBackground"/> dependency property.</returns>
        public static readonly DependencyProperty CursorBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(CursorBackground), 
            null, null, (g, o, n) =>
                {
                    // The cursor colors are separate properties from the selection colors, each
                    // with its own handler. EditorBackground and EditorForeground, by contrast,
                    // register empty handlers.
                    g.OnCursorBackgroundChanged();
                });

        /// <summary>
        /// Identifies the <see cref="CursorForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="CursorForeground"/> dependency property.</returns>
        public static readonly DependencyProperty CursorForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(CursorForeground), 
            null, null, (g, o, n) =>
                {
                    // The foreground counterpart of CursorBackground.
                    g.OnCursorForegroundChanged();
                });

        /// <summary>
        /// Identifies the <see cref="EditorBackground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="EditorBackground"/> dependency property.</returns>
        public static readonly DependencyProperty EditorBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(EditorBackground), 
            null, null, (g, o, n) =>
                {
                });

        /// <summary>
        /// Identifies the <see cref="EditorForeground"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="EditorForeground"/> dependency property.</returns>
        public static readonly DependencyProperty EditorForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(EditorForeground), 
            null, null, (g, o, n) =>
                {
                });

        /// <summary>
        /// Identifies the "RowHeaderSelectedBackground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderSelectedBackground"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderSelectedBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowHeaderSelectedBackground),
            null, null, (s, o, n) =>
            {
                // The selected-state header and footer colors parallel the selected-state styles
                // declared earlier. Each has its own handler.
                s.OnRowHeaderSelectedBackgroundChanged();
            });

        /// <summary>
        /// Identifies the "ColumnHeaderSelectedBackground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderSelectedBackground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderSelectedBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnHeaderSelectedBackground),
            null, null, (s, o, n) =>
            {
                // The selected-state background for column headers.
                s.OnColumnHeaderSelectedBackgroundChanged();
            });

        /// <summary>
        /// Identifies the "ColumnFooterSelectedBackground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterSelectedBackground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterSelectedBackgroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnFooterSelectedBackground),
            null, null, (s, o, n) =>
            {
                // The selected-state background for column footers.
                s.OnColumnFooterSelectedBackgroundChanged();
            });

        /// <summary>
        /// Identifies the "RowHeaderSelectedForeground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderSelectedForeground"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderSelectedForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(RowHeaderSelectedForeground),
            null, null, (s, o, n) =>
            {
                // The selected-state foreground for row headers.
                s.OnRowHeaderSelectedForegroundChanged();
            }); 

        /// <summary>
        /// Identifies the "ColumnHeaderSelectedForeground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnHeaderSelectedForeground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnHeaderSelectedForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnHeaderSelectedForeground),
            null, null, (s, o, n) =>
            {
                // The selected-state foreground for column headers.
                s.OnColumnHeaderSelectedForegroundChanged();
            });

        /// <summary>
        /// Identifies the "ColumnFooterSelectedForeground" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnFooterSelectedForeground"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnFooterSelectedForegroundProperty = DependencyPropertyEx.Register<FlexGrid, C1Color>(nameof(ColumnFooterSelectedForeground),
            null, null, (s, o, n) =>
            {
                // The selected-state foreground for column footers.
                s.OnColumnFooterSelectedForegroundChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(RowStyle),
            null, null, (s, o, n) =>
                {
                    // The row style defaults to null. Its handler is separate from those for the
                    // row color properties above.
                    s.OnRowStyleChanged();
                });

        /// <summary>
        /// Identifies the <see cref="AlternatingRowStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="AlternatingRowStyle"/> dependency property.</returns>
        public static readonly DependencyProperty AlternatingRowStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(AlternatingRowStyle),
            null, null, (s, o, n) =>
            {
                // The alternating row style has a handler separate from AlternatingRowBackground
                // and AlternatingRowForeground.
                s.OnAlternatingRowStyleChanged();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowStyle"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(GroupRowStyle),
            DEFAULT_GROUP_ROW_STYLE, null, (s, o, n) =>
            {
                // Setting this to null replaces the shared default object with no style at all.
                // The default is not restored automatically.
                s.OnGroupRowStyleChanged();
            });

        /// <summary>
        /// Identifies the "NewRowStyle" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowStyle"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(NewRowStyle),
            null, null, (s, o, n) =>
            {
                // The new-row style, like the new-row colors, only matters when NewRowPosition is
                // not None.
                s.OnNewRowStyleChanged();
            });

        /// <summary>
        /// Identifies the "ShowErrors" dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ShowErrors"/> dependency property.</returns>
        public static readonly DependencyProperty ShowErrorsProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowErrors),
            true, null, (s, o, n) =>
            {
                // This only repaints. It is enabled by default, so errors are shown unless it is
                // turned off.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="ErrorStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ErrorStyle"/> dependency property.</returns>
        public static readonly DependencyProperty ErrorStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(ErrorStyle),
            null, null, (s, o, n) =>
            {
                // The cell, row and row header error styles each have their own handler.
                s.OnErrorStyleChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowErrorStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowErrorStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowErrorStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(RowErrorStyle),
            null, null, (s, o, n) =>
            {
                // The row-level error style, separate from the cell-level ErrorStyle.
                s.OnRowErrorStyleChanged();
            });

        /// <summary>
        /// Identifies the <see cref="RowHeaderErrorStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="RowHeaderErrorStyle"/> dependency property.</returns>
        public static readonly DependencyProperty RowHeaderErrorStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1Style>(nameof(RowHeaderErrorStyle),
            null, null, (s, o, n) =>
            {
                // The error style for the row header area.
                s.OnRowHeaderErrorStyleChanged();
            });

        /// <summary>
        /// Identifies the <see cref="ErrorIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ErrorIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty ErrorIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(ErrorIconTemplate),
            C1IconTemplate.AlertCircle, null, (s, o, n) =>
            {
                // Unlike the sort icons, the error icon has a non-null default template. Setting
                // it to null changes what is drawn on the next repaint.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the <see cref="GroupRowFontSize"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowFontSize"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowFontSizeProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontSize?>(nameof(GroupRowFontSize),
            null, null, (s, o, n) =>
            {
                // Group row font properties only repaint. They do not share a dedicated handler
                // the way the header font properties do.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowFontFamily"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowFontFamily"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowFontFamilyProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(GroupRowFontFamily),
            null, null, (s, o, n) =>
            {
                // A null family is the default for group rows.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowFontWeight"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowFontWeight"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowFontWeightProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontWeight?>(nameof(GroupRowFontWeight),
            null, null, (s, o, n) =>
            {
                // A null weight is the default for group rows.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="GroupRowFontStyle"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowFontStyle"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowFontStyleProperty = DependencyPropertyEx.Register<FlexGrid, C1StyleFontStyle?>(nameof(GroupRowFontStyle),
            null, null, (s, o, n) =>
            {
                // A null style is the default for group rows.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="DefaultGroupRowHeight"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty DefaultGroupRowHeightProperty = DependencyPropertyEx.Register<FlexGrid, GridLength>(nameof(DefaultGroupRowHeight), new GridLength(GridControlAdapter.DEFAULT_ROW_HEIGHT), null, (s, o, n) =>
        {
            // This starts at the same value as DefaultRowHeight but is changed independently of
            // it.
            s.OnDefaultGroupRowHeightChanged();
        });

        /// <summary>
        /// Identifies the <see cref="ShowOutlineBar"/> dependency property.
        /// </summary>
        /// <returns></returns>
        public static readonly DependencyProperty ShowOutlineBarProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowOutlineBar),
            false, null, (s, o, n) =>
            {
                // The outline bar is off by default, and toggling it only repaints.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the <see cref="GroupRowPosition"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupRowPosition"/> dependency property.</returns>
        public static readonly DependencyProperty GroupRowPositionProperty = DependencyPropertyEx.Register<FlexGrid, GridGroupRowPosition>(nameof(GroupRowPosition),
            GridGroupRowPosition.AboveData, null, (s, o, n) =>
            {
                // The default places group rows above their data rows. A change goes through its
                // own handler because row order changes.
                s.OnGroupRowPositionChanged();
            });

        /// <summary>
        /// Identifies the <see cref="GroupSummariesPosition"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupSummariesPosition"/> dependency property.</returns>
        public static readonly DependencyProperty GroupSummariesPositionProperty = DependencyPropertyEx.Register<FlexGrid, GridGroupSummariesPosition>(nameof(GroupSummariesPosition),
            GridGroupSummariesPosition.Group, null, (s, o, n) =>
            {
                // The default shows summaries at group level. This has its own handler.
                s.OnGroupSummariesPositionChanged();
            });

        /// <summary>
        /// Identifies the <see cref="NewRowPosition"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowPosition"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowPositionProperty = DependencyPropertyEx.Register<FlexGrid, GridNewRowPosition>(nameof(NewRowPosition),
            GridNewRowPosition.None, null, (s, o, n) =>
            {
                // The default is None, so no new row is shown. The new-row colors, style and
                // placeholder have no effect until this changes.
                s.OnNewRowPositionChanged();
            });

        /// <summary>
        /// Identifies the <see cref="NewRowPlaceholder"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowPlaceholder"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowPlaceholderProperty = DependencyPropertyEx.Register<FlexGrid, string>(nameof(NewRowPlaceholder),
            null, null, (s, o, n) =>
            {
                // The placeholder defaults to null and only matters when a new row is shown.
                s.OnNewRowPlaceholderChanged();
            });

        /// <summary>
        /// Identifies the <see cref="SortAscendingIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SortAscendingIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty SortAscendingIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(SortAscendingIconTemplate),
            null, null, (s, o, n) =>
            {
                // All three sort icon templates default to null, unlike the other icon templates
                // here, which default to C1IconTemplate members.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="SortDescendingIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SortDescendingIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty SortDescendingIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(SortDescendingIconTemplate),
            null, null, (s, o, n) =>
            {
                // The descending-sort icon also defaults to null.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="SortIndeterminateIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SortIndeterminateIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty SortIndeterminateIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(SortIndeterminateIconTemplate),
            null, null, (s, o, n) =>
            {
                // The indeterminate-sort icon also defaults to null.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="SortIconPosition"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SortIconPosition"/> dependency property.</returns>
        public static readonly DependencyProperty SortIconPositionProperty = DependencyPropertyEx.Register<FlexGrid, GridSortIconPosition>(nameof(SortIconPosition),
            GridSortIconPosition.Inline, null, (s, o, n) =>
            {
                // The default puts the sort icon inline. A change only repaints.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="GroupExpandedIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupExpandedIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty GroupExpandedIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(GroupExpandedIconTemplate),
            C1IconTemplate.ChevronDown, null, (s, o, n) =>
            {
                // The expanded-group icon defaults to a template. The collapsed-group icon below
                // defaults to null.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="GroupCollapsedIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="GroupCollapsedIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty GroupCollapsedIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(GroupCollapsedIconTemplate),
            null, null, (s, o, n) =>
            {
                // The collapsed-group icon defaults to null, unlike the expanded-group icon above.
                s.Refresh();
            });

        /// <summary>
        /// Identifies the <see cref="EditIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="EditIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty EditIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(EditIconTemplate),
            C1IconTemplate.Edit, null, (s, o, n) =>
            {
                // The edit icon defaults to C1IconTemplate.Edit, and a change only repaints.
                s.Refresh();
            });
        /// <summary>
        /// Identifies the <see cref="NewRowIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="NewRowIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty NewRowIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(NewRowIconTemplate),
            C1IconTemplate.Asterisk, null, (s, o, n) =>
               {
                   // The new-row icon only appears when a new row is shown.
                   s.Refresh();
               });

        /// <summary>
        /// Identifies the <see cref="FilterIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="FilterIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty FilterIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(FilterIconTemplate),
            C1IconTemplate.Funnel, null, (s, o, n) =>
               {
                   // The filter icon defaults to C1IconTemplate.Funnel and is independent of
                   // ShowFilter.
                   s.Refresh();
               });

        /// <summary>
        /// Identifies the <see cref="ColumnOptionsIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ColumnOptionsIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty ColumnOptionsIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(ColumnOptionsIconTemplate),
            C1IconTemplate.ThreeDotsHorizontal, null, (s, o, n) =>
                {
                    // The column options icon is separate from ColumnOptionsMenuVisibility.
                    s.Refresh();
                });

        /// <summary>
        /// Identifies the <see cref="SummaryIconTemplate"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SummaryIconTemplate"/> dependency property.</returns>
        public static readonly DependencyProperty SummaryIconTemplateProperty = DependencyPropertyEx.Register<FlexGrid, RenderFragment<C1Style>>(nameof(SummaryIconTemplate),
            C1IconTemplate.Function, null, (s, o, n) =>
                {
                    // The summary icon defaults to C1IconTemplate.Function, and a change only
                    // repaints.
                    s.Refresh();
                });
        /// <summary>
        /// Identifies the <see cref="ShowSelectionMenu"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ShowSelectionMenu"/> dependency property.</returns>
        public static readonly DependencyProperty ShowSelectionMenuProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowSelectionMenu), 
            true, null, (s, o, n) =>
                {
                });

        /// <summary>
        /// Identifies the <see cref="ShowDesignTimeData"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="ShowDesignTimeData"/> dependency property.</returns>
        public static readonly DependencyProperty ShowDesignTimeDataProperty = DependencyPropertyEx.Register<FlexGrid, bool>(nameof(ShowDesignTimeData),
            true, null, (s, o, n) =>
            {
            });

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SelectedItem"/> dependency property.</returns>
        public static readonly DependencyProperty SelectedItemProperty = DependencyPropertyEx.Register<FlexGrid, object>(nameof(SelectedItem),
            null, null, (s, o, n) =>
            {
                // This must stay ahead of the InvokeAsync call below. Swapping the two would let
                // event handlers observe the grid before it has reacted to the new item.
                s.OnSelectedItemChanged();
                // The grid's own state is updated on the line above before subscribers are told,
                // so a handler that reads back from the grid sees the new selection. The new value
                // n is passed, not the old one. The result of InvokeAsync is not awaited, so
                // asynchronous work in a handler can still be running after this callback and the
                // property write have returned. An exception it raises later does not surface
                // here. The SelectedItem / SelectedItemChanged name pair follows the Blazor
                // convention that @bind-SelectedItem relies on.
                s.SelectedItemChanged.InvokeAsync(n);
            }, null, true);

        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        /// <returns>The identifier for the <see cref="SelectedIndex"/> dependency property.</returns>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyPropertyEx.Register<FlexGrid, int>(nameof(SelectedIndex),
            -1, null, (s, o, n) =>
            {
                // The default of -1 lies outside any valid row index and matches the null default
                // of SelectedItem. Code that reads SelectedIndex has to treat a negative value as
                // "no index" rather than index into rows with it.
                s.OnSelectedIndexChanged();
                // This is the same order as for SelectedItem: internal state first, then the
                // notification with the new index. The notification is not awaited. SelectedItem
                // and SelectedIndex each raise their own event from their own callback. If a
                // selection change sets both properties, subscribers can see two notifications,
                // and between them one of the two values may still be the old one.
                s.SelectedIndexChanged.InvokeAsync(n);
            }, null, true);
        #endregion
    }
}
