/*
 * Converts values for binding. A string target gets formatted text. Another target gets converted
 * only when the value's type is not assignable to it; otherwise the value passes through
 * unchanged. ConvertBack converts in every case.
 */
using System;
using System.Globalization;
using System.Text;

namespace C1.Blazor.Core
{
	/// <summary>
	/// Represents default <see cref="IValueConverter"/> implementation.
	/// </summary>
	public class DefaultValueConverter : IValueConverter
	{
		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo language)
		{
			if (targetType == typeof(string))
			{
				return GetFormattedString(value, parameter as string);
			}
			else if (!targetType.IsAssignableFrom(value?.GetType()?.GetNonNullableType()))
			{
				return value.Convert(targetType);
			}
			return value;
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
		{
			return value.Convert(targetType);
		}

		/// <summary>
		/// Gets string representation of <paramref name="value"/> for the current culture.
		/// </summary>
		protected virtual string GetFormattedString(object value, string format)
		{
			// A format is applied only when it is not blank and the value is IFormattable. For
			// example, 3.5 with "F2" gives "3.50" under en-US. Otherwise ToString is used, and
			// null gives an empty string.
			if (!string.IsNullOrWhiteSpace(format) && value is IFormattable formattable)
			{
				return formattable.ToString(format, CultureInfo.CurrentCulture);
			}
			return value == null ? "" : value.ToString();
		}
	}
}
