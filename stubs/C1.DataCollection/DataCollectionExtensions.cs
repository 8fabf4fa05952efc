// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// DataCollectionExtensions: the capability members (sort, filter, group, refresh, ...) as null-safe extensions,
// the conversions to a data collection and the filter-scope helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace C1.DataCollection
{
    /// <summary>
    /// The capability members of a data collection. Each accepts a null collection, and a collection without the
    /// capability, and then returns a neutral value (false, null, an empty list or a finished task).
    /// </summary>
    public static class DataCollectionExtensions
    {
        /// <summary>
        /// Gets whether the collection can sort by the given paths.
        /// </summary>
        public static bool CanSort<T>(this IDataCollection<T> dc, params string[] sortPaths) => dc is ISupportSorting s && s.CanSort(sortPaths);

        /// <summary>
        /// Gets the sort keys in order of precedence (empty when unsorted).
        /// </summary>
        public static IReadOnlyList<SortDescription> GetSortDescriptions<T>(this IDataCollection<T> dc) => (dc as ISupportSorting)?.SortDescriptions ?? Array.Empty<SortDescription>();

        /// <summary>
        /// Sorts the collection stably by the given keys; no key restores the source order.
        /// </summary>
        public static Task SortAsync<T>(this IDataCollection<T> dc, params SortDescription[] sortDescriptions) => (dc as ISupportSorting)?.SortAsync(sortDescriptions) ?? Task.CompletedTask;

        /// <summary>
        /// Sorts the collection by one property path.
        /// </summary>
        public static Task SortAsync<T>(this IDataCollection<T> dc, string sortPath, SortDirection direction = SortDirection.Ascending) => dc.SortAsync(new SortDescription(sortPath, direction));

        /// <summary>
        /// Gets whether the collection can filter.
        /// </summary>
        public static bool CanFilter<T>(this IDataCollection<T> dc) => dc is ISupportFiltering f && f.CanFilter;

        /// <summary>
        /// Gets the current filter, or null.
        /// </summary>
        public static FilterExpression GetFilterExpression<T>(this IDataCollection<T> dc) => (dc as ISupportFiltering)?.FilterExpression;

        /// <summary>
        /// Keeps only the items matching <paramref name="expression"/>; null shows every item.
        /// </summary>
        public static Task FilterAsync<T>(this IDataCollection<T> dc, FilterExpression expression) => (dc as ISupportFiltering)?.FilterAsync(expression) ?? Task.CompletedTask;

        /// <summary>
        /// Removes the filter.
        /// </summary>
        public static Task RemoveFilterAsync<T>(this IDataCollection<T> dc) => dc.FilterAsync(null);

        /// <summary>
        /// Gets the grouping levels, outermost first (empty when not grouped).
        /// </summary>
        public static IReadOnlyList<GroupDescription> GetGroupDescriptions<T>(this IDataCollection<T> dc) => (dc as ISupportGrouping)?.GroupDescriptions ?? Array.Empty<GroupDescription>();

        /// <summary>
        /// Groups the collection by the given levels; no level removes the grouping.
        /// </summary>
        public static Task GroupAsync<T>(this IDataCollection<T> dc, params GroupDescription[] groupDescriptions) => (dc as ISupportGrouping)?.GroupAsync(groupDescriptions) ?? Task.CompletedTask;

        /// <summary>
        /// Groups the collection by the given property paths, outermost first.
        /// </summary>
        public static Task GroupAsync<T>(this IDataCollection<T> dc, params string[] groupPaths) => dc.GroupAsync((groupPaths ?? Array.Empty<string>()).Select(p => new GroupDescription(p)).ToArray());

        /// <summary>
        /// Gets whether more items can be loaded.
        /// </summary>
        public static bool CanLoadMoreItems<T>(this IDataCollection<T> dc) => dc is ISupportIncrementalLoading l && l.HasMoreItems;

        /// <summary>
        /// Loads more items.
        /// </summary>
        public static Task LoadMoreItemsAsync<T>(this IDataCollection<T> dc) => (dc as ISupportIncrementalLoading)?.LoadMoreItemsAsync() ?? Task.CompletedTask;

        /// <summary>
        /// Gets whether the collection can re-read its source.
        /// </summary>
        public static bool CanRefresh<T>(this IDataCollection<T> dc) => dc is ISupportRefreshing r && r.CanRefresh;

        /// <summary>
        /// Re-reads the source and applies sort, filter and grouping again.
        /// </summary>
        public static Task RefreshAsync<T>(this IDataCollection<T> dc) => (dc as ISupportRefreshing)?.RefreshAsync() ?? Task.CompletedTask;

        /// <summary>
        /// Creates a new item of the collection's item type, or returns the default value.
        /// </summary>
        public static T CreateNewItem<T>(this IDataCollection<T> dc) => (dc as ISupportNewItem)?.CreateNewItem() is T item ? item : default;

        /// <summary>
        /// Gets the unsorted, unfiltered source of the collection (the collection itself when it has none).
        /// </summary>
        public static IEnumerable GetSource<T>(this IDataCollection<T> dc) => dc is ISupportSource s ? s.Source : dc;

        /// <summary>
        /// Removes the items at the given view indices (any order), from the last one to the first.
        /// </summary>
        public static async Task RemoveRangeAsync<T>(this IDataCollection<T> dc, IEnumerable<int> indices)
        {
            if (dc == null || indices == null)
            {
                return;
            }
            var sorted = indices.Distinct().OrderByDescending(i => i).ToList();
            for (int i = 0; i < sorted.Count;)
            {
                var count = 1;
                while (i + count < sorted.Count && sorted[i + count] == sorted[i] - count)
                {
                    count++;
                }
                var start = sorted[i] - count + 1;
                if (count > 1 && dc.CanRemoveRange(start, count))
                {
                    await dc.RemoveRangeAsync(start, count);
                }
                else
                {
                    for (int j = sorted[i]; j >= start; j--)
                    {
                        await dc.RemoveAsync(j);
                    }
                }
                i += count;
            }
        }

        /// <summary>
        /// Gets the type of the items: the element type of a typed enumerable (when it is not <see cref="object"/>),
        /// else the type of the first item that is not null.
        /// </summary>
        public static Type GetItemType(this IEnumerable source)
        {
            if (source == null)
            {
                return null;
            }
            var enumerable = source.GetType().GetInterfaces().Append(source.GetType())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>) && t.GetGenericArguments()[0] != typeof(object));
            if (enumerable != null)
            {
                return enumerable.GetGenericArguments()[0];
            }
            return source.Cast<object>().FirstOrDefault(o => o != null)?.GetType();
        }

        /// <summary>
        /// Gets a data collection over <paramref name="source"/>: the source itself when it is one, the current collection of a
        /// <see cref="C1DataCollectionList{T}"/>, otherwise a new <see cref="C1DataCollection{T}"/> (sortable, filterable, editable).
        /// </summary>
        public static IDataCollection<T> ToDataCollection<T>(this IEnumerable<T> source)
        {
            switch (source)
            {
                case IDataCollection<T> dc:
                    return dc;
                case C1DataCollectionList<T> list:
                    return list.Source;
                default:
                    return new C1DataCollection<T>(source);
            }
        }

        /// <summary>
        /// The same as <see cref="ToDataCollection{T}(IEnumerable{T})"/>.
        /// </summary>
        public static IDataCollection<T> AsDataCollection<T>(this IEnumerable<T> source) => source.ToDataCollection();

        /// <summary>
        /// Removes from a filter the expressions of the scope <paramref name="filterPath"/>: the operation expressions on that
        /// path at the top level, or inside the top-level And list. Returns null when nothing is left.
        /// </summary>
        public static FilterExpression RemoveExpressionInScope(this FilterExpression expression, string filterPath)
        {
            return expression.ReplaceExpressionInScope(filterPath, null);
        }

        /// <summary>
        /// Replaces in a filter the expressions of the scope <paramref name="filterPath"/> with <paramref name="newExpression"/>
        /// (added to the top-level And list when the scope has none yet).
        /// </summary>
        public static FilterExpression ReplaceExpressionInScope(this FilterExpression expression, string filterPath, FilterExpression newExpression)
        {
            var parts = expression is FilterNaryExpression nary && nary.FilterCombination == FilterCombination.And
                ? nary.Expressions.ToList()
                : expression == null ? new List<FilterExpression>() : new List<FilterExpression> { expression };
            var result = new List<FilterExpression>();
            var replaced = false;
            foreach (var part in parts)
            {
                if (GetScope(part) == filterPath)
                {
                    if (!replaced && newExpression != null)
                    {
                        result.Add(newExpression);
                    }
                    replaced = true;
                }
                else
                {
                    result.Add(part);
                }
            }
            if (!replaced && newExpression != null)
            {
                result.Add(newExpression);
            }
            return result.Count == 0 ? null : result.Count == 1 ? result[0] : new FilterNaryExpression(FilterCombination.And, result);
        }

        private static string GetScope(FilterExpression expression)
        {
            switch (expression)
            {
                case FilterOperationExpression operation:
                    return operation.FilterPath;
                case FilterNaryExpression nary when nary.Expressions.Count > 0:
                    var paths = nary.Expressions.Select(GetScope).Distinct().ToList();
                    return paths.Count == 1 ? paths[0] : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets a deferral that holds the change until disposed; every change here is handled synchronously, so it holds nothing.
        /// </summary>
        public static IDisposable GetDeferral(this NotifyCollectionChangedEventArgs e) => NoDeferral.Instance;

        private sealed class NoDeferral : IDisposable
        {
            public static readonly NoDeferral Instance = new NoDeferral();

            public void Dispose()
            {
            }
        }
    }
}
