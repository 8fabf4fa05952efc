using System;
using System.Globalization;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A value of a <see cref="ChecklistFilter"/> and whether it is kept.
    /// </summary>
    public class ChecklistItem
    {
        /// <summary>
        /// Internal, so items are only created inside this assembly.
        /// </summary>
        internal ChecklistItem(object value, bool isChecked)
        {
            Value = value;
            IsChecked = isChecked;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets the text shown for the value.
        /// </summary>
        public string DisplayValue
        {
            // A null Value gives an empty string. Numbers and dates follow the current culture, so
            // the decimal separator varies.
            get { return Convert.ToString(Value, CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// Gets whether the items with this value are kept.
        /// </summary>
        public bool IsChecked { get; internal set; }
    }
}
