using System.Collections.Generic;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The base class for <see cref="C1GridControl.SelectionChanging"/> event args.
    /// </summary>
    public class GridControlSelectionEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The ranges are stored as given, with no copy, and may be null when the selection is
        /// cleared.
        /// </summary>
        internal GridControlSelectionEventArgs(bool cancellable, IReadOnlyList<GridControlRange> ranges) : base(cancellable)
        {
            CellRanges = ranges;
        }

        /// <summary>
        /// The setter is private. MoveSelection stores exactly this list as the new selection.
        /// </summary>
        public IReadOnlyList<GridControlRange> CellRanges { get; private set; }
    }
}
