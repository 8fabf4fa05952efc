/*
 * Declares internal contracts for grid collections: taking a GridRow-to-GridRow delegate, storing
 * group row and summary positions, and finding a data item's index.
 */
using System;

namespace C1.Blazor.Grid
{
    interface IDetailsProviderCollection
    {
        void SetCreateDetails(Func<GridRow, GridRow> createDetails);
    }

    interface IGroupsProviderCollection
    {
        GridGroupRowPosition GroupRowPosition { get; set; }
        GridGroupSummariesPosition GroupSummariesPosition { get; set; }
    }

    interface IIndexOfItem
    {
        int GetIndexOfItem(object dataItem);
    }
}
