using System;
using System.Collections.Generic;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The first five members keep the values 0 to 4 of NotifyCollectionChangedAction. Visibility
    /// and Dimension extend that set.
    /// </summary>
    public enum GridControlAdapterNotifyChangeAction : int
    {
        //
        // Summary:
        //     An item was added to the collection.
        Add,
        //
        // Summary:
        //     An item was removed from the collection.
        Remove,
        //
        // Summary:
        //     An item was replaced in the collection.
        Replace,
        //
        // Summary:
        //     An item was moved within the collection.
        Move,
        //
        // Summary:
        //     The contents of the collection changed dramatically.
        Reset,
        Visibility,
        /// <summary>
        /// The edit handler raises this for the edited row once an edit ends.
        /// </summary>
        Dimension,
        /// <summary>
        /// Same as <see cref="Visibility"/>: the visibility of items changed.
        /// </summary>
        Visible = Visibility,
    }

    public enum GridEnterAction : int
    {
        None,
        /// <summary>
        /// Enter moves the cursor to the next visible row below, and leaves the key unhandled at
        /// the last row.
        /// </summary>
        MoveDown,
        /// <summary>
        /// Enter moves the cursor to the next cell of the row, like Tab.
        /// </summary>
        MoveAcross
    }

    /// <summary>
    /// The values are bits: All is 3, so Horizontal and Vertical can be tested separately.
    /// </summary>
    [Flags]
    public enum GridLinesVisibility : int
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        All = Horizontal | Vertical,
        /// <summary>
        /// Same as <see cref="All"/>.
        /// </summary>
        Both = All,
    }

    public enum GridScaleMode : int
    {
        ActualSize,
        PageWidth,
        SinglePage,
        Selection
    }

    public enum GridSelectedState : int
    {
        None,
        Selected,
        /// <summary>
        /// The cell is the cursor cell.
        /// </summary>
        Cursor
    }

    public enum GridTabAction : int
    {
        None,
        /// <summary>
        /// Tab moves to the next cell and wraps to the next row. On the last cell, or on the first
        /// with Shift, the key is left unhandled.
        /// </summary>
        Cycle
    }

    public enum GridUnitType : int
    {
        Absolute,
        Star
    }

    /// <summary>
    /// Describes whether user can zoom in/out using ctrl and mouse wheel
    /// </summary>
    public enum GridZoomMode : int
    {
        /// <summary>
        /// ZoomMode is disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// ZoomMode is enabled
        /// </summary>
        Enabled
    }
}
