using C1.Blazor.Core;
using System;
using System.Linq;

namespace C1.Blazor.ListView
{
    /// <summary>
    /// Supplies event data for an ItemClick event.
    /// </summary>
    public class ListViewInputEventArgs : C1InputEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListViewInputEventArgs" /> class.
        /// </summary>
        public ListViewInputEventArgs(C1InputEventArgs e, Range<int> clickIndex)
            : base(e)
        {
            // The click position is kept as a range of ints, so handlers receive a span of item
            // positions rather than a single index.
            Items = clickIndex;
        }

        /// <summary>
        /// Gets the item position from which the request originated.
        /// </summary>
        public Range<int> Items { get; }
    }
}
