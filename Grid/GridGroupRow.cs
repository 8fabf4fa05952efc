/*
 * A grid row that stands for either a data collection group (when built with a group) or a single
 * data item that acts as a tree node. In the tree column it renders an expand/collapse cell, and
 * it can merge that cell to the right across empty columns. Collapsing runs through SetCollapsed,
 * which first raises a cancellable changing event and finishes any edit. It then tells the cell
 * factory before and after the flag flips, and finally raises the changed event. Changes to data
 * items and to child rows bubble up through Parent, so every ancestor group row refreshes its
 * aggregate cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a <see cref="GridRow"/> that associates to the specified <see cref="IDataCollectionGroup{TKey, TItem}"/>
    /// or the specified data collection item.
    /// </summary>
    public class GridGroupRow : GridSummaryRow
    {
        /// <summary>
        /// Set only by the group constructor. A null value means the row is a data item, and
        /// editing, cell values, text and the merge stop rule all branch on this.
        /// </summary>
        private IDataCollectionGroup<object, object> _group;
        /// <summary>
        /// Changed only in the constructors or in SetCollapsed, after the changing event and the
        /// edit check have both passed.
        /// </summary>
        private bool _isCollapsed;
        /// <summary>
        /// Decides whether the children sit above or below this row, which AreChildrenBelow,
        /// GetChildrenPositions and the ExpandDown attribute of the toggle cell all read.
        /// </summary>
        private GridGroupRowPosition _groupRowPosition;
        /// <summary>
        /// When true, columns with an Aggregate show their text in this row and stop the tree cell
        /// from merging across them.
        /// </summary>
        private bool _showSummaries;
        /// <summary>
        /// Creates instance of <see cref="GridGroupRow"/>.
        /// </summary>
        // the constructor Blazor uses for a row declared in markup (the others would be taken for services)
        [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
        public GridGroupRow() : this(null, false) { }

        /// <summary>
        /// On by default, so the tree cell of an expandable row spreads across the empty cells to
        /// its right.
        /// </summary>
        private bool _expandOverNulls = true;

        /// <summary>
        /// Creates instance of <see cref="GridGroupRow"/>.
        /// </summary>
        /// <param name="dataItem">Data item.</param>
        /// <param name="isCollapsed">Is collapsed.</param>
        public GridGroupRow(object dataItem = null, bool isCollapsed = false) : base(dataItem)
        {
            ShowIcon = false;
            _isCollapsed = isCollapsed;
        }

        /// <summary>
        /// Creates instance of <see cref="GridGroupRow"/>.
        /// </summary>
        /// <param name="collection">Data collection.</param>
        /// <param name="dataIndex">Data index.</param>
        /// <param name="isCollapsed">Is collapsed.</param>
        public GridGroupRow(IDataCollection<object> collection, int dataIndex, bool isCollapsed = false)
            : base(collection, dataIndex)
        {
            ShowIcon = false;
            _isCollapsed = isCollapsed;
        }

        /// <summary>
        /// Creates instance of <see cref="GridGroupRow"/>.
        /// </summary>
        /// <param name="group">Data collection group.</param>
        /// <param name="groups">Data collection.</param>
        /// <param name="index">Collection index.</param>
        public GridGroupRow(IDataCollectionGroup<object, object> group, IDataCollection<object> groups, int index)
            : this(groups, index, false)
        {
            // The group is stored after chaining through the collection constructor, so the row is
            // bound to position index in the groups collection and also keeps the group itself.
            _group = group;
        }

        internal string GroupPath
        {
            get
            {
                // Level indexes the grid's group descriptions. For example, at Level 1 with two
                // descriptions this returns the second path, and a level at or past the count
                // gives null.
                var levels = Grid.DataCollection.GetGroupDescriptions();
                if (Level < levels.Count)
                {
                    return levels[Level].GroupPath;
                }
                return null;
            }
        }

        internal GridColumn AssociatedColumn
        {
            get
            {
                // Only group rows look for a column, and they take the first one whose Binding
                // equals GroupPath. Item rows and unmatched paths give null.
                if (_group != null)
                {
                    return Grid.Columns.FirstOrDefault(c => c.Binding == GroupPath);
                }
                return null;
            }
        }

        /// <inheritdoc/>
        public string GroupName
        {
            get
            {
                // Uses the matched column's header when there is one, and otherwise falls back to
                // the raw group path.
                if (AssociatedColumn != null)
                {
                    return AssociatedColumn.ActualHeader;
                }
                else
                {
                    return GroupPath;
                }
            }
        }

        /// <inheritdoc/>
        public string GroupText
        {
            get
            {
                // Reads _group.Group directly, so this needs a row built with a group.
                var groupObject = _group.Group;
                if (AssociatedColumn != null)
                {
                    // Formats the key through the column's display value; without a column, a null
                    // key becomes an empty string.
                    return AssociatedColumn.GetCellDisplayValue(groupObject);
                }
                else
                {
                    return (groupObject ?? "").ToString();
                }
            }
        }

        /// <inheritdoc/>
        public int ItemsCount
        {
            get
            {
                // Counts only GridBoundRow entries among the rows returned by
                // GetChildrenRows(false).
                return GetChildrenBoundRows().Count();
            }
        }

        internal string GroupContent
        {
            get
            {
                // The tree cell text of a group row comes from the grid's group header converter;
                // a result that is not a string becomes null.
                return Grid.ActualGroupHeaderConverter.Convert(_group, typeof(string), this, CultureInfo.CurrentUICulture) as string;
            }
        }

        /// <inheritdoc/>
        public bool IsExpandable
        {
            get
            {
                // True when children exist, or when on-demand children are still waiting to be
                // turned into rows, so a lazy node shows its toggle before any child rows exist.
                return PendingChildren != null || Children.Any();
            }
        }

        // the child items of a tree node whose rows are created when it first expands (GridTreeExpandMode.OnDemand)
        internal IDataCollection<object> PendingChildren { get; set; }

        /// <inheritdoc/>
        public bool IsCollapsed
        {
            get
            {
                return _isCollapsed;
            }
            set
            {
                // Setting the same value does nothing. SetCollapsed can still leave the flag
                // unchanged when it is cancelled or the edit cannot finish.
                if (_isCollapsed != value)
                {
                    SetCollapsed(value);
                }
            }
        }

        /// <inheritdoc/>
        public GridGroupRowPosition GroupRowPosition
        {
            get
            {
                return _groupRowPosition;
            }
            set
            {
                if (_groupRowPosition != value)
                {
                    // Cell layout and text depend on the position, so every cell of the row is
                    // redrawn.
                    _groupRowPosition = value;
                    Refresh(GridRowColType.Cell);
                }
            }
        }

        /// <inheritdoc/>
        public bool ShowSummaries
        {
            get
            {
                return _showSummaries;
            }
            set
            {
                if (_showSummaries != value)
                {
                    _showSummaries = value;
                    Refresh(GridRowColType.Cell);
                }
            }
        }

        internal bool ExpandOverNulls
        {
            get
            {
                return _expandOverNulls;
            }
            set
            {
                if (_expandOverNulls != value)
                {
                    _expandOverNulls = value;
                    Refresh(GridRowColType.Cell);
                }
            }
        }

        /// <inheritdoc/>
        protected internal override bool AllowEditing(GridColumn column)
        {
            // Group rows are never editable; item rows defer to the base rule.
            return _group == null && base.AllowEditing(column);
        }

        /// <inheritdoc/>
        protected internal override void PrepareCellStyle(GridCellType cellType, GridColumn column, C1Style style, C1Thickness internalBorders)
        {
            base.PrepareCellStyle(cellType, column, style, internalBorders);

            if (cellType == GridCellType.Cell)
            {
                // None and Horizontal grid lines are kept as they are, and any other setting
                // becomes All.
                GridControlAdapter.ApplyBorderStyle(style, Grid.GridLinesVisibility == GridLinesVisibility.None ? GridLinesVisibility.None : Grid.GridLinesVisibility == GridLinesVisibility.Horizontal ? GridLinesVisibility.Horizontal : GridLinesVisibility.All, Grid.GridLinesWidth, internalBorders);

                // apply group row style
                style.Merge(Grid.ActualGroupRowStyle);
                // The tree cell drops the content alignment, and it gets a default padding only
                // when the merged group style has not set one.
                if (column.Index == Grid.ActualTreeColumnIndex)
                {
                    style.JustifyContent = null;
                    // the cell's own padding (6px), which the tree indent adds to
                    style.Padding ??= new C1Thickness(6, 0, 6, 0);
                }
            }
        }

        /// <inheritdoc/>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            if (cellType == GridCellType.Cell)
            {
                if (column.Index == Grid.ActualTreeColumnIndex)
                {
                    // Only an expandable row gets the toggle cell; every other cell falls through
                    // to the base content.
                    if (IsExpandable)
                    {
                        return builder =>
                        {
                            builder.OpenComponent<GridGroupRowCell>(0);
                            builder.AddAttribute(1, nameof(GridGroupRowCell.GroupText), GetCellText(cellType, column));
                            builder.AddAttribute(3, nameof(GridGroupRowCell.ExpandDown), GroupRowPosition == GridGroupRowPosition.AboveData);
                            builder.AddAttribute(4, nameof(GridGroupRowCell.GroupExpandedIconTemplate), Grid.GroupExpandedIconTemplate);
                            builder.AddAttribute(5, nameof(GridGroupRowCell.GroupCollapsedIconTemplate), Grid.GroupCollapsedIconTemplate);
                            builder.AddAttribute(6, nameof(GridGroupRowCell.IsCollapsed), IsCollapsed);
                            // The callback sets IsCollapsed, so a click goes through SetCollapsed
                            // with its events and edit check.
                            builder.AddAttribute<bool>(7, nameof(GridGroupRowCell.IsCollapsedChanged), EventCallback.Factory.CreateInferred(Grid, value => IsCollapsed = value, IsCollapsed));
                            builder.CloseComponent();
                        };
                    }
                }
            }
            return base.GetCellContentRenderFragment(cellType, column);
        }

        /// <inheritdoc/>
        protected internal override IEnumerable<GridRow> BoundRows
        {
            get
            {
                // Only rows that report IsDataRow and sit exactly one level deeper count, so
                // deeper descendants are left out of this row's summaries.
                return Children.Where(r => r.IsDataRow() && r.Level == this.Level + 1);
            }
        }

        /// <inheritdoc/>
        protected override bool AreChildrenBelow
        {
            get
            {
                // Children are placed below unless the row is set to BelowData.
                return GroupRowPosition != GridGroupRowPosition.BelowData;
            }
        }

        /// <inheritdoc/>
        protected internal override GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range, GridColumn column)
        {
            // Merging applies only to data cells of expandable rows while ExpandOverNulls is on.
            if (cellType == GridCellType.Cell && ExpandOverNulls && IsExpandable)
            {
                var treeColumnIndex = Grid.ActualTreeColumnIndex;
                // Columns to the left of the tree column, and an out-of-range tree column index,
                // keep their own range.
                if (range.Column >= treeColumnIndex
                    && treeColumnIndex >= 0 && treeColumnIndex < Grid.Columns.Count)
                {
                    // Example: the tree column is 1, columns 2 and 3 are empty and column 4 shows
                    // a summary. The range is then columns 1 to 3: a cell in column 2 returns it,
                    // while column 4 keeps its own range.
                    var overNullsRange = GetMergedOverNullsRange(treeColumnIndex);
                    if (overNullsRange.ContainsColumn(column.Index))
                    {
                        return overNullsRange;
                    }
                }
            }
            return range;
        }

        private GridCellRange GetMergedOverNullsRange(int fromColumn)
        {
            int toColumn = fromColumn;
            while (toColumn + 1 < Grid.Columns.Count)
            {
                var expandColumn = Grid.Columns[toColumn + 1];
                // stop expanding at a column with a visible summary or, for item rows, at a non-null value
                if ((ShowSummaries && expandColumn.Aggregate != GridAggregate.None)
                    || (_group == null && Grid.GetCellValue(GridCellType.Cell, this, expandColumn) != null))
                {
                    break;
                }

                toColumn++;
            }
            return new GridCellRange(Index, fromColumn, Index, toColumn);
        }

        /// <inheritdoc/>
        protected internal override object GetCellValue(GridCellType cellType, GridColumn column)
        {
            // The tree cell of a group row holds the group key. Summary columns and every cell of
            // an item row use the base value, and this check does not look at ShowSummaries.
            if (cellType == GridCellType.Cell && column.Index == Grid.ActualTreeColumnIndex && _group != null)
            {
                return _group.Group;
            }
            else if (HasSummary(column) || _group == null)
            {
                return base.GetCellValue(cellType, column);
            }
            return null;
        }

        /// <inheritdoc/>
        protected internal override string GetCellText(GridCellType cellType, GridColumn column)
        {
            if (cellType == GridCellType.Cell && column.Index == Grid.ActualTreeColumnIndex && _group != null)
            {
                return GroupContent;
            }
            else if (ShowSummaries && HasSummary(column) || _group == null)
            {
                return base.GetCellText(cellType, column);
            }
            return string.Empty;
        }

        private IEnumerable<GridRow> GetChildrenBoundRows()
        {
            return GetChildrenRows(false).Where(r => r is GridBoundRow);
        }

        internal override GridLength ActualDefaultHeight
        {
            get
            {
                return GridLengthEx.Cascade(() => Height, () => Rows.ActualDefaultGroupSize);
            }
        }

        private void SetCollapsed(bool collapsed)
        {
            // A cancelled changing event returns before any state or row has changed.
            var e = new GridCellRangeEventArgs(true, GridCellType.Cell, new GridCellRange(Index, -1));
            Grid.OnGroupCollapsedChanging(e);
            if (e.Cancel)
            {
                return;
            }
            // If a pending edit cannot be finished, the collapse is abandoned.
            if (!Grid.FinishEditing(false))
            {
                return;
            }

            OnPropertyChanging(nameof(IsCollapsed));

            GetChildrenPositions(out int children, out int start);
            // The visibility args are built while _isCollapsed still holds the old value.
            var args = GridCellFactoryNotifyChange.CreateVisibilityChange(GridRowColType.Cell, start, children, _isCollapsed, Rows.AnimationsEnabled);
            // OnRowsChanging runs before the flag flips and OnRowsChanged runs after, so the cell
            // factory sees both states around the change.
            Grid.CellFactory.OnRowsChanging(args);
            _isCollapsed = collapsed;
            Grid.ShowGridSelectionMenu(false);
            Grid.CellFactory.OnRowsChanged(args);
            OnPropertyChanged(nameof(IsCollapsed));
            var changedArgs = new GridCellRangeEventArgs(false, GridCellType.Cell, new GridCellRange(Index, -1));
            Grid.OnGroupCollapsedChanged(changedArgs);
        }

        internal void GetChildrenPositions(out int count, out int startingRow)
        {
            var firstChild = Children.FirstOrDefault();
            count = Children.Count();
            // For BelowData the start moves back from the first child. For example, 3 children
            // with the first child at index 10 give a start of 8; with no children, both count and
            // start are 0.
            startingRow = firstChild != null ? (GroupRowPosition != GridGroupRowPosition.BelowData ? firstChild.Index : firstChild.Index - (count - 1)) : 0;
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsCollapsed))
            {
                // Only the tree column cell is redrawn, so its toggle icon matches the new state.
                Refresh(GridRowColType.Cell, Grid.ActualTreeColumnIndex);
            }
        }

        internal void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var col in Grid.Columns)
            {
                // Refreshes the aggregate columns bound to the changed property. Count is skipped
                // because a property change does not alter it.
                if (col.Aggregate != GridAggregate.None && col.Aggregate != GridAggregate.Count
                    && col.Binding == e.PropertyName)
                {
                    Refresh(GridRowColType.Cell, col.Index);
                }
            }

            // bubble DataItem changes to parents
            OnPropertyChanged(nameof(DataItem));
            // Raising a DataItem change also lets any GridGroupSummariesRow that listens to this
            // row refresh its cells.
            Parent?.OnDataItemPropertyChanged(sender, e);
        }

        internal void OnChildrenRowsChanged()
        {
            // A row that is not in a grid stops the upward bubbling here.
            if (Grid == null)
            {
                return;
            }
            foreach (var col in Grid.Columns)
            {
                // The tree cell and every aggregate column can change when the set of children
                // changes.
                if (col.Index == Grid.ActualTreeColumnIndex
                    || col.Aggregate != GridAggregate.None)
                {
                    Refresh(GridRowColType.Cell, col.Index);
                }
            }

            // bubble children changes to parents
            Parent?.OnChildrenRowsChanged();
        }
    }
}
