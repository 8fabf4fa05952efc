using System.ComponentModel;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Reads property values by path.
    /// </summary>
    public static class ObjectEx
    {
        /// <summary>
        /// Reads the value at a dotted property path ("Address.City") of an item, passes it through an optional converter
        /// and converts it to <typeparamref name="T"/>. An empty path means the item itself.
        /// </summary>
        /// <param name="item">The item (may be null).</param>
        /// <param name="path">The property path.</param>
        /// <param name="converter">An optional converter.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The converter culture (the current culture when null).</param>
        /// <returns>The value, or the default of <typeparamref name="T"/> when the item or a value on the path is null.</returns>
        public static T GetPropertyValue<T>(this object item, string path, IValueConverter converter = null, object parameter = null, CultureInfo culture = null)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
            {
                // Each segment is looked up through TypeDescriptor, so properties supplied by
                // custom type descriptors are found as well as ordinary ones.
                foreach (string name in path.Split('.'))
                {
                    if (value == null)
                    {
                        // A null part-way along the path ends the walk; the null then becomes the
                        // default of T below.
                        break;
                    }
                    PropertyDescriptor property = TypeDescriptor.GetProperties(value)[name];
                    // An unknown segment name gives null rather than an exception.
                    value = property?.GetValue(value);
                }
            }
            if (converter != null)
            {
                // The converter also receives null values, so it can map a missing value to
                // something else.
                value = converter.Convert(value, typeof(T), parameter, culture ?? CultureInfo.CurrentCulture);
            }
            if (value is T result)
            {
                return result;
            }
            // Throws when the value cannot be converted to T.
            return (T)value.Convert(typeof(T));
        }
    }
}
