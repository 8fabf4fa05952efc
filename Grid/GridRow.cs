using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a row of a <see cref="FlexGrid"/>: a row bound to a data item, a header or footer row,
    /// or a row declared in markup inside <c>FlexGridRows</c>, <c>FlexGridColumnHeaderRows</c> or <c>FlexGridColumnFooterRows</c>.
    /// </summary>
    public class GridRow : GridRowCol, IDisposable
    {
        private object _dataItem;
        private GridLength _height = GridLengthEx.Default;
        private GridRowCollection _declaringRows;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridRow"/> class (an unbound row).
        /// </summary>
        public GridRow()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridRow"/> class showing the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item of the row.</param>
        public GridRow(object dataItem)
        {
            _dataItem = dataItem;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridRow"/> class bound to an item of a data collection.
        /// </summary>
        /// <param name="collection">The data collection.</param>
        /// <param name="dataIndex">The index of the item in the data collection.</param>
        public GridRow(IDataCollection<object> collection, int dataIndex)
        {
            DataCollection = collection;
            DataIndex = dataIndex;
            // An out-of-range index or a null collection leaves DataItem null, while DataIndex
            // keeps the value passed in.
            _dataItem = collection != null && dataIndex >= 0 && dataIndex < collection.Count ? collection[dataIndex] : null;
        }

        /// <summary>
        /// Gets the collection a declared row adds itself to.
        /// </summary>
        [CascadingParameter]
        private GridRowCollection DeclaringRows { get; set; }

        /// <summary>
        /// Gets the grid the row belongs to.
        /// </summary>
        public FlexGrid Grid => Rows?.Grid;

        /// <summary>
        /// Gets the collection the row belongs to.
        /// </summary>
        public GridRowCollection Rows { get; private set; }

        /// <summary>
        /// Gets whether the row is attached to a collection.
        /// </summary>
        public bool IsAttached => Rows != null;

        /// <summary>
        /// Gets the index of the row in <see cref="Rows"/>, or -1 if it is not in it.
        /// </summary>
        public int Index => Rows != null ? IndexCore : -1;

        /// <summary>
        /// Gets the data item shown by the row.
        /// </summary>
        public object DataItem
        {
            get => _dataItem;
            private protected set => _dataItem = value;
        }

        /// <summary>
        /// Gets the index of <see cref="DataItem"/> in <see cref="DataCollection"/>.
        /// </summary>
        public int DataIndex { get; private set; } = -1;

        /// <summary>
        /// Gets the data collection holding <see cref="DataItem"/>.
        /// </summary>
        public IDataCollection<object> DataCollection { get; private set; }

        private int? _level;

        /// <summary>
        /// Gets the depth of the row in the groups (0 for top level rows).
        /// </summary>
        public int Level
        {
            // An explicitly set level wins. Otherwise the level is one more than the parent's, so
            // a row under two nested groups has level 2.
            get => _level ?? (Parent != null ? Parent.Level + 1 : 0);
            internal set => _level = value;
        }

        /// <summary>
        /// Gets the group row this row belongs to.
        /// </summary>
        public GridGroupRow Parent { get; internal set; }

        /// <summary>
        /// Gets whether the row is visible and no group above it is collapsed.
        /// </summary>
        public bool ActualIsVisible
        {
            get
            {
                if (!IsVisible)
                {
                    return false;
                }
                // Any collapsed ancestor hides the row, not just the direct parent.
                for (var parent = Parent; parent != null; parent = parent.Parent)
                {
                    if (parent.IsCollapsed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Gets whether the user can resize the row.
        /// </summary>
        public bool ActualAllowResizing
            => AllowResizing && Grid != null
               && (Grid.AllowResizing == GridAllowResizing.Rows || Grid.AllowResizing == GridAllowResizing.Both);

        /// <summary>
        /// Gets or sets the height of the row.
        /// </summary>
        [Parameter]
        public GridLength Height
        {
            get => _height;
            set
            {
                // IsSame avoids a notification when the height is unchanged. The grid is notified
                // only while the row is attached at a valid index.
                if (!_height.IsSame(value))
                {
                    _height = value;
                    if (Grid != null && Index >= 0)
                    {
                        Grid.CellFactory.OnRowsChanged(GridCellFactoryNotifyChange.CreateDimensionChange(RowType, Index));
                    }
                }
            }
        }

        internal virtual GridLength ActualDefaultHeight
            => GridLengthEx.Cascade(() => Height, () => Rows?.ActualDefaultSize ?? GridLengthEx.Default);

        /// <summary>
        /// Gets the minimum height of the row.
        /// </summary>
        public double ActualMinHeight => Rows?.ActualMinSize ?? 0;

        /// <summary>
        /// Gets the maximum height of the row.
        /// </summary>
        public double ActualMaxHeight => Rows?.ActualMaxSize ?? double.PositiveInfinity;

        /// <summary>
        /// Gets or sets whether the row uses the cells of the columns.
        /// </summary>
        protected bool AllowCustomCells { get; set; }

        /// <summary>
        /// Gets the foreground of the row header.
        /// </summary>
        public C1Color ActualRowHeaderForeground => Grid?.RowHeaderForeground ?? Grid?.ActualRowHeaderStyle?.Color;

        internal GridRowColType RowType
        {
            get
            {
                var grid = Grid;
                // The row type comes from the collection the row sits in, not from the row's
                // class.
                if (grid != null && Rows == grid.ColumnHeaderRows)
                {
                    return GridRowColType.Header;
                }
                if (grid != null && Rows == grid.ColumnFooterRows)
                {
                    return GridRowColType.Footer;
                }
                return GridRowColType.Cell;
            }
        }

        internal void SetDataIndex(int dataIndex)
        {
            DataIndex = dataIndex;
        }

        internal void Attach(GridRowCollection rows)
        {
            // Re-attaching to the same collection is a no-op, so the attach and detach hooks do
            // not fire again.
            if (Rows == rows)
            {
                return;
            }
            if (Rows != null)
            {
                // OnDetached runs while Rows still points to the old collection.
                OnDetached();
            }
            Rows = rows;
            if (rows != null)
            {
                OnAttached();
            }
        }

        /// <summary>
        /// Called after the row is attached to a collection.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the row is detached from its collection.
        /// </summary>
        protected virtual void OnDetached()
        {
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // A declared row adds itself only once, and not when DeclaringRows already owns it.
            if (DeclaringRows != null && _declaringRows == null && Owner != DeclaringRows)
            {
                _declaringRows = DeclaringRows;
                _declaringRows.Add(this);
            }
        }

        /// <summary>
        /// Removes a declared row from its collection.
        /// </summary>
        public void Dispose()
        {
            // Only removes rows that added themselves in OnInitialized; other rows are unaffected.
            _declaringRows?.Remove(this);
            _declaringRows = null;
        }

        private protected override void OnVisibilityChanged()
        {
            if (Grid != null && Index >= 0)
            {
                // The same change object (one row, at Index) is sent as both the "changing" and
                // the "changed" notification, in that order.
                var change = GridCellFactoryNotifyChange.CreateVisibilityChange(RowType, Index, 1, IsVisible, false);
                Grid.CellFactory.OnRowsChanging(change);
                Grid.CellFactory.OnRowsChanged(change);
            }
        }

        #region validation

        /// <summary>
        /// Gets whether the data item has validation errors.
        /// </summary>
        public bool HasErrors => GetErrors().Any();

        /// <summary>
        /// Gets the validation errors of the data item (data annotations and <see cref="INotifyDataErrorInfo"/>).
        /// </summary>
        public IEnumerable<ValidationResult> GetErrors()
        {
            var item = DataItem;
            var results = new List<ValidationResult>();
            // Rows that are not data rows, or rows with no item, never report errors.
            if (item == null || !IsDataRow())
            {
                return results;
            }
            try
            {
                // All properties are validated. An exception thrown by a validation attribute is
                // swallowed, and whatever was already collected is kept.
                Validator.TryValidateObject(item, new ValidationContext(item), results, true);
            }
            catch
            {
            }
            if (item is INotifyDataErrorInfo info && info.HasErrors)
            {
                // A null property name requests entity-level errors. A null result counts as none,
                // and errors that are not ValidationResult are wrapped using their ToString text.
                foreach (var error in info.GetErrors(null) ?? Array.Empty<object>())
                {
                    results.Add(error as ValidationResult ?? new ValidationResult(error?.ToString()));
                }
            }
            return results;
        }

        /// <summary>
        /// Gets whether the value of a column has validation errors.
        /// </summary>
        public bool HasColumnErrors(GridColumn column)
        {
            return GetColumnErrors(column).Any();
        }

        /// <summary>
        /// Gets the validation errors of the value of a column.
        /// </summary>
        public IEnumerable<ValidationResult> GetColumnErrors(GridColumn column)
        {
            if (column?.Binding == null)
            {
                return Enumerable.Empty<ValidationResult>();
            }
            // Keeps only object-level results that name the column's binding, then adds the
            // property errors reported by INotifyDataErrorInfo.
            var errors = GetErrors().Where(r => r.MemberNames.Contains(column.Binding)).ToList();
            if (DataItem is INotifyDataErrorInfo info)
            {
                foreach (var error in info.GetErrors(column.Binding) ?? Array.Empty<object>())
                {
                    // Wrapped errors carry the binding as their member name, so they match the
                    // column.
                    errors.Add(error as ValidationResult ?? new ValidationResult(error?.ToString(), new[] { column.Binding }));
                }
            }
            return errors;
        }

        #endregion

        #region children

        /// <summary>
        /// Gets the descendant rows of this row.
        /// </summary>
        protected internal IEnumerable<GridRow> Children => GetChildrenRows(false);

        /// <summary>
        /// Gets the descendant rows of this row, which sit next to it (below, or above when <see cref="AreChildrenBelow"/> is false).
        /// </summary>
        /// <param name="onlyVisible">Whether to return only the visible rows.</param>
        protected internal IEnumerable<GridRow> GetChildrenRows(bool onlyVisible)
        {
            var rows = Rows;
            int index = Index;
            if (rows == null || index < 0)
            {
                yield break;
            }
            // Descendants are contiguous, so the scan stops at the first row that is not a
            // descendant. Hidden descendants are skipped without ending the scan.
            int step = AreChildrenBelow ? 1 : -1;
            for (int i = index + step; i >= 0 && i < rows.Count; i += step)
            {
                var row = rows[i];
                if (!row.IsDescendantOf(this))
                {
                    yield break;
                }
                if (!onlyVisible || row.ActualIsVisible)
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Gets whether the children rows are below this row.
        /// </summary>
        protected virtual bool AreChildrenBelow => true;

        private bool IsDescendantOf(GridRow row)
        {
            // Walks the whole ancestor chain, so grandchildren count as descendants.
            for (GridRow parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent == row)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Refreshes the cells of the row.
        /// </summary>
        /// <param name="rowColType">The type of the columns to refresh (row headers or cells).</param>
        /// <param name="column">The column to refresh, or -1 for all.</param>
        protected void Refresh(GridRowColType rowColType, int column = -1)
        {
            var grid = Grid;
            if (grid == null || Index < 0)
            {
                return;
            }
            // Maps the row type and the header or cell side to the cell type. For example, a
            // footer row's header side is BottomLeft.
            bool header = rowColType == GridRowColType.Header;
            GridCellType cellType;
            switch (RowType)
            {
                case GridRowColType.Header:
                    cellType = header ? GridCellType.TopLeft : GridCellType.ColumnHeader;
                    break;
                case GridRowColType.Footer:
                    cellType = header ? GridCellType.BottomLeft : GridCellType.ColumnFooter;
                    break;
                default:
                    cellType = header ? GridCellType.RowHeader : GridCellType.Cell;
                    break;
            }
            // column -1 refreshes every column of the row.
            grid.Refresh(cellType, new GridCellRange(Index, column));
        }

        #region cells

        /// <summary>
        /// Gets the text of a cell of the row.
        /// </summary>
        protected internal virtual string GetCellText(GridCellType cellType, GridColumn column)
        {
            var value = GetCellValue(cellType, column);
            // Data and footer cells go through the column's display formatting; header cells use
            // the raw value's ToString.
            if (cellType == GridCellType.Cell || cellType == GridCellType.ColumnFooter)
            {
                return column.GetCellDisplayValue(value) ?? string.Empty;
            }
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Gets the value of a cell of the row.
        /// </summary>
        protected internal virtual object GetCellValue(GridCellType cellType, GridColumn column)
        {
            return column.GetCellValue(cellType, this);
        }

        /// <summary>
        /// Gets the CSS classes of a cell of the row.
        /// </summary>
        protected internal virtual IEnumerable<string> GetCellCssClasses(GridCellType cellType, GridColumn column, C1Thickness internalBorders)
        {
            yield return "flexgrid-cell";
            switch (cellType)
            {
                case GridCellType.ColumnHeader:
                    yield return "flexgrid-column-header";
                    break;
                case GridCellType.RowHeader:
                    yield return "flexgrid-row-header";
                    break;
                case GridCellType.TopLeft:
                    yield return "flexgrid-top-left";
                    break;
                case GridCellType.ColumnFooter:
                    yield return "flexgrid-column-footer";
                    break;
            }
        }

        /// <summary>
        /// Prepares the style of a cell of the row (row and alternating row styles, then the column's).
        /// </summary>
        protected internal virtual void PrepareCellStyle(GridCellType cellType, GridColumn column, C1Style style, C1Thickness internalBorders)
        {
            var grid = Grid;
            if (cellType == GridCellType.Cell && grid != null)
            {
                // Odd indices use the alternating style, so row 0 gets the normal style and row 1
                // the alternating one.
                style.Merge(Index % 2 == 1 ? grid.ActualAlternatingRowStyle : grid.ActualRowStyle);
            }
            column.PrepareCellStyle(cellType, this, style, internalBorders);
        }

        /// <summary>
        /// Gets the content of a cell of the row.
        /// </summary>
        protected internal virtual RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            return column.GetCellContentRenderFragment(cellType, this);
        }

        /// <summary>
        /// Gets the editor of a cell of the row.
        /// </summary>
        protected internal virtual RenderFragment GetCellEditorFragment(GridColumn column, Action<ComponentBase> editorCreated)
        {
            return column.GetCellEditorFragment(this, editorCreated);
        }

        /// <summary>
        /// Writes the value of an editor back to the data item.
        /// </summary>
        protected internal virtual void OnEditEnded(GridCellRange range, GridColumn column, ComponentBase editor, bool editCancelled)
        {
            if (editCancelled || Grid == null)
            {
                return;
            }
            object value;
            // Only text boxes and check boxes are written back. Any other editor leaves the value
            // untouched.
            if (editor is C1.Blazor.Input.C1TextBox textBox)
            {
                value = textBox.Text;
            }
            else if (editor is C1CheckBox checkBox)
            {
                value = checkBox.IsChecked;
            }
            else
            {
                return;
            }
            try
            {
                Grid.SetCellValue(GridCellType.Cell, this, column, value);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                // the typed text does not convert to the type of the column: the value stays
            }
        }

        /// <summary>
        /// Gets whether a cell of the row can be edited.
        /// </summary>
        protected internal virtual bool AllowEditing(GridColumn column)
        {
            // A read-only row blocks editing whatever the column allows.
            return !IsReadOnly && column.AllowEditing(this);
        }

        /// <summary>
        /// Gets the range of merged cells that contains a cell of the row.
        /// </summary>
        protected internal virtual GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range, GridColumn column)
        {
            return column.GetMergedRange(cellType, range, this);
        }

        internal virtual bool IsDataRow()
        {
            return true;
        }

        #endregion
    }
}
