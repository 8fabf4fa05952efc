// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DelegateList<T>: a read-only list whose count and items come from two functions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.DataCollection
{
    /// <summary>
    /// A read-only list whose count and items are read through two functions when asked for.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class C1DelegateList<T> : IReadOnlyList<T>, IList
    {
        private readonly Func<int> _getCount;
        private readonly Func<int, T> _getItem;

        /// <summary>
        /// Creates the list.
        /// </summary>
        /// <param name="getCount">Gives the number of items.</param>
        /// <param name="getItem">Gives the item at an index.</param>
        public C1DelegateList(Func<int> getCount, Func<int, T> getItem)
        {
            _getCount = getCount;
            _getItem = getItem;
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count => _getCount();

        /// <summary>
        /// Gets the item at <paramref name="index"/>.
        /// </summary>
        public T this[int index] => index >= 0 && index < Count ? _getItem(index) : throw new ArgumentOutOfRangeException(nameof(index));

        object IList.this[int index] { get => this[index]; set => throw new NotSupportedException(); }

        /// <inheritdoc/>
        public bool IsReadOnly => true;

        /// <inheritdoc/>
        public bool IsFixedSize => true;

        /// <inheritdoc/>
        public bool IsSynchronized => false;

        /// <inheritdoc/>
        public object SyncRoot => this;

        /// <inheritdoc/>
        public int Add(object value) => throw new NotSupportedException();

        /// <inheritdoc/>
        public void Clear() => throw new NotSupportedException();

        /// <inheritdoc/>
        public bool Contains(object value) => IndexOf(value) >= 0;

        /// <inheritdoc/>
        public int IndexOf(object value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(this[i], value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <inheritdoc/>
        public void Insert(int index, object value) => throw new NotSupportedException();

        /// <inheritdoc/>
        public void Remove(object value) => throw new NotSupportedException();

        /// <inheritdoc/>
        public void RemoveAt(int index) => throw new NotSupportedException();

        /// <inheritdoc/>
        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }

        /// <summary>
        /// Enumerates the items.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
