using System;
using System.Collections.Generic;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// A list of lengths (row heights or column widths) that answers offset queries (the sum of the lengths before an index) quickly.
    /// </summary>
    /// <remarks>
    /// New and cleared items take the default length. Offsets are kept in a binary indexed tree that is rebuilt
    /// after items are inserted, removed or moved.
    /// </remarks>
    public class C1LengthList
    {
        private readonly double _defaultSize;
        private readonly int _pageSize;
        private List<double> _items;
        private double[] _tree;
        private bool _treeValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1LengthList"/> class.
        /// </summary>
        /// <param name="count">The number of items.</param>
        /// <param name="defaultSize">The length of items that were not set.</param>
        /// <param name="pageSize">The number of items by which the storage grows.</param>
        public C1LengthList(int count, double defaultSize, int pageSize)
        {
            _defaultSize = defaultSize;
            // RoundUp divides by the page size, so it must be at least 1.
            _pageSize = Math.Max(1, pageSize);
            _items = new List<double>(RoundUp(count));
            for (int i = 0; i < count; i++)
            {
                _items.Add(defaultSize);
            }
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// Gets or sets the length of an item. Reading outside the list gives the default length; writing there is ignored.
        /// </summary>
        /// <param name="index">The item index.</param>
        public double this[int index]
        {
            get
            {
                return index >= 0 && index < _items.Count ? _items[index] : _defaultSize;
            }
            set
            {
                SetItem(index, value);
            }
        }

        /// <summary>
        /// Sets the length of an item.
        /// </summary>
        /// <param name="index">The item index.</param>
        /// <param name="value">The new length.</param>
        /// <returns>The change of the length (new minus old); 0 when nothing changed.</returns>
        public double SetItem(int index, double value)
        {
            if (index < 0 || index >= _items.Count)
            {
                return 0;
            }
            double delta = value - _items[index];
            // NaN, or infinity replacing infinity, gives a NaN delta, so the value is not stored
            // and the tree stays finite.
            if (delta == 0 || double.IsNaN(delta))
            {
                return 0;
            }
            _items[index] = value;
            // An invalid tree is rebuilt in full on the next offset query, so it needs no update
            // here.
            if (_treeValid)
            {
                // Item index maps to tree slot index + 1. Each step adds the lowest set bit to
                // reach the next node covering this item; for index 2 in 8 items, slots 3, 4 and 8
                // change.
                for (int i = index + 1; i <= _items.Count; i += i & -i)
                {
                    _tree[i] += delta;
                }
            }
            return delta;
        }

        /// <summary>
        /// Gets the sum of the lengths of the items before <paramref name="index"/> (the items [0, index)).
        /// </summary>
        /// <param name="index">The item index; values outside [0, Count] are clamped.</param>
        /// <returns>The offset of the item.</returns>
        public double GetOffset(int index)
        {
            index = Math.Max(0, Math.Min(index, _items.Count));
            EnsureTree();
            double sum = 0;
            // Removing the lowest set bit walks to the node covering the preceding block. Index 6
            // sums tree[6] (items 4..5) and tree[4] (items 0..3).
            for (int i = index; i > 0; i -= i & -i)
            {
                sum += _tree[i];
            }
            return sum;
        }

        /// <summary>
        /// Inserts items of the default length.
        /// </summary>
        /// <param name="index">The index of the first new item.</param>
        /// <param name="count">The number of items to insert.</param>
        public void InsertRange(int index, int count)
        {
            if (count <= 0)
            {
                return;
            }
            index = Math.Max(0, Math.Min(index, _items.Count));
            if (_items.Capacity < _items.Count + count)
            {
                _items.Capacity = RoundUp(_items.Count + count);
            }
            var values = new double[count];
            Array.Fill(values, _defaultSize);
            _items.InsertRange(index, values);
            _treeValid = false;
        }

        /// <summary>
        /// Removes items.
        /// </summary>
        /// <param name="index">The index of the first item to remove.</param>
        /// <param name="count">The number of items to remove.</param>
        public void RemoveRange(int index, int count)
        {
            index = Math.Max(0, index);
            count = Math.Min(count, _items.Count - index);
            if (count <= 0)
            {
                return;
            }
            _items.RemoveRange(index, count);
            _treeValid = false;
        }

        /// <summary>
        /// Moves items to another position.
        /// </summary>
        /// <param name="fromIndex">The index of the first item to move.</param>
        /// <param name="toIndex">The index the first item has after the move.</param>
        /// <param name="count">The number of items to move.</param>
        public void MoveRange(int fromIndex, int toIndex, int count)
        {
            if (count <= 0 || fromIndex == toIndex || fromIndex < 0 || fromIndex + count > _items.Count)
            {
                return;
            }
            var moved = _items.GetRange(fromIndex, count);
            _items.RemoveRange(fromIndex, count);
            // The target is clamped against the count after the removal, so toIndex is where the
            // first item ends up.
            _items.InsertRange(Math.Max(0, Math.Min(toIndex, _items.Count)), moved);
            _treeValid = false;
        }

        /// <summary>
        /// Resets items to the default length.
        /// </summary>
        /// <param name="index">The index of the first item to reset.</param>
        /// <param name="count">The number of items to reset.</param>
        public void ClearRange(int index, int count)
        {
            for (int i = Math.Max(0, index), to = Math.Min(_items.Count, index + count); i < to; i++)
            {
                // Each reset goes through SetItem, so a valid tree is kept up to date item by item
                // instead of being rebuilt.
                SetItem(i, _defaultSize);
            }
        }

        private int RoundUp(int count)
        {
            // Rounds up to a whole page; count 25 with page size 10 gives 30, and 0 stays 0.
            return (Math.Max(0, count) + _pageSize - 1) / _pageSize * _pageSize;
        }

        private void EnsureTree()
        {
            if (_treeValid)
            {
                return;
            }
            int n = _items.Count;
            // The tree is 1-based, so n items need n + 1 slots; slot 0 is never used.
            if (_tree == null || _tree.Length < n + 1)
            {
                _tree = new double[RoundUp(n) + 1];
            }
            // A reused array still holds old sums, including slots past n, so it must be zeroed
            // before the build adds into it.
            Array.Clear(_tree, 0, _tree.Length);
            for (int i = 1; i <= n; i++)
            {
                _tree[i] += _items[i - 1];
                // Linear build: each node first receives its own item, then passes its finished
                // sum to the next node that covers it. For n = 4, tree[2] = items 0..1 before it
                // is added into tree[4] = items 0..3.
                int parent = i + (i & -i);
                if (parent <= n)
                {
                    _tree[parent] += _tree[i];
                }
            }
            _treeValid = true;
        }
    }
}
