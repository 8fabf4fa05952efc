// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// CollectionHelper: shared list plumbing (identity, list adapters, offsetting and diffing change notifications).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace C1.DataCollection
{
    internal static class CollectionHelper
    {
        /// <summary>
        /// Identity of items: the same reference, or equal values for value types.
        /// </summary>
        public static bool Same(object a, object b)
        {
            return ReferenceEquals(a, b) || (a != null && a.GetType().IsValueType && a.Equals(b));
        }

        /// <summary>
        /// Presents any enumerable as a read-only list: lists are read live, other enumerables are copied once.
        /// </summary>
        public static IReadOnlyList<T> AsReadOnlyList<T>(IEnumerable source)
        {
            switch (source)
            {
                case null:
                    return Array.Empty<T>();
                case IReadOnlyList<T> list:
                    return list;
                case IList list:
                    return new ListAdapter<T>(list);
                default:
                    return source.Cast<object>().Select(o => o is T t ? t : default).ToList();
            }
        }

        /// <summary>
        /// Whether items can be inserted into and removed from the list.
        /// </summary>
        public static bool CanResize<T>(IReadOnlyList<T> list)
        {
            if (list is IList nl)
            {
                return !nl.IsReadOnly && !nl.IsFixedSize;
            }
            return list is IList<T> gl && !gl.IsReadOnly;
        }

        /// <summary>
        /// Shifts the indices of a change notification by <paramref name="offset"/>.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Offset(NotifyCollectionChangedEventArgs e, int offset)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems != null && e.NewStartingIndex >= 0:
                    return new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.NewStartingIndex + offset);
                case NotifyCollectionChangedAction.Remove when e.OldItems != null && e.OldStartingIndex >= 0:
                    return new NotifyCollectionChangedEventArgs(e.Action, e.OldItems, e.OldStartingIndex + offset);
                case NotifyCollectionChangedAction.Replace when e.NewItems != null && e.OldItems != null && e.NewStartingIndex >= 0:
                    return new NotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.OldItems, e.NewStartingIndex + offset);
                case NotifyCollectionChangedAction.Move when (e.NewItems ?? e.OldItems) != null && e.NewStartingIndex >= 0 && e.OldStartingIndex >= 0:
                    return new NotifyCollectionChangedEventArgs(e.Action, e.NewItems ?? e.OldItems, e.NewStartingIndex + offset, e.OldStartingIndex + offset);
                default:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            }
        }

        /// <summary>
        /// The number of items of the parts before <paramref name="partIndex"/>.
        /// </summary>
        public static int OffsetOf<T>(IList<IReadOnlyList<T>> parts, int partIndex)
        {
            var offset = 0;
            for (int i = 0; i < partIndex; i++)
            {
                offset += parts[i]?.Count ?? 0;
            }
            return offset;
        }

        /// <summary>
        /// Finds the part holding the global <paramref name="index"/>; with <paramref name="forInsert"/>, the end of the last part counts too.
        /// </summary>
        public static bool Locate<T>(IList<IReadOnlyList<T>> parts, int index, bool forInsert, out IReadOnlyList<T> part, out int localIndex)
        {
            var offset = 0;
            for (int i = 0; i < parts.Count; i++)
            {
                var count = parts[i]?.Count ?? 0;
                if (index >= offset && (index < offset + count || (forInsert && index == offset + count && i == parts.Count - 1)))
                {
                    part = parts[i];
                    localIndex = index - offset;
                    return true;
                }
                offset += count;
            }
            part = null;
            localIndex = -1;
            return false;
        }

        /// <summary>
        /// The loaded items of concatenated parts between two global indices (both included): what a data collection part
        /// reports as loaded, every item of another list.
        /// </summary>
        public static IEnumerable<ILoadedItem<T>> LoadedItems<T>(IList<IReadOnlyList<T>> parts, int? fromIndex, int? toIndex)
        {
            var offset = 0;
            foreach (var part in parts.ToList())
            {
                var count = part?.Count ?? 0;
                var from = Math.Max(fromIndex ?? 0, offset) - offset;
                var to = Math.Min(toIndex ?? int.MaxValue, offset + count - 1) - offset;
                if (from <= to)
                {
                    if (part is IDataCollection<T> dc)
                    {
                        foreach (var item in dc.GetLoadedItems(from, to))
                        {
                            yield return new LoadedItem<T>(item.Index + offset, item.Item);
                        }
                    }
                    else
                    {
                        for (int i = from; i <= to; i++)
                        {
                            yield return new LoadedItem<T>(i + offset, part[i]);
                        }
                    }
                }
                offset += count;
            }
        }

        /// <summary>
        /// Describes the change from <paramref name="oldList"/> to <paramref name="newList"/> as one Add, Remove, Replace or Move
        /// with exact indices when it is one, otherwise as a Reset; no notification when nothing changed.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Diff<X>(IList<X> oldList, IList<X> newList)
        {
            int n = oldList.Count, m = newList.Count, p = 0;
            while (p < n && p < m && Same(oldList[p], newList[p]))
            {
                p++;
            }
            if (p == n && p == m)
            {
                return null;
            }
            int so = n - 1, sn = m - 1;
            while (so >= p && sn >= p && Same(oldList[so], newList[sn]))
            {
                so--;
                sn--;
            }
            int oldLength = so - p + 1, newLength = sn - p + 1;
            if (oldLength == 0)
            {
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, Range(newList, p, newLength), p);
            }
            if (newLength == 0)
            {
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, Range(oldList, p, oldLength), p);
            }
            if (oldLength == 1 && newLength == 1)
            {
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, Range(newList, p, 1), Range(oldList, p, 1), p);
            }
            if (oldLength == newLength)
            {
                if (Same(oldList[p], newList[sn]) && SameRange(oldList, p + 1, newList, p, oldLength - 1))
                {
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, Range(oldList, p, 1), sn, p);
                }
                if (Same(oldList[so], newList[p]) && SameRange(oldList, p, newList, p + 1, oldLength - 1))
                {
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, Range(oldList, so, 1), p, so);
                }
            }
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        }

        private static bool SameRange<X>(IList<X> a, int ia, IList<X> b, int ib, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!Same(a[ia + i], b[ib + i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static IList Range<X>(IList<X> list, int index, int count)
        {
            var result = new List<X>(count);
            for (int i = 0; i < count; i++)
            {
                result.Add(list[index + i]);
            }
            return result;
        }
    }
}
