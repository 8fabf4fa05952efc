using C1.Blazor.Core;
using System;

namespace C1.Blazor.ListView
{
    /// <summary>
    /// Supplies event data for an ItemStyleRequested event.
    /// </summary>
    public class ListViewItemStyleEventArgs : EventArgs
    {
        internal C1Style _style;

        /// <summary>
        /// Internal, so only this assembly creates the args; handlers can change Style but not
        /// Items.
        /// </summary>
        internal ListViewItemStyleEventArgs(Range<int> items, C1Style style)
        {
            Items = items;
            _style = style;
        }

        /// <summary>
        /// Gets or sets the C1Style to use when the collection view requests a display style for the flow item.
        /// </summary>
        public C1Style Style
        {
            get { return _style; }
            // Any value is accepted here, including null; nothing is checked.
            set { _style = value; }
        }

        /// <summary>
        /// Gets a reference to the event of items for which we need a style.
        /// </summary>
        public Range<int> Items { get; }
    }
}
