/*
 * Turns a grouped data collection into one flat list of grid rows, where each group becomes a
 * header row, its data rows and an optional summary row, and groups nested several levels deep are
 * flattened by recursion. GroupedRowsInnerDataCollection maps every group through SelectMany to a
 * SingleGroupRowsCollection, which chains three sub-collections. At level 1 the data rows are the
 * group's bound items wrapped for detail rows. At a higher level they are another
 * GroupedRowsInnerDataCollection one level lower. Changes to header position, summary position or
 * the detail factory are pushed from the outer collection through each group down to the nested
 * levels.
 */
using C1.DataCollection;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.Blazor.Grid
{
      /// <summary>
      /// Flattens the groups given as the base source. The level counts the grouping levels still
      /// below: level 2 yields groups whose data rows are grouped again at level 1, and the groups
      /// at level 1 hold the bound data rows.
      /// </summary>
      internal class GroupedRowsInnerDataCollection : C1SelectManyDataCollection<object, GridRow>, IDetailsProviderCollection, IGroupsProviderCollection
    {
        private GridGroupRowPosition _groupRowPosition;
        private GridGroupSummariesPosition _groupSummariesPosition;

        public GroupedRowsInnerDataCollection(GridRowCollection rows, int level, GridGroupRow parentRow, GridGroupRowPosition groupRowPosition, 
            GridGroupSummariesPosition groupSummariesPosition, IDataCollection<object> groups, System.Func<GridRow, GridRow> createDetails) :
            base(groups)
        {
            _groupRowPosition = groupRowPosition;
            _groupSummariesPosition = groupSummariesPosition;
            // The lambda reads the fields, not the constructor parameters, so a group built after
            // a position setter has run gets the new positions.
            SelectMany = (source, index) => CreateGroupCollection(rows, level, parentRow, _groupRowPosition, _groupSummariesPosition, groups, index, source[index], createDetails);
        }

        private static IReadOnlyList<GridRow> CreateGroupCollection(GridRowCollection rows, int level, GridGroupRow parentRow, GridGroupRowPosition groupRowPosition, 
            GridGroupSummariesPosition groupSummariesPosition, IDataCollection<object> groups, int index, object item, System.Func<GridRow, GridRow> createDetails)
        {
            // A source item that is not an IDataCollectionGroup<object, object> becomes null here
            // and is passed on as a null group.
            var group = item as IDataCollectionGroup<object, object>;
            return new SingleGroupRowsCollection(rows, level, group, groups, index, parentRow, createDetails, groupRowPosition, groupSummariesPosition);
        }

        public GridGroupRowPosition GroupRowPosition
        {
            get { return _groupRowPosition; }
            set
            {
                // An unchanged value returns early, so assigning the current value does not walk
                // every group.
                if (_groupRowPosition != value)
                {
                    _groupRowPosition = value;
                    foreach (var rowCollection in InternalCollections)
                    {
                        // The cast holds because SelectMany only produces
                        // SingleGroupRowsCollection instances; each one applies the value to its
                        // own rows and forwards it to its nested levels.
                        var rowGroup = (SingleGroupRowsCollection) rowCollection;
                        rowGroup.GroupRowPosition = _groupRowPosition;
                    }
                }
            }
        }

        public GridGroupSummariesPosition GroupSummariesPosition
        {
            get { return _groupSummariesPosition; }
            set
            {
                if (_groupSummariesPosition != value)
                {
                    // Same cascade as GroupRowPosition, for where group totals are shown.
                    _groupSummariesPosition = value;
                    foreach (var rowCollection in InternalCollections)
                    {
                        var rowGroup = (SingleGroupRowsCollection) rowCollection;
                        rowGroup.GroupSummariesPosition = _groupSummariesPosition;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only nested grouped collections and bound-row collections found directly in each
                // group's Collections are disposed here, before the base dispose runs.
                foreach (var rowCollection in InternalCollections)
                {
                    var rowGroup = (SingleGroupRowsCollection)rowCollection;
                    foreach (var col in rowGroup.Collections)
                    {
                        if (col is GroupedRowsInnerDataCollection)
                            (col as GroupedRowsInnerDataCollection).Dispose();
                        if (col is BoundRowsDataCollection)
                            (col as BoundRowsDataCollection).Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }

        void IDetailsProviderCollection.SetCreateDetails(System.Func<GridRow, GridRow> createDetails)
        {
            // Passes the new factory to every sub-collection that implements
            // IDetailsProviderCollection. This includes RowDetailsDataCollection at level 1 and
            // the nested grouped collection above it, so the call reaches every level.
            foreach (var collection in InternalCollections)
            {
                foreach (var grpCol in ((C1SequenceDataCollection<GridRow>)collection).Collections)
                {
                    if(grpCol is IDetailsProviderCollection idpc)
                    {
                        idpc.SetCreateDetails(createDetails);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the rows of one group as a sequence of three sub-collections: the header row, the data
    /// rows, and a summary list with zero or one row. The header collection sits first or last
    /// according to GroupRowPosition.
    /// </summary>
    internal class SingleGroupRowsCollection : C1SequenceDataCollection<GridRow>
    {
        private readonly GridGroupRow _groupRow;
        private readonly GridGroupSummariesRow _summaryRow;
        private readonly IDataCollection<GridRow> _groupRowCollection;
        private readonly IDataCollection<GridRow> _dataRows;
        private readonly ObservableCollection<GridRow> _summaryRowCollection;
        private GridGroupRowPosition _groupRowPosition;
        private GridGroupSummariesPosition _groupSummariesPosition;

        public SingleGroupRowsCollection(GridRowCollection rows, int level, IDataCollectionGroup<object, object> group, IDataCollection<object> groups,
            int index, GridGroupRow parentRow, System.Func<GridRow, GridRow> createDetails, GridGroupRowPosition groupRowPosition, GridGroupSummariesPosition groupSummariesPosition)
            : base(null)
        {
            // The header row is always in the sequence. GroupRowPosition.None hides it through
            // IsVisible rather than removing it, and ShowSummaries puts the totals on the header
            // when summaries are positioned at Group.
            _groupRow = new GridGroupRow(group, groups, index)
            {
                IsAutoGenerated = true,
                Parent = parentRow,
                GroupRowPosition = groupRowPosition,
                ShowSummaries = groupSummariesPosition == GridGroupSummariesPosition.Group
            };
            // Level 1 is the innermost grouping, whose data rows are the group's items with detail
            // rows interleaved. Any higher level nests a grouped collection one level lower, and
            // its header rows take this group row as their parent.
            if (level == 1)
            {
                _dataRows = new RowDetailsDataCollection(new BoundRowsDataCollection(group, _groupRow), createDetails);
            }
            else
            {
                _dataRows = new GroupedRowsInnerDataCollection(rows, level - 1, _groupRow, groupRowPosition, groupSummariesPosition, group, createDetails);
            }
            _summaryRow = new GridGroupSummariesRow(rows, _groupRow) { IsAutoGenerated = true};
            _groupRowCollection = new C1WrapDataCollection<GridRow>(new[] {_groupRow});
            _summaryRowCollection = new ObservableCollection<GridRow>();
            _groupRowPosition = groupRowPosition;
            _groupSummariesPosition = groupSummariesPosition;

            // The update calls below assume these three entries exist in this order: header at 0,
            // data at 1, summary at 2.
            Collections.Add(_groupRowCollection);
            Collections.Add(_dataRows);
            Collections.Add(_summaryRowCollection.AsDataCollection());

            UpdateGroupRowVisibility();
            UpdateGroupRowSummaries();
            UpdateSummaryRowVisibility();
            UpdateOrder();
        }
        /// <summary>
        /// Swaps the header between the two ends of the sequence. From [header, data, summary],
        /// Move(0, 2) gives [data, summary, header], so BelowData places the header after the
        /// summary row, and Move(2, 0) restores the first order. Values not listed in the switch
        /// leave the order unchanged.
        /// </summary>
        private void UpdateOrder()
        {
            switch (_groupRowPosition)
            {
                case GridGroupRowPosition.AboveData:
                case GridGroupRowPosition.None:
                    if (Collections[0] != _groupRowCollection)
                    {
                        Collections.Move(2, 0);
                    }
                    break;
                case GridGroupRowPosition.BelowData:
                    if (Collections[2] != _groupRowCollection)
                    {
                        Collections.Move(0, 2);
                    }
                    break;
            }
        }

        private void UpdateSummaryRowVisibility()
        {
            // Only Bottom shows the summary as its own row. The Count checks keep the list at zero
            // or one entry, so repeated calls never add a second row or remove from an empty list.
            var showInRows = _groupSummariesPosition == GridGroupSummariesPosition.Bottom;
            if (showInRows && _summaryRowCollection.Count == 0)
            {
                _summaryRowCollection.Add(_summaryRow);
            }
            else if (!showInRows && _summaryRowCollection.Count == 1)
            {
                _summaryRowCollection.RemoveAt(0);
            }
        }

        private void UpdateGroupRowSummaries()
        {
            _groupRow.ShowSummaries = _groupSummariesPosition == GridGroupSummariesPosition.Group;
        }

        private void UpdateGroupRowVisibility()
        {
            _groupRow.IsVisible = _groupRowPosition != GridGroupRowPosition.None;
        }

        private void UpdateGroupRowPosition()
        {
            _groupRow.GroupRowPosition = _groupRowPosition;
        }

        public GridGroupRowPosition GroupRowPosition
        {
            get { return _groupRowPosition; }
            internal set
            {
                // After the header and the order are updated, the value is handed to a nested
                // grouped collection, which repeats the same steps on its own groups.
                if (_groupRowPosition != value)
                {
                    _groupRowPosition = value;
                    UpdateGroupRowPosition();
                    UpdateGroupRowVisibility();
                    UpdateOrder();
                    if (_dataRows is IGroupsProviderCollection igpc)
                    {
                        igpc.GroupRowPosition = value;
                    }
                }
            }
        }
        public GridGroupSummariesPosition GroupSummariesPosition
        {
            get { return _groupSummariesPosition; }
            internal set
            {
                // Summary placement controls both the header's ShowSummaries and whether the
                // separate summary row exists, then cascades to nested levels in the same way as
                // GroupRowPosition.
                if (_groupSummariesPosition != value)
                {
                    _groupSummariesPosition = value;
                    UpdateSummaryRowVisibility();
                    UpdateGroupRowSummaries();
                    UpdateOrder();
                    if (_dataRows is IGroupsProviderCollection igpc)
                    {
                        igpc.GroupSummariesPosition = value;
                    }
                }
            }
        }
    }
}
