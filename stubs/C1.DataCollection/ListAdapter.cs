// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ListAdapter<T>: reads a non-generic IList live as an IReadOnlyList<T>.
using System.Collections;
using System.Collections.Generic;

namespace C1.DataCollection
{
    internal sealed class ListAdapter<T> : IReadOnlyList<T>, IList
    {
        private readonly IList _list;

        public ListAdapter(IList list)
        {
            _list = list;
        }

        public T this[int index] => _list[index] is T t ? t : default;

        public int Count => _list.Count;

        public bool IsFixedSize => _list.IsFixedSize;

        public bool IsReadOnly => _list.IsReadOnly;

        public bool IsSynchronized => false;

        public object SyncRoot => _list.SyncRoot;

        object IList.this[int index] { get => _list[index]; set => _list[index] = value; }

        public int Add(object value) => _list.Add(value);

        public void Clear() => _list.Clear();

        public bool Contains(object value) => _list.Contains(value);

        public int IndexOf(object value) => _list.IndexOf(value);

        public void Insert(int index, object value) => _list.Insert(index, value);

        public void Remove(object value) => _list.Remove(value);

        public void RemoveAt(int index) => _list.RemoveAt(index);

        public void CopyTo(System.Array array, int index) => _list.CopyTo(array, index);

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
