using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The data items of the rows selected in a <see cref="FlexGrid"/>. Changing the collection changes the selection.
    /// </summary>
    public class GridSelectedItemsCollection : IList<object>, IList, INotifyCollectionChanged
    {
        /// <summary>
        /// The collection stores no items. Every member reads or changes the grid's selection.
        /// </summary>
        private readonly FlexGrid _grid;

        internal GridSelectedItemsCollection(FlexGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// Occurs when the selected items change.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private IReadOnlyList<GridRow> Rows => _grid.SelectedRows;

        /// <summary>
        /// Gets or sets the selected item at the specified index.
        /// </summary>
        public object this[int index]
        {
            // A null row reads as a null item.
            get => Rows[index]?.DataItem;
            set => _grid.ReplaceSelectedItem(index, value);
        }

        /// <summary>
        /// Gets the number of selected items.
        /// </summary>
        public int Count => Rows.Count;

        /// <summary>
        /// Gets whether the collection is read-only (false).
        /// </summary>
        public bool IsReadOnly => false;

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        /// <summary>
        /// Selects the row of the specified item.
        /// </summary>
        public void Add(object item)
        {
            _grid.InsertSelectedItem(Count, item);
        }

        int IList.Add(object value)
        {
            Add(value);
            // Returns the first selected row whose item equals value, or -1 if no such row ends up
            // selected.
            return IndexOf(value);
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void Clear()
        {
            // Selecting an empty set of ranges clears the selection.
            _grid.Select(Array.Empty<GridCellRange>(), false);
        }

        /// <summary>
        /// Gets whether the row of the specified item is selected.
        /// </summary>
        public bool Contains(object item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Copies the selected items to an array.
        /// </summary>
        public void CopyTo(object[] array, int arrayIndex)
        {
            // The array needs room for Count items starting at arrayIndex.
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var item in this)
            {
                array.SetValue(item, index++);
            }
        }

        /// <summary>
        /// Gets the enumerator of the selected items.
        /// </summary>
        public IEnumerator<object> GetEnumerator()
        {
            // A snapshot, so changing the selection while enumerating does not affect the loop.
            return Rows.Select(row => row?.DataItem).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets the index of the specified item among the selected items.
        /// </summary>
        public int IndexOf(object item)
        {
            var rows = Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                // object.Equals, so a null item matches a row whose DataItem is null. With
                // duplicate items the first match wins.
                if (Equals(rows[i]?.DataItem, item))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Selects the row of the specified item.
        /// </summary>
        public void Insert(int index, object item)
        {
            _grid.InsertSelectedItem(index, item);
        }

        /// <summary>
        /// Unselects the row of the specified item.
        /// </summary>
        public bool Remove(object item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            _grid.RemoveSelectedItem(index, item);
            return true;
        }

        void IList.Remove(object value)
        {
            Remove(value);
        }

        /// <summary>
        /// Unselects the row of the item at the specified index.
        /// </summary>
        public void RemoveAt(int index)
        {
            // The item is read before the row is unselected.
            _grid.RemoveSelectedItem(index, this[index]);
        }

        internal void RaiseReset()
        {
            // Only Reset is raised, and listeners must re-read the whole collection.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
