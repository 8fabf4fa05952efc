using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Maps the values of a <see cref="GridColumn"/> to display texts, using a list of items
    /// (<see cref="SelectedValuePath"/> gives the value of an item, <see cref="DisplayMemberPath"/> its text).
    /// </summary>
    public class GridDataMap
    {
        /// <summary>
        /// Gets or sets the items of the map.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// Gets or sets the path of the property that gives the display text of an item.
        /// </summary>
        public string DisplayMemberPath { get; set; }

        /// <summary>
        /// Gets or sets the path of the property that gives the value of an item.
        /// </summary>
        public string SelectedValuePath { get; set; }

        /// <summary>
        /// Gets the items of the map.
        /// </summary>
        public IEnumerable<object> DataCollection => ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>
        /// Gets the display texts of the items.
        /// </summary>
        public IEnumerable<string> DisplayValues => DataCollection.Select(item => GetPath(item, DisplayMemberPath)?.ToString() ?? string.Empty);

        /// <summary>
        /// Gets the display text of the item whose value is <paramref name="value"/>, or null if there is none.
        /// </summary>
        /// <param name="value">The value to look up.</param>
        public string GetDisplayValue(object value)
        {
            // Returns the first match. Values compare with object.Equals, so a boxed int never
            // equals a boxed long of the same number.
            var item = DataCollection.FirstOrDefault(i => Equals(GetPath(i, SelectedValuePath), value));
            // A null item in the list is treated the same as no match.
            return item == null ? null : GetPath(item, DisplayMemberPath)?.ToString();
        }

        /// <summary>
        /// Gets the value of the item whose display text is <paramref name="text"/>, or null if there is none.
        /// </summary>
        /// <param name="text">The display text to look up.</param>
        public object GetValue(string text)
        {
            // The text match ignores case using the current culture, and the first matching item
            // wins.
            var item = DataCollection.FirstOrDefault(i => string.Equals(GetPath(i, DisplayMemberPath)?.ToString(), text, StringComparison.CurrentCultureIgnoreCase));
            return item == null ? null : GetPath(item, SelectedValuePath);
        }

        private static object GetPath(object item, string path)
        {
            // With an empty path the item itself is the value or text.
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }
            foreach (var part in path.Split('.'))
            {
                // Each dotted segment is read as a property by reflection. A missing property or a
                // null value along the way yields null.
                item = item?.GetType().GetProperty(part)?.GetValue(item);
            }
            return item;
        }
    }
}
