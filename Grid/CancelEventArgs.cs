using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The base class of all cancellable grid event args.
    /// </summary>
    public class CancelEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false. It can only become true through the setter, and only when Cancellable
        /// is true.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelEventArgs"/> class.
        /// </summary>
        /// <param name="cancellable">Value indicating whether the action can be cancelled.</param>
        public CancelEventArgs(bool cancellable)
        {
            Cancellable = cancellable;
        }

        /// <summary>
        /// Gets a value indicating whether the action can be cancelled.
        /// </summary>
        public bool Cancellable { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the action should be cancelled.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                // Writes are silently ignored when the action is not cancellable, so Cancel then
                // stays false whatever a handler assigns.
                if (Cancellable)
                {
                    _cancel = value;
                }
            }
        }
    }
}
