using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Type and value conversion helpers.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Returns the underlying type of a nullable value type, or the type itself.
        /// </summary>
        public static Type GetNonNullableType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// Gets whether the type is a nullable value type.
        /// </summary>
        public static bool IsNullableType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) != null;
        }

        /// <summary>
        /// Converts a value to the given type with the current culture. A null value becomes the type's default;
        /// an empty string becomes null for a nullable type.
        /// </summary>
        /// <param name="value">The value (may be null).</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <returns>The converted value.</returns>
        public static object Convert(this object value, Type targetType)
        {
            // An empty string counts as null only for reference and nullable targets. "" to int?
            // or to string gives null, but "" to int goes on to the conversion below, which
            // throws.
            if (value == null || (value is string s && s.Length == 0 && (!targetType.IsValueType || targetType.IsNullableType())))
            {
                // Null to int gives 0; null to int? gives null.
                return targetType.IsValueType && !targetType.IsNullableType() ? Activator.CreateInstance(targetType) : null;
            }
            Type type = targetType.GetNonNullableType();
            // The nullable wrapper is stripped first, so a boxed int is returned as is for an int?
            // target.
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Names are matched ignoring case, so "red" matches Red. Numbers are mapped by
                // value.
                return value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                // Uses the current culture, so "1,5" reads as 1.5 under a culture with a comma
                // decimal separator.
                return System.Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            }
            // Last resort: throws when neither the target's converter nor the value's converter
            // handles the pair.
            return TypeDescriptor.GetConverter(value.GetType()).ConvertTo(null, CultureInfo.CurrentCulture, value, type);
        }
    }
}
