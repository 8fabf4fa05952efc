using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The base class for grid edit event args.
    /// </summary>
    public class GridControlEditEventArgs : GridControlRangeEventArgs
    {
        /// <summary>
        /// Editor defaults to null and CancelEdits to false. CancelEdits is fixed here, while
        /// Editor can still be replaced internally.
        /// </summary>
        internal GridControlEditEventArgs(bool cancellable, GridControlRange range, ComponentBase editor = null, bool cancelEdits = false) : base(cancellable, range)
        {
            Editor = editor;
            CancelEdits = cancelEdits;
        }

        /// <summary>
        /// Gets a value indicating whether any edits should be canceled.
        /// </summary>
        public bool CancelEdits { get; private set; }

        /// <summary>
        /// Gets the control that hosts the editing surface.
        /// </summary>
        public ComponentBase Editor { get; internal set; }
    }
}
