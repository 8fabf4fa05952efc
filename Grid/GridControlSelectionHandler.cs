/*
 * Keeps a grid's selected ranges and changes them through a cancellable changing/changed event
 * pair. Incoming ranges are normalized first: a negative row index widens a range to all rows, a
 * negative column index to all columns, everything is clipped to the navigable area, and ranges
 * that fall outside are dropped. MoveSelection does nothing when the new list equals the current
 * one. Otherwise it raises SelectionChanging, stores the ranges from the event args so handlers
 * can replace them, repaints the old and new ranges, and raises SelectionChanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.Grid
{
    internal class GridControlSelectionHandler
    {
        private C1GridControl Grid
        {
            get; set;
        }
        private GridControlAdapter Adapter
        {
            get { return Grid.Adapter; }
        }
        public GridControlSelectionHandler(C1GridControl grid)
        {
            Grid = grid;
        }

        public IReadOnlyList<GridControlRange> SelectedRanges
        {
            get; private set;
        }

        public GridControlRange NavigableRange { get { return Adapter.NavigableRange; } }

        public void Select(IEnumerable<GridControlRange> ranges)
        { 
            // GetSelectionRange returns IReadOnlyList, so this call binds to the private overload
            // and the ranges are not coerced a second time.
            MoveSelection(GetSelectionRange(ranges), true, true);
        }

        internal IReadOnlyList<GridControlRange> GetSelectionRange(IEnumerable<GridControlRange> ranges)
        {
            // Null input or disabled selection gives null, which MoveSelection treats as clearing
            // the selection.
            if (ranges == null || !Adapter.IsSelectionEnabled)
                return null;
            var coerced = CoerceSelectedRanges(ranges);
            coerced = coerced?.Select(rng => rng.Intersection(NavigableRange)).ToArray();
            if (coerced == null || coerced.Count == 0)
                return null;
            // In single-range mode only the first coerced range is kept; each range is passed
            // through the adapter's own GetSelectionRange.
            return Adapter.IsMultiRangeSelection ? coerced.Select(r => Adapter.GetSelectionRange(r)).ToArray() : new [] { Adapter.GetSelectionRange(coerced[0]) };
        }

        internal IReadOnlyList<GridControlRange> CoerceSelectedRanges(IEnumerable<GridControlRange> ranges)
        {
            var l = new List<GridControlRange>();
            if (ranges != null)
            {
                foreach (var r in ranges)
                {
                    if (r != null)
                    {
                        var res = r;
                        // A row index below zero means whole columns: rows 0 to RowsCount over the
                        // given columns; a negative column means whole rows. Both together give
                        // the full grid.
                        if (r.Row < 0)
                            res = new GridControlRange(0, r.Column, Adapter.RowsCount, r.ColumnsCount);
                        if (r.Column < 0)
                            res = new GridControlRange(res.Row, 0, res.RowsCount, Adapter.ColumnsCount);
                        res = res.Intersection(NavigableRange);
                        if (res != null)
                            l.Add(res);
                    }
                }
            }
 
            // An empty result is returned as null, not an empty list, so "no selection" has one
            // form.
            return l.Count > 0 ? l : null;
        }

        private static bool AreSameCollectionRanges(IReadOnlyList<GridControlRange> ranges1, IReadOnlyList<GridControlRange> ranges2)
        {
            // Two nulls or the same instance are equal; otherwise ranges are compared in order, so
            // the same ranges in a different order count as a change.
            if (ranges1 == ranges2)
                return true;
            if (ranges1 == null || ranges2 == null)
                return false;
            return ranges1.SequenceEqual(ranges2);
        }

        /// <summary>
        /// it is strongly recommended to not pass the object being equal to SelectedRanges property value to this parameter to not rise an unwanted event SelectionChanging/Changed.
        /// </summary>
        public void MoveSelection(IEnumerable<GridControlRange> selection, bool repaintSelection, bool cancellable)
        {
            MoveSelection(CoerceSelectedRanges(selection), repaintSelection, cancellable);
        }
        /// <summary>
        /// it is strongly recommended to not pass the object being equal to SelectedRanges property value to this parameter to not rise an unwanted event SelectionChanging/Changed.
        /// </summary>
        private void MoveSelection(IReadOnlyList<GridControlRange> selection, bool repaintSelection, bool cancellable)
        {
            if (AreSameCollectionRanges(SelectedRanges, selection))
                return;
            var changing = new GridControlSelectionEventArgs(cancellable, selection);
            Adapter.OnSelectionChanging(changing);
            if (changing.Cancel)
                return;
            var curr = SelectedRanges;
            // Handlers may replace CellRanges in SelectionChanging, so the stored selection is
            // taken from the event args, not from the argument.
            SelectedRanges = changing.CellRanges;
            if (repaintSelection)
            {
                // Both the previous and the new ranges are refreshed, so cells leaving the
                // selection are redrawn too.
                if(curr != null)
                    Adapter.RefreshSelectedRanges(curr);
                if(SelectedRanges != null)
                    Adapter.RefreshSelectedRanges(SelectedRanges);
            }
            Adapter.OnSelectionChanged(changing);
        }
    }
}
