using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The row used to add items to the data of a <see cref="FlexGrid"/> (see <see cref="FlexGrid.NewRowPosition"/>).
    /// It shows <see cref="Placeholder"/> until the user starts editing it.
    /// </summary>
    public class GridNewRow : GridRow
    {
        /// <summary>
        /// Gets or sets the text shown in the empty new row.
        /// </summary>
        public string Placeholder { get; set; }

        /// <summary>
        /// While DataItem is null the row shows the placeholder. Setting an item switches its cells
        /// to normal content.
        /// </summary>
        internal void SetDataItem(object item)
        {
            DataItem = item;
        }

        /// <inheritdoc/>
        protected internal override void PrepareCellStyle(GridCellType cellType, GridColumn column, C1Style style, C1Thickness internalBorders)
        {
            // The new row style replaces the row and alternating styles of the base class. The
            // column's style is applied after it.
            if (cellType == GridCellType.Cell && Grid != null)
            {
                style.Merge(Grid.ActualNewRowStyle);
            }
            column.PrepareCellStyle(cellType, this, style, internalBorders);
        }

        /// <inheritdoc/>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            if (cellType == GridCellType.Cell && DataItem == null)
            {
                // Only the first column shows the placeholder text; the other cells render an
                // empty span.
                var placeholder = column.Index == 0 ? Placeholder : null;
                return builder =>
                {
                    builder.OpenElement(0, "span");
                    builder.AddAttribute(1, "class", "flexgrid-new-row-placeholder");
                    builder.AddContent(2, placeholder);
                    builder.CloseElement();
                };
            }
            return base.GetCellContentRenderFragment(cellType, column);
        }
    }
}
