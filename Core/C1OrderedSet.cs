using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// An ordered set of integers (typically item indices), stored as sorted, non-adjacent ranges.
    /// </summary>
    /// <remarks>
    /// Enumeration returns the values in ascending order.
    /// </remarks>
    public class C1OrderedSet : ICollection<int>
    {
        // sorted, disjoint and non-adjacent ranges [Start, End]
        private readonly List<(int Start, int End)> _ranges = new List<(int Start, int End)>();

        /// <summary>
        /// Initializes a new empty instance of the <see cref="C1OrderedSet"/> class.
        /// </summary>
        public C1OrderedSet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OrderedSet"/> class holding the values from <paramref name="from"/> to <paramref name="to"/>.
        /// </summary>
        /// <param name="from">The first value.</param>
        /// <param name="to">The last value (inclusive).</param>
        public C1OrderedSet(int from, int to)
        {
            // AddRange orders the bounds, so (5, 2) holds 2 to 5.
            AddRange(from, to);
        }

        /// <summary>
        /// Gets the number of values in the set.
        /// </summary>
        public int Count
        {
            get
            {
                // The count is summed over the ranges on every call: {1-3, 7} gives 3 + 1 = 4.
                int count = 0;
                foreach (var range in _ranges)
                {
                    count += range.End - range.Start + 1;
                }
                return count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the set is read-only (always <c>false</c>).
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Adds a value to the set.
        /// </summary>
        /// <param name="item">The value.</param>
        public void Add(int item)
        {
            AddRange(item, item);
        }

        /// <summary>
        /// Adds all the values between two bounds (in any order, inclusive).
        /// </summary>
        /// <param name="from">One bound.</param>
        /// <param name="to">The other bound.</param>
        internal void AddRange(int from, int to)
        {
            // The bounds may come in either order, so they are sorted first.
            int start = Math.Min(from, to);
            int end = Math.Max(from, to);
            int i = 0;
            // skip the ranges that end before the new one (and do not touch it)
            while (i < _ranges.Count && _ranges[i].End < start - 1)
            {
                // A range ending at start - 1 touches the new one and is not skipped. With [1,3],
                // adding 4 merges to [1,4], while adding 5 leaves [1,3] apart.
                i++;
            }
            // merge the ranges that overlap or touch the new one
            while (i < _ranges.Count && _ranges[i].Start <= end + 1)
            {
                // Example: with [1,2], [5,6], [9,9], adding 3..5 absorbs [1,2] and [5,6] into
                // [1,6]. [9,9] starts after 6 + 1 and stops the loop.
                start = Math.Min(start, _ranges[i].Start);
                end = Math.Max(end, _ranges[i].End);
                _ranges.RemoveAt(i);
            }
            // Inserting at i keeps the list sorted, disjoint and non-adjacent.
            _ranges.Insert(i, (start, end));
        }

        /// <summary>
        /// Removes a value from the set.
        /// </summary>
        /// <param name="item">The value.</param>
        /// <returns><c>true</c> if the value was in the set.</returns>
        public bool Remove(int item)
        {
            // Contains is checked first because RemoveRange does not report whether anything was
            // removed.
            if (!Contains(item))
            {
                return false;
            }
            RemoveRange(item, item);
            return true;
        }

        /// <summary>
        /// Removes all the values between two bounds (in any order, inclusive).
        /// </summary>
        /// <param name="from">One bound.</param>
        /// <param name="to">The other bound.</param>
        internal void RemoveRange(int from, int to)
        {
            int start = Math.Min(from, to);
            int end = Math.Max(from, to);
            // Walking backwards means the pieces inserted at i are never visited again. The lower
            // piece is inserted last, so it lands before the upper one: [1,10] minus 4..6 gives
            // [1,3], [7,10].
            for (int i = _ranges.Count - 1; i >= 0; i--)
            {
                var range = _ranges[i];
                if (range.End < start || range.Start > end)
                {
                    continue;
                }
                _ranges.RemoveAt(i);
                if (range.End > end)
                {
                    _ranges.Insert(i, (end + 1, range.End));
                }
                if (range.Start < start)
                {
                    _ranges.Insert(i, (range.Start, start - 1));
                }
            }
        }

        /// <summary>
        /// Removes all the values.
        /// </summary>
        public void Clear()
        {
            _ranges.Clear();
        }

        /// <summary>
        /// Returns whether the set holds a value.
        /// </summary>
        /// <param name="item">The value.</param>
        /// <returns><c>true</c> if the value is in the set.</returns>
        public bool Contains(int item)
        {
            // This binary search relies on the ranges being sorted and disjoint, so a lookup costs
            // O(log n) in the number of ranges.
            int lo = 0;
            int hi = _ranges.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (item < _ranges[mid].Start)
                {
                    hi = mid - 1;
                }
                else if (item > _ranges[mid].End)
                {
                    lo = mid + 1;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves up by <paramref name="count"/> every value greater than or equal to <paramref name="index"/>
        /// (after <paramref name="count"/> items were inserted at <paramref name="index"/>).
        /// </summary>
        /// <param name="index">The insertion index.</param>
        /// <param name="count">The number of inserted items.</param>
        internal void Shift(int index, int count)
        {
            // The ranges are rebuilt through AddRange so the pieces merge wherever they touch.
            // {2-5} after Shift(4, 2) gives {2-3, 6-7}.
            var values = new List<(int Start, int End)>(_ranges);
            _ranges.Clear();
            foreach (var range in values)
            {
                if (range.End < index)
                {
                    AddRange(range.Start, range.End);
                }
                else if (range.Start >= index)
                {
                    AddRange(range.Start + count, range.End + count);
                }
                else
                {
                    AddRange(range.Start, index - 1);
                    AddRange(index + count, range.End + count);
                }
            }
        }

        /// <summary>
        /// Removes the values from <paramref name="index"/> to <paramref name="index"/> + <paramref name="count"/> - 1 and moves down the greater ones
        /// (after <paramref name="count"/> items were removed at <paramref name="index"/>).
        /// </summary>
        /// <param name="index">The index of the first removed item.</param>
        /// <param name="count">The number of removed items.</param>
        internal void Shrink(int index, int count)
        {
            // The removed values go first. Closing the gap can then make ranges touch, and
            // AddRange merges them: {1-3, 7-9} after Shrink(4, 3) gives {1-6}.
            RemoveRange(index, index + count - 1);
            var values = new List<(int Start, int End)>(_ranges);
            _ranges.Clear();
            foreach (var range in values)
            {
                // After RemoveRange no range overlaps the removed span, so each range lies wholly
                // below index or at or above index + count.
                if (range.End < index)
                {
                    AddRange(range.Start, range.End);
                }
                else
                {
                    AddRange(range.Start - count, range.End - count);
                }
            }
        }

        /// <summary>
        /// Copies the values, in ascending order, to an array.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The index in the array where copying begins.</param>
        public void CopyTo(int[] array, int arrayIndex)
        {
            // The array must have room for Count values from arrayIndex on; otherwise the indexing
            // throws.
            foreach (int value in this)
            {
                array[arrayIndex++] = value;
            }
        }

        /// <summary>
        /// Returns an enumerator of the values in ascending order.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<int> GetEnumerator()
        {
            // The ranges are copied at the first MoveNext, so changing the set during enumeration
            // does not throw. The enumeration keeps yielding the values as they were.
            foreach (var range in _ranges.ToArray())
            {
                for (int i = range.Start; i <= range.End; i++)
                {
                    yield return i;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns whether another set holds the same values.
        /// </summary>
        /// <param name="other">The other set.</param>
        /// <returns><c>true</c> if both sets hold the same values.</returns>
        internal bool SetEquals(C1OrderedSet other)
        {
            // Comparing range lists is enough, because the sorted, non-adjacent form is unique:
            // equal sets always have identical lists.
            if (other == null || other._ranges.Count != _ranges.Count)
            {
                return false;
            }
            for (int i = 0; i < _ranges.Count; i++)
            {
                if (_ranges[i] != other._ranges[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a copy of the set.
        /// </summary>
        /// <returns>The copy.</returns>
        internal C1OrderedSet Clone()
        {
            var clone = new C1OrderedSet();
            // The ranges are value tuples, so the clone shares no state with this set.
            clone._ranges.AddRange(_ranges);
            return clone;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Single values print alone and runs print as start-end: {1, 2, 3, 7} gives "1-3, 7".
            return string.Join(", ", _ranges.ConvertAll(r => r.Start == r.End ? r.Start.ToString() : $"{r.Start}-{r.End}"));
        }
    }
}
