using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.Blazor.DataFilter;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Provides data for the events of the <see cref="FlexGrid"/> that concern a range of cells.
    /// </summary>
    public class GridCellRangeEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellRangeEventArgs"/> class.
        /// </summary>
        /// <param name="cancellable">Whether the action can be cancelled.</param>
        /// <param name="cellType">The type of the cells.</param>
        /// <param name="range">The range of the cells.</param>
        public GridCellRangeEventArgs(bool cancellable, GridCellType cellType, GridCellRange range)
            : base(cancellable)
        {
            // The range is stored as given, with no check against the grid.
            CellType = cellType;
            CellRange = range;
        }

        /// <summary>
        /// Gets the type of the cells.
        /// </summary>
        public GridCellType CellType { get; }

        /// <summary>
        /// Gets the range of the cells.
        /// </summary>
        public GridCellRange CellRange { get; }
    }

    /// <summary>
    /// Provides data for the editing events of the <see cref="FlexGrid"/>.
    /// </summary>
    public class GridCellEditEventArgs : GridCellRangeEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellEditEventArgs"/> class.
        /// </summary>
        /// <param name="cancellable">Whether the action can be cancelled.</param>
        /// <param name="cellType">The type of the cells.</param>
        /// <param name="range">The range of the edited cells.</param>
        /// <param name="editor">The editor of the cell, if any.</param>
        /// <param name="cancel">Whether the edits are discarded.</param>
        public GridCellEditEventArgs(bool cancellable, GridCellType cellType, GridCellRange range, ComponentBase editor = null, bool cancel = false)
            : base(cancellable, cellType, range)
        {
            // CancelEdits tells whether edits are discarded. It is independent of the Cancel flag
            // inherited for the event itself.
            Editor = editor;
            CancelEdits = cancel;
        }

        /// <summary>
        /// Gets the editor of the cell.
        /// </summary>
        public ComponentBase Editor { get; }

        /// <summary>
        /// Gets whether the edits are discarded.
        /// </summary>
        public bool CancelEdits { get; }
    }

    /// <summary>
    /// Provides data for the tap events of the <see cref="FlexGrid"/>.
    /// </summary>
    public class GridInputEventArgs : GridCellRangeEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridInputEventArgs"/> class.
        /// </summary>
        /// <param name="cancellable">Whether the action can be cancelled.</param>
        /// <param name="cellType">The type of the tapped cells.</param>
        /// <param name="range">The range of the tapped cells.</param>
        /// <param name="e">The pointer event.</param>
        public GridInputEventArgs(bool cancellable, GridCellType cellType, GridCellRange range, C1TappedEventArgs e)
            : base(cancellable, cellType, range)
        {
            // The pointer event is kept so handlers can read its details.
            Event = e;
        }

        /// <summary>
        /// Gets the pointer event.
        /// </summary>
        public C1TappedEventArgs Event { get; }
    }

    /// <summary>
    /// Provides data for the selection events of the <see cref="FlexGrid"/>.
    /// </summary>
    public class GridSelectionEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridSelectionEventArgs"/> class.
        /// </summary>
        /// <param name="cancellable">Whether the change can be cancelled.</param>
        /// <param name="ranges">The selected ranges of cells.</param>
        public GridSelectionEventArgs(bool cancellable, IReadOnlyList<GridCellRange> ranges)
            : base(cancellable)
        {
            // The ranges are stored as given and may be null.
            CellRanges = ranges;
        }

        /// <summary>
        /// Gets the selected ranges of cells.
        /// </summary>
        public IReadOnlyList<GridCellRange> CellRanges { get; }
    }

    /// <summary>
    /// Provides data for the tap of an outline button.
    /// </summary>
    public class GridOutlineEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridOutlineEventArgs"/> class.
        /// </summary>
        /// <param name="level">The outline level.</param>
        public GridOutlineEventArgs(int level)
        {
            // The level is stored as given, with no range check.
            Level = level;
        }

        /// <summary>
        /// Gets the outline level.
        /// </summary>
        public int Level { get; }
    }

    /// <summary>
    /// Provides data for the <see cref="FlexGrid.CreatingSelectionMenu"/> event.
    /// </summary>
    public class GridSelectionMenuEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridSelectionMenuEventArgs"/> class.
        /// </summary>
        /// <param name="menu">The menu being created.</param>
        /// <param name="ranges">The ranges the menu applies to.</param>
        public GridSelectionMenuEventArgs(GridSelectionMenu menu, IReadOnlyList<GridCellRange> ranges)
        {
            // Handlers change the menu through this instance, so items they add or remove appear
            // in the shown menu.
            Menu = menu;
            Ranges = ranges;
        }

        /// <summary>
        /// Gets the menu; handlers can add or remove items.
        /// </summary>
        public GridSelectionMenu Menu { get; }

        /// <summary>
        /// Gets the ranges the menu applies to.
        /// </summary>
        public IReadOnlyList<GridCellRange> Ranges { get; }
    }

    /// <summary>
    /// Provides data for the <see cref="FlexGrid.AutoGeneratingColumn"/> event.
    /// </summary>
    public class GridAutoGeneratingColumnEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridAutoGeneratingColumnEventArgs"/> class.
        /// </summary>
        /// <param name="property">The property the column is generated for.</param>
        /// <param name="column">The generated column.</param>
        public GridAutoGeneratingColumnEventArgs(PropertyInfo property, GridColumn column)
            : base(true)
        {
            // This event is always cancellable. Cancelling skips the column.
            Property = property;
            // The column can be replaced by a handler, and the replacement is the one added to the
            // grid.
            Column = column;
        }

        /// <summary>
        /// Gets the property the column is generated for.
        /// </summary>
        public PropertyInfo Property { get; }

        /// <summary>
        /// Gets or sets the column that will be added to the grid.
        /// </summary>
        public GridColumn Column { get; set; }
    }

    /// <summary>
    /// Provides data for the <see cref="FlexGrid.ColumnOptionsLoading"/> event.
    /// </summary>
    public class GridColumnOptionsLoadingEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnOptionsLoadingEventArgs"/> class.
        /// </summary>
        /// <param name="column">The column whose options menu is loading.</param>
        /// <param name="content">The content of the options menu.</param>
        public GridColumnOptionsLoadingEventArgs(GridColumn column, RenderFragment content)
        {
            Column = column;
            // The content can be replaced by a handler, and the replacement is the one shown.
            Content = content;
        }

        /// <summary>
        /// Gets the column whose options menu is loading.
        /// </summary>
        public GridColumn Column { get; }

        /// <summary>
        /// Gets or sets the content of the options menu.
        /// </summary>
        public RenderFragment Content { get; set; }
    }

    /// <summary>
    /// Describes the filter editor of a column.
    /// </summary>
    public class GridColumnFilterLoadingEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnFilterLoadingEventArgs"/> class.
        /// </summary>
        /// <param name="dataFilterRenderFragment">The fragment that renders the filter editor.</param>
        /// <param name="dataFilter">The rendered data filter, once rendered.</param>
        /// <param name="showApplyButton">Whether to show the apply button.</param>
        /// <param name="showClearButton">Whether to show the clear button.</param>
        public GridColumnFilterLoadingEventArgs(RenderFragment dataFilterRenderFragment, Task<C1DataFilter> dataFilter, bool showApplyButton, bool showClearButton)
        {
            DataFilterRenderFragment = dataFilterRenderFragment;
            // The task completes once the filter editor has rendered, so handlers await it before
            // using the filter.
            DataFilter = dataFilter;
            ShowApplyButton = showApplyButton;
            ShowClearButton = showClearButton;
        }

        /// <summary>
        /// Gets the fragment that renders the filter editor.
        /// </summary>
        public RenderFragment DataFilterRenderFragment { get; }

        /// <summary>
        /// Gets whether to show the apply button.
        /// </summary>
        public bool ShowApplyButton { get; }

        /// <summary>
        /// Gets whether to show the clear button.
        /// </summary>
        public bool ShowClearButton { get; }

        /// <summary>
        /// Gets the data filter, completed when it is rendered.
        /// </summary>
        public Task<C1DataFilter> DataFilter { get; }
    }
}
