using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Keeps the selected indices of a list and applies the click/keyboard selection rules of a <see cref="C1SelectionMode"/>.
    /// </summary>
    /// <remarks>
    /// In <see cref="C1SelectionMode.Single"/> mode at most one index is selected.
    /// In <see cref="C1SelectionMode.MultiRange"/> mode, Ctrl toggles one index and Shift selects the range from the anchor
    /// (the index of the last change made without Shift) to the given index; Ctrl+Shift adds that range to the selection.
    /// Negative indices are ignored.
    /// </remarks>
    public class C1RangeSelectionManager
    {
        /// <summary>
        /// -1 means no anchor; Shift then acts as a plain click or a Ctrl toggle.
        /// </summary>
        private int _anchor = -1;

        /// <summary>
        /// Occurs when the set of selected indices changes.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs<int>> SelectionChanged;

        /// <summary>
        /// Gets the selected indices, in ascending order.
        /// </summary>
        public C1OrderedSet SelectedItems { get; } = new C1OrderedSet();

        /// <summary>
        /// Gets or sets the selection mode (<see cref="C1SelectionMode.Single"/> by default).
        /// </summary>
        public C1SelectionMode SelectionMode { get; set; } = C1SelectionMode.Single;

        /// <summary>
        /// Applies a selection request on an index.
        /// </summary>
        /// <param name="index">The index of the item.</param>
        /// <param name="select">Whether the item is to be selected (<c>false</c>: unselected when Ctrl is pressed).</param>
        /// <param name="ctrl">Whether Ctrl is pressed (toggle one item, or add a range to the selection with Shift).</param>
        /// <param name="shift">Whether Shift is pressed (select the range from the anchor).</param>
        public void HandleSelectionChange(int index, bool select, bool ctrl, bool shift)
        {
            if (index < 0)
            {
                return;
            }
            // The copy lets RaiseIfChanged compare sets: clicking the only selected item again
            // raises nothing.
            var oldSelection = SelectedItems.Clone();
            if (!IsMultiple)
            {
                SelectedItems.Clear();
                // Ctrl with select false leaves nothing selected; any other request makes the
                // index the only one.
                if (select || !ctrl)
                {
                    SelectedItems.Add(index);
                }
                _anchor = index;
            }
            else if (shift && _anchor >= 0)
            {
                if (!ctrl)
                {
                    SelectedItems.Clear();
                }
                // The anchor is kept, so successive Shift clicks all extend from the same index.
                SelectedItems.AddRange(_anchor, index);
            }
            else if (ctrl)
            {
                if (select)
                {
                    SelectedItems.Add(index);
                }
                else
                {
                    SelectedItems.Remove(index);
                }
                _anchor = index;
            }
            else
            {
                SelectedItems.Clear();
                SelectedItems.Add(index);
                _anchor = index;
            }
            RaiseIfChanged(oldSelection);
        }

        /// <summary>
        /// Updates the selection after <paramref name="count"/> items were inserted at <paramref name="index"/>:
        /// the selected indices from <paramref name="index"/> on move up by <paramref name="count"/>.
        /// </summary>
        /// <param name="index">The insertion index.</param>
        /// <param name="count">The number of inserted items.</param>
        public void Shift(int index, int count)
        {
            var oldSelection = SelectedItems.Clone();
            SelectedItems.Shift(index, count);
            // An anchor at the insertion index moves with it, as the selected indices do.
            if (_anchor >= index)
            {
                _anchor += count;
            }
            RaiseIfChanged(oldSelection);
        }

        /// <summary>
        /// Updates the selection after <paramref name="count"/> items were removed at <paramref name="index"/>:
        /// the removed indices leave the selection and the following ones move down by <paramref name="count"/>.
        /// </summary>
        /// <param name="index">The index of the first removed item.</param>
        /// <param name="count">The number of removed items.</param>
        public void Shrink(int index, int count)
        {
            var oldSelection = SelectedItems.Clone();
            SelectedItems.Shrink(index, count);
            // Example: Shrink(3, 2) removes 3 and 4; an anchor at 6 becomes 4, one at 4 is lost
            // (-1).
            if (_anchor >= index + count)
            {
                _anchor -= count;
            }
            else if (_anchor >= index)
            {
                _anchor = -1;
            }
            RaiseIfChanged(oldSelection);
        }

        /// <summary>
        /// Unselects all the items.
        /// </summary>
        public void ClearSelection()
        {
            var oldSelection = SelectedItems.Clone();
            SelectedItems.Clear();
            _anchor = -1;
            RaiseIfChanged(oldSelection);
        }

        /// <summary>
        /// Day is a single-selection mode like Single; every other mode allows several indices.
        /// </summary>
        private bool IsMultiple => SelectionMode != C1SelectionMode.Single && SelectionMode != C1SelectionMode.Day;

        private void RaiseIfChanged(C1OrderedSet oldSelection)
        {
            if (!oldSelection.SetEquals(SelectedItems))
            {
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs<int>());
            }
        }
    }
}
