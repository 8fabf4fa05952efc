using System;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Converts a value for display and back.
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>
        /// Converts a source value to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>The converted value.</returns>
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Converts a target value back to the source type.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>The converted value.</returns>
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
