using System.ComponentModel;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Provides data for the cancellable events related to the <see cref="C1MenuItem"/>.
    /// </summary>
    public class CancelMenuItemEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets or sets the <see cref="C1MenuItem"/> related to the event.
        /// </summary>
        public C1MenuItem MenuItem { get; set; }
    }
}
