/*
 * A separate summary row tied to a group row. It takes its rows from the group row's BoundRows,
 * treats every column as summarized, and redraws its cells whenever the group row reports a
 * DataItem change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Core;

namespace C1.Blazor.Grid
{
    internal class GridGroupSummariesRow : GridSummaryRow
    {
        private GridRowCollection _rows;

        public GridGroupSummariesRow(GridRowCollection rows, GridGroupRow groupRow)
        {
            _rows = rows;
            Parent = groupRow;
        }

        protected override void OnAttached()
        {
            Parent.PropertyChanged += OnGroupRowPropertyChanged;
        }

        protected override void OnDetached()
        {
            Parent.PropertyChanged -= OnGroupRowPropertyChanged;
        }

        private void OnGroupRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DataItem))
            {
                Refresh(GridRowColType.Cell);
            }
        }

        protected internal override IEnumerable<GridRow> BoundRows
        {
            get
            {
                // BoundRows reads the parent's children, which needs the parent to be attached to
                // the row collection.
                if (!Parent.IsAttached)
                {
                    // attach the base class row to be able to access its BoundRows property.
                    // we can omit any event handling since the base row will be detached anyway
                    Parent.Attach(_rows);
                }
                return Parent.BoundRows;
            }
        }

        /// <summary>
        /// Every column counts as summarized, whatever its aggregate setting.
        /// </summary>
        protected override bool HasSummary(GridColumn col)
        {
            return true;
        }

        internal override bool IsDataRow()
        {
            return false;
        }
    }
}
