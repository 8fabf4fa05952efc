/*
 * Removes the rows covered by a set of selected cell ranges from their data collections. Nothing
 * happens if the grid is read-only or if the current row edit cannot be finished. Row indices are
 * merged, ordered and grouped by SplitRanges. Each group is then removed in one call when its
 * collection allows it, otherwise row by row. While a removal is awaited, the affected indices sit
 * in _removingRows and _editingRowState is Removing, and the finally blocks restore both even if
 * the removal throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using C1.DataCollection;
using System.ComponentModel.DataAnnotations;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The <see cref="FlexGrid"/> control contains collections of rows and columns which you can use to control formatting, sorting and editing.
    /// </summary>
    public partial class FlexGrid
    {
        #region All indexed properties
        private GridRow GetRowAt(int i)
        {
            return Rows[i];
        }
        #endregion

        #region Removing Rows
        private async Task RemoveSelectedRowsAsync(IReadOnlyList<GridCellRange> ranges)
        {
            // Pending row edits are cancelled first, and if FinishRowEditing returns false nothing
            // is removed.
            if (!IsReadOnly && await FinishRowEditing(cancelEdits: true, cancellable: true))
            {
                // Overlapping ranges are flattened to unique ascending indices, e.g. rows 2–3 and
                // rows 3–5 give 2, 3, 4, 5.
                GridRow[] rows = ranges
                    .SelectMany(r => Enumerable.Range(r.Row, r.RowsCount))
                    .Distinct()
                    .OrderBy(i => i)
                    .Select(i => Rows[i])
                    .ToArray();
                foreach (var (start, dc, range) in SplitRanges(rows))
                {
                    if (dc.CanRemoveRange(start, range.Count))
                    {
                        // Indices are copied before the await so the finally block takes out the
                        // same entries that are added here.
                        List<int> deletedRowCache = range.Select(r => r.Index).ToList();
                        _removingRows.AddRange(deletedRowCache);
                        foreach (int row in _removingRows)
                            Refresh(GridCellType.RowHeader, new(row));
                        _editingRowState = GridRowEditingState.Removing;
                        try
                        {
                            await dc.RemoveRangeAsync(start, range.Count);
                        }
                        finally
                        {
                            // Takes out the contiguous block added above, located by its first
                            // index.
                            _removingRows.RemoveRange(_removingRows.IndexOf(deletedRowCache[0]), deletedRowCache.Count);
                            _editingRowState = GridRowEditingState.Normal;
                        }
                    }
                    else
                    {
                        foreach (var row in range)
                        {
                            // Rows whose collection refuses removal are skipped; the rest are
                            // removed one at a time.
                            if (row?.DataCollection?.CanRemove(row.DataIndex) == true)
                            {
                                int index = row.Index;
                                _removingRows.Add(index);
                                _editingRowState = GridRowEditingState.Removing;
                                Refresh(GridCellType.RowHeader, new(index));
                                try
                                {
                                    await row.DataCollection.RemoveAsync(row.DataIndex);
                                }
                                finally
                                {
                                    _removingRows.Remove(index);
                                    _editingRowState = GridRowEditingState.Normal;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Removing Rows
    }
}
