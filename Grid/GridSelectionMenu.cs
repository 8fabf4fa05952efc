using System.Collections.Generic;
using C1.Blazor.Menu;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The menu shown over the selected cells of a <see cref="FlexGrid"/> (right tap or long press).
    /// </summary>
    public class GridSelectionMenu
    {
        /// <summary>
        /// Gets the items of the menu.
        /// </summary>
        public IList<C1MenuItem> Items { get; } = new List<C1MenuItem>();
    }
}
