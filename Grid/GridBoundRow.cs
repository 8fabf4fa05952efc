using C1.DataCollection;
using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// A grid row that has access to the underlying object.
    /// </summary>
    public class GridBoundRow : GridRow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridBoundRow"/> class.
        /// </summary>
        public GridBoundRow(IDataCollection<object> collection, int dataIndex)
            : base(collection, dataIndex)
        {
            // Only an exact GridBoundRow turns on custom cells; a derived row type leaves
            // AllowCustomCells off unless it sets it itself.
            AllowCustomCells = GetType() == typeof(GridBoundRow);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridBoundRow"/> class.
        /// </summary>
        /// <param name="dataItem">A data item to initialized with.</param>
        [Obsolete("Use GridRow instead.")]
        public GridBoundRow(object dataItem)
            : base(dataItem)
        {
            // Same exact-type rule as the other constructor.
            AllowCustomCells = GetType() == typeof(GridBoundRow);
        }
    }
}
