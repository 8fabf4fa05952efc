/*
 * Type and property metadata helpers that decide whether a type counts as numeric, and how a
 * property is labelled and whether it is shown.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace C1.Blazor.DataFilter
{
	internal static class TypeEx
	{
        public static bool IsNumericType(this Type type)
		{
			// Type.GetTypeCode returns an enum's underlying code, so enums count as numeric. A
			// Nullable<int> reports Object and counts as not numeric.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.SByte:
				case TypeCode.Single:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return true;
			}

			return false;
		}

		public static string GetDisplayName(this PropertyDescriptor property)
		{
			var annotation = property.Attributes.OfType<DisplayAttribute>().FirstOrDefault();
			if (annotation != null)
			{
				// When a DisplayAttribute is present, it wins over DisplayName even if it yields
				// null.
				return annotation.GetShortName() ?? annotation.GetName();
			}
			return property.DisplayName;
		}

		public static bool GetIsBrowsable(this PropertyDescriptor property)
		{
			var annotation = property.Attributes.OfType<DisplayAttribute>().FirstOrDefault();
			// The Get methods return bool?, so only an explicit false hides the property. An unset
			// value falls through to IsBrowsable.
			if (annotation != null && (annotation.GetAutoGenerateField() == false || annotation.GetAutoGenerateFilter() == false))
			{
				return false;
			}
			return property.IsBrowsable;
		}
	}
}
