using System;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Provides data for events related to the <see cref="C1MenuItem"/>.
    /// </summary>
    public class MenuItemEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the <see cref="C1MenuItem"/> related to the event.
        /// </summary>
        public C1MenuItem MenuItem { get; set; }
    }
}
