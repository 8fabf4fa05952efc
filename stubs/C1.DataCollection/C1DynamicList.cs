// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DynamicList<T>: a sparse list of slots kept in pages, with range insert, remove, clear and move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.DataCollection
{
    /// <summary>
    /// A list of <see cref="Count"/> slots where only the set (non-default) slots take memory, kept in pages of a fixed size.
    /// An unset slot reads as the default value.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class C1DynamicList<T>
    {
        private readonly int _pageSize;
        private readonly Dictionary<int, T[]> _pages = new Dictionary<int, T[]>();

        /// <summary>
        /// Creates a list of <paramref name="count"/> unset slots.
        /// </summary>
        /// <param name="count">The number of slots.</param>
        /// <param name="pageSize">The number of slots a page holds.</param>
        public C1DynamicList(int count, int pageSize)
        {
            Count = count;
            _pageSize = Math.Max(1, pageSize);
        }

        /// <summary>
        /// Gets the number of slots.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Gets or sets the item of a slot.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return _pages.TryGetValue(index / _pageSize, out var page) ? page[index % _pageSize] : default;
            }
            set
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                Set(index, value);
            }
        }

        private void Set(int index, T value)
        {
            var pageIndex = index / _pageSize;
            if (!_pages.TryGetValue(pageIndex, out var page))
            {
                if (EqualityComparer<T>.Default.Equals(value, default))
                {
                    return;
                }
                page = new T[_pageSize];
                _pages.Add(pageIndex, page);
            }
            page[index % _pageSize] = value;
        }

        /// <summary>
        /// Enumerates the slots between <paramref name="fromIndex"/> and <paramref name="toIndex"/> (both included; all by default)
        /// as (index, item), only the set ones when <paramref name="onlyNonDefault"/>.
        /// </summary>
        public IEnumerable<Tuple<int, T>> GetItems(bool onlyNonDefault, int? fromIndex = null, int? toIndex = null)
        {
            var from = Math.Max(0, fromIndex ?? 0);
            var to = Math.Min(Count - 1, toIndex ?? int.MaxValue);
            if (!onlyNonDefault)
            {
                for (int i = from; i <= to; i++)
                {
                    yield return Tuple.Create(i, this[i]);
                }
                yield break;
            }
            foreach (var pageIndex in _pages.Keys.OrderBy(k => k).ToList())
            {
                if (!_pages.TryGetValue(pageIndex, out var page))
                {
                    continue;
                }
                for (int j = 0; j < _pageSize; j++)
                {
                    var index = pageIndex * _pageSize + j;
                    if (index >= from && index <= to && !EqualityComparer<T>.Default.Equals(page[j], default))
                    {
                        yield return Tuple.Create(index, page[j]);
                    }
                }
            }
        }

        private List<Tuple<int, T>> TakeItems(int fromIndex, int toIndex)
        {
            var items = GetItems(true, fromIndex, toIndex).ToList();
            foreach (var item in items)
            {
                Set(item.Item1, default);
            }
            return items;
        }

        private void Put(IEnumerable<Tuple<int, T>> items, int shift)
        {
            foreach (var item in items)
            {
                Set(item.Item1 + shift, item.Item2);
            }
        }

        private void Compact()
        {
            foreach (var pageIndex in _pages.Where(p => p.Value.All(v => EqualityComparer<T>.Default.Equals(v, default))).Select(p => p.Key).ToList())
            {
                _pages.Remove(pageIndex);
            }
        }

        /// <summary>
        /// Inserts <paramref name="count"/> unset slots at <paramref name="index"/>.
        /// </summary>
        public void InsertRange(int index, int count)
        {
            var moved = TakeItems(index, Count - 1);
            Count += count;
            Put(moved, count);
            Compact();
        }

        /// <summary>
        /// Removes <paramref name="count"/> slots at <paramref name="index"/>.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            count = Math.Max(0, Math.Min(count, Count - index));
            TakeItems(index, index + count - 1);
            var moved = TakeItems(index + count, Count - 1);
            Count -= count;
            Put(moved, -count);
            Compact();
        }

        /// <summary>
        /// Unsets <paramref name="count"/> slots at <paramref name="index"/>.
        /// </summary>
        public void ClearRange(int index, int count)
        {
            TakeItems(index, index + count - 1);
            Compact();
        }

        /// <summary>
        /// Moves <paramref name="count"/> slots from <paramref name="fromIndex"/> so that they start at <paramref name="toIndex"/>
        /// (as a collection Move does: <paramref name="toIndex"/> is the index after the move).
        /// </summary>
        public void MoveRange(int fromIndex, int toIndex, int count)
        {
            if (fromIndex == toIndex || count <= 0)
            {
                return;
            }
            var block = TakeItems(fromIndex, fromIndex + count - 1);
            if (toIndex > fromIndex)
            {
                Put(TakeItems(fromIndex + count, toIndex + count - 1), -count);
            }
            else
            {
                Put(TakeItems(toIndex, fromIndex - 1), count);
            }
            Put(block, toIndex - fromIndex);
            Compact();
        }
    }
}
