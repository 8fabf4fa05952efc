using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// A row that shows the aggregates (<see cref="GridColumn.Aggregate"/>) of a set of rows.
    /// </summary>
    public class GridSummaryRow : GridRow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridSummaryRow"/> class, summarizing the bound rows of the grid.
        /// </summary>
        // the constructor Blazor uses for a row declared in markup (the others would be taken for services)
        [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
        public GridSummaryRow()
        {
            // Only the parameterless constructor shows the summary icon; rows built around a data
            // item keep ShowIcon false.
            ShowIcon = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridSummaryRow"/> class showing a data item.
        /// </summary>
        public GridSummaryRow(object dataItem)
            : base(dataItem)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridSummaryRow"/> class bound to an item of a data collection.
        /// </summary>
        public GridSummaryRow(IDataCollection<object> collection, int dataIndex)
            : base(collection, dataIndex)
        {
        }

        /// <summary>
        /// Gets or sets whether the row header shows the summary icon.
        /// </summary>
        protected bool ShowIcon { get; set; }

        /// <summary>
        /// Gets the rows that are summarized.
        /// </summary>
        protected internal virtual IEnumerable<GridRow> BoundRows
            => Grid?.Rows.Where(row => row is GridBoundRow) ?? Enumerable.Empty<GridRow>();

        /// <summary>
        /// Gets whether the row shows an aggregate for the column.
        /// </summary>
        protected virtual bool HasSummary(GridColumn col)
        {
            // With None, GetCellValue falls back to the base row value for this column.
            return GetAggregate(col) != GridAggregate.None;
        }

        /// <summary>
        /// Gets the aggregate the row shows for a column: <see cref="GridColumn.Aggregate"/>, or the one picked in the
        /// options menu of the row's cell in the column footers.
        /// </summary>
        public GridAggregate GetAggregate(GridColumn column)
        {
            // A choice made in the footer menu overrides the column's own Aggregate, for this row
            // only.
            return _aggregates.TryGetValue(column, out var aggregate) ? aggregate : column.Aggregate;
        }

        private readonly Dictionary<GridColumn, GridAggregate> _aggregates = new Dictionary<GridColumn, GridAggregate>();

        // the footer summary cells, whose options menus close once an aggregate is picked
        private readonly Dictionary<GridColumn, GridSummaryCell> _cells = new Dictionary<GridColumn, GridSummaryCell>();

        internal override bool IsDataRow()
        {
            return false;
        }

        /// <inheritdoc/>
        protected internal override bool AllowEditing(GridColumn column)
        {
            // Summary values are computed from other rows, so no cell of this row can be edited.
            return false;
        }

        /// <inheritdoc/>
        protected internal override object GetCellValue(GridCellType cellType, GridColumn column)
        {
            // Only body cells and column footers show the aggregate; row headers and other cell
            // types use the base value.
            if ((cellType == GridCellType.Cell || cellType == GridCellType.ColumnFooter) && HasSummary(column))
            {
                // Values are read through the column from each bound row's data item, so the
                // aggregate follows what the column displays.
                return Aggregate(GetAggregate(column), BoundRows.Select(row => column.GetCellValue(row.DataItem)));
            }
            return base.GetCellValue(cellType, column);
        }

        /// <inheritdoc/>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            if (cellType == GridCellType.RowHeader && ShowIcon && Grid?.SummaryIconTemplate != null)
            {
                return Grid.SummaryIconTemplate(new C1Style
                {
                    Width = C1GridControl.DefaultIconSize,
                    Height = C1GridControl.DefaultIconSize,
                    Color = ActualRowHeaderForeground,
                });
            }
            if (cellType == GridCellType.ColumnFooter && Grid != null)
            {
                return GetSummaryCellFragment(column);
            }
            return base.GetCellContentRenderFragment(cellType, column);
        }

        // a footer summary cell: the value, and an options menu that picks the aggregate of the column
        private RenderFragment GetSummaryCellFragment(GridColumn column)
        {
            // The text is read once, when the fragment is built; a new aggregate shows only after
            // Refresh rebuilds it.
            var text = GetCellText(GridCellType.ColumnFooter, column);
            RenderFragment menu = builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "grid-column-options");
                foreach (GridAggregate aggregate in Enum.GetValues(typeof(GridAggregate)))
                {
                    // Custom is never offered as a choice in the menu.
                    if (aggregate == GridAggregate.Custom)
                    {
                        continue;
                    }
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", aggregate == GetAggregate(column) ? "grid-column-options-item selected" : "grid-column-options-item");
                    // Grid is the callback receiver, so the grid is the component re-rendered
                    // after the click.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(Grid, () =>
                    {
                        _aggregates[column] = aggregate;
                        // The cell reference is captured only after the first render, so it may
                        // not be there yet.
                        if (_cells.TryGetValue(column, out var cell))
                        {
                            cell.IsOptionsDropDownOpen = false;
                        }
                        // Only this column's cell is refreshed, not the whole row.
                        Refresh(GridRowColType.Cell, column.Index);
                    }));
                    builder.AddContent(5, aggregate.ToString());
                    builder.CloseElement();
                }
                builder.CloseElement();
            };
            return builder =>
            {
                builder.OpenComponent<GridSummaryCell>(0);
                builder.AddAttribute(1, nameof(GridSummaryCell.Title), text);
                builder.AddAttribute(2, nameof(GridSummaryCell.TitleAlignment), column.HorizontalAlignment);
                builder.AddAttribute(3, nameof(GridSummaryCell.OptionsMenuVisibility), Grid.ColumnOptionsMenuVisibility);
                builder.AddAttribute(4, nameof(GridSummaryCell.OptionsIconTemplate), Grid.ColumnOptionsIconTemplate);
                builder.AddAttribute(5, nameof(GridSummaryCell.OptionsDropDownContent), menu);
                // Keeps the rendered cell so a pick in its menu can close that cell's drop-down.
                builder.AddComponentReferenceCapture(6, c => _cells[column] = (GridSummaryCell)c);
                builder.CloseComponent();
            };
        }

        private static object Aggregate(GridAggregate aggregate, IEnumerable<object> values)
        {
            // Nulls and DBNull are dropped before anything else, so they never count and never
            // turn into zero. For example, {1, null, "x"} gives Count 2.
            var list = values.Where(v => v != null && !(v is DBNull)).ToList();
            if (aggregate == GridAggregate.Count)
            {
                return list.Count;
            }
            var numbers = list.Where(v => v is IConvertible && !(v is string) && !(v is bool) && !(v is DateTime) && !(v is char))
                .Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList();
            if (numbers.Count == 0)
            {
                // Every aggregate but Count is null when no numeric value is left, as in an
                // all-text column.
                return null;
            }
            // The mean and the sum of squared deviations are computed once, up front, for the
            // variance cases.
            double average = numbers.Average();
            double squares = numbers.Sum(n => (n - average) * (n - average));
            switch (aggregate)
            {
                case GridAggregate.Sum:
                    return numbers.Sum();
                case GridAggregate.Average:
                    return average;
                case GridAggregate.Maximum:
                    return numbers.Max();
                case GridAggregate.Minimum:
                    return numbers.Min();
                case GridAggregate.Range:
                    return numbers.Max() - numbers.Min();
                case GridAggregate.Var:
                    // Sample variance divides by n-1. For {2, 4}: mean 3, squares 2, Var 2, Std
                    // about 1.414. A single value gives 0 rather than dividing by zero.
                    return numbers.Count > 1 ? squares / (numbers.Count - 1) : 0d;
                case GridAggregate.Std:
                    return numbers.Count > 1 ? Math.Sqrt(squares / (numbers.Count - 1)) : 0d;
                case GridAggregate.VarPop:
                    // Population variance divides by n. For {2, 4} it is 1, and StdPop is 1.
                    return squares / numbers.Count;
                case GridAggregate.StdPop:
                    return Math.Sqrt(squares / numbers.Count);
                default:
                    return null;
            }
        }
    }
}
