// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1DataCollectionList<T>: an IList<T> facade over a swappable data collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace C1.DataCollection
{
    /// <summary>
    /// An <see cref="IList{T}"/> over a data collection: reads come from it, changes go to it (they finish synchronously)
    /// and its notifications are passed on. Without a source given, the default storage of <see cref="DataCollection"/> is used.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public abstract class C1DataCollectionList<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged
    {
        private IDataCollection<T> _source;

        /// <summary>
        /// Creates the list over <paramref name="source"/> (null for the default storage).
        /// </summary>
        protected C1DataCollectionList(IDataCollection<T> source)
        {
            if (source != null)
            {
                Attach(source);
            }
        }

        /// <summary>
        /// Gets a new default storage (read once, when the list first needs it and no source was set).
        /// </summary>
        protected abstract IDataCollection<T> DataCollection { get; }

        /// <summary>
        /// Gets the data collection the list currently shows.
        /// </summary>
        internal IDataCollection<T> Source
        {
            get
            {
                if (_source == null)
                {
                    Attach(DataCollection);
                }
                return _source;
            }
        }

        /// <summary>
        /// Shows <paramref name="source"/> instead of the current collection and raises a Reset.
        /// </summary>
        protected void SetSource(IDataCollection<T> source)
        {
            if (_source != null)
            {
                _source.CollectionChanged -= OnSourceCollectionChanged;
                _source = null;
            }
            if (source != null)
            {
                Attach(source);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Attach(IDataCollection<T> source)
        {
            _source = source;
            _source.CollectionChanged += OnSourceCollectionChanged;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the items changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int Count => Source.Count;

        /// <summary>
        /// Gets or sets the item at <paramref name="index"/>.
        /// </summary>
        public T this[int index]
        {
            get => Source[index];
            set => Run(Source.CanReplace(index, value), () => Source.ReplaceAsync(index, value));
        }

        /// <summary>
        /// Gets whether the list is read-only (it is not; the collection refuses the changes it cannot make).
        /// </summary>
        public bool IsReadOnly => false;

        private static void Run(bool allowed, Func<System.Threading.Tasks.Task> change)
        {
            if (!allowed)
            {
                throw new NotSupportedException("The collection cannot make this change.");
            }
            change().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds <paramref name="item"/> at the end.
        /// </summary>
        public void Add(T item) => Insert(Count, item);

        /// <summary>
        /// Inserts <paramref name="item"/> at <paramref name="index"/>.
        /// </summary>
        public void Insert(int index, T item) => Run(Source.CanInsert(index, item), () => Source.InsertAsync(index, item));

        /// <summary>
        /// Removes the first occurrence of <paramref name="item"/>.
        /// </summary>
        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the item at <paramref name="index"/>.
        /// </summary>
        public void RemoveAt(int index) => Run(Source.CanRemove(index), () => Source.RemoveAsync(index));

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            if (Count > 0)
            {
                Run(Source.CanRemoveRange(0, Count), () => Source.RemoveRangeAsync(0, Count));
            }
        }

        /// <summary>
        /// Whether the list holds <paramref name="item"/>.
        /// </summary>
        public bool Contains(T item) => IndexOf(item) >= 0;

        /// <summary>
        /// The index of the first occurrence of <paramref name="item"/>, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < Count; i++)
            {
                if (comparer.Equals(Source[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies the items into <paramref name="array"/> from <paramref name="arrayIndex"/>.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = Source[i];
            }
        }

        /// <summary>
        /// Enumerates the items.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => Source.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
