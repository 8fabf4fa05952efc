/*
 * Fills the row header cells with a state icon and can't be sorted, filtered or edited. Per row,
 * it picks at most one icon: edit, then new-row, then error. It sizes that icon to the default
 * icon size and colours it with the row's header foreground. It returns null for other cell types,
 * when there is no grid, or when no icon applies or its template is unset.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The column of row headers: it shows the state of each row (edited, new, invalid) with an icon.
    /// </summary>
    public class GridRowHeaderColumn : GridColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridRowHeaderColumn"/> class.
        /// </summary>
        public GridRowHeaderColumn()
        {
            AllowSorting = false;
            AllowFiltering = false;
            IsReadOnly = true;
            HorizontalAlignment = C1HorizontalAlignment.Center;
        }

        /// <inheritdoc/>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridRow row)
        {
            var grid = Grid;
            // Only row header cells of an attached column get an icon.
            if (cellType != GridCellType.RowHeader || grid == null)
            {
                return null;
            }
            RenderFragment<C1Style> icon = null;
            var state = grid.GetRowEditingState(row.Index);
            // All three editing states show the edit icon, and this check comes first. A new row
            // that is being edited therefore shows the edit icon, not the new-row icon.
            if (state == GridRowEditingState.Editing || state == GridRowEditingState.Beginning || state == GridRowEditingState.Finishing)
            {
                icon = grid.EditIconTemplate;
            }
            else if (row is GridNewRow)
            {
                icon = grid.NewRowIconTemplate;
            }
            else if (grid.ShowErrors && row.HasErrors)
            {
                // Errors mark the row only when the grid has ShowErrors turned on.
                icon = grid.ErrorIconTemplate;
            }
            // A state can match but its template can still be null, and then the cell stays empty.
            if (icon == null)
            {
                return null;
            }
            var style = new C1Style
            {
                Width = C1GridControl.DefaultIconSize,
                Height = C1GridControl.DefaultIconSize,
                Color = row.ActualRowHeaderForeground,
            };
            return icon(style);
        }
    }
}
