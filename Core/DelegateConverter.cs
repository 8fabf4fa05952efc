using System;
using System.Globalization;

namespace C1.Blazor.Core
{
	/// <summary>
	/// Provides two delegates that can be used to convert a data value:
	/// one applied when the data value has to be converted for use by the user interface element;
	/// another applied when data value has to be converted back before being assigned to the data source.
	/// </summary>
	public class DelegateConverter : IValueConverter
	{
		/// <summary>
		/// Either delegate may be null; the matching method then returns null instead of invoking
		/// it.
		/// </summary>
		private Func<object, Type, object, CultureInfo, object> _converterFunction;
		private Func<object, Type, object, CultureInfo, object> _converterBackFunction;

		/// <summary>
		/// Private, so instances come only from the Create overloads.
		/// </summary>
		private DelegateConverter(Func<object, Type, object, CultureInfo, object> converterFunction, Func<object, Type, object, CultureInfo, object> converterBackFunction)
		{
			_converterFunction = converterFunction;
			_converterBackFunction = converterBackFunction;
		}

		/// <summary>
		/// Creates a converter based on the given delegate functions.
		/// </summary>
		/// <param name="converterFunction">A converter delegate function that converts values from underlying source type to the bound target type.</param>
		/// <returns>A converter that converts a value based on the converter function specified as an argument.</returns>
		public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction)
		{
			// The same delegate serves both directions, so it must handle source-to-target and
			// target-to-source values alike.
			return new DelegateConverter(converterFunction, converterFunction);
		}

		/// <summary>
		/// Creates a converter based on the given delegate functions.
		/// </summary>
		/// <param name="converterFunction">A converter delegate function that converts values from underlying source type to the bound target type.</param>
		/// <param name="converterBackFunction">A converter delegate function that converts binding target values from the bound target type back to the underlying source type.</param>
		/// <returns>A converter that converts a value based on the converter functions specified as arguments.</returns>
		public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction, Func<object, Type, object, CultureInfo, object> converterBackFunction)
		{
			// Passing null for converterBackFunction makes ConvertBack return null.
			return new DelegateConverter(converterFunction, converterBackFunction);
		}

		/// <summary>
		/// Creates a converter based on the given delegate function.
		/// </summary>
		/// <param name="converterFunction">A converter delegate function that converts values from underlying source type to the bound target type.</param>
		/// <returns>A converter that converts a value based on the converter function specified as an argument.</returns>
		public static IValueConverter Create(Func<object, object> converterFunction)
		{
			// Only the value reaches the delegate; target type, parameter and culture are dropped.
			// With no back delegate, ConvertBack always returns null.
			return new DelegateConverter((value, type, parameter, culture) => converterFunction(value), null);
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the converter function is null, a null value.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null delegate yields null rather than the unchanged value.
			return _converterFunction != null
				? _converterFunction(value, targetType, parameter, culture)
				: null;
		}

		/// <summary>
		/// Converts a value back to the bound target type.
		/// </summary>
		/// <param name="value">The value to convert back.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the converter function is null, a null value.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null back delegate makes the value assigned to the source null, not the value
			// passed in.
			return _converterBackFunction != null
				? _converterBackFunction(value, targetType, parameter, culture)
				: null;
		}
	}
}
