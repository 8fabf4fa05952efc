/*
 * Null-preserving conversions between the date and time types, plus parsers that accept either a
 * value of the target type or a string. Every nullable overload returns null for a null input.
 */
using System;

namespace C1.Blazor.DataFilter
{
	internal static class ValueConverter
	{
		internal static DateOnly? ToDateOnly(DateTime? value)
		{
			if (!value.HasValue) { return null; }
			return DateOnly.FromDateTime((DateTime)value);
		}

		internal static DateTime? ToDateTime(DateOnly? value)
		{
			if (!value.HasValue) { return null; }
			// The date becomes midnight of that day, for example 2000-01-05 becomes 2000-01-05
			// 00:00.
			return ((DateOnly)value).ToDateTime(TimeOnly.MinValue);
		}

		internal static DateTime? ToDateTime(TimeOnly? value, DateOnly dateOnly)
		{
			if (!value.HasValue) { return null; }
			return dateOnly.ToDateTime((TimeOnly)value);
		}

		internal static TimeSpan? ToTimeSpan(TimeOnly? value)
		{
			if (!value.HasValue) { return null; }
			return ((TimeOnly)value).ToTimeSpan();
		}

		internal static TimeOnly? ToTimeOnly(TimeSpan? value)
		{
			if (!value.HasValue) { return null; }
			return TimeOnly.FromTimeSpan((TimeSpan)value);
		}

		internal static TimeOnly? ToTimeOnly(DateTime? value)
		{
			if (!value.HasValue) { return null; }
			// The date part is dropped and only the time of day is kept.
			return TimeOnly.FromDateTime((DateTime)value);
		}

		internal static DateTimeOffset? ToDateTimeOffset(DateTime? value, TimeSpan offset)
		{
			if (!value.HasValue) { return null; }
			// Only the ticks are used, so the clock value is kept as is and labelled with the
			// offset. For example, 10:00 with +02:00 gives 10:00+02:00, whatever the DateTime's
			// Kind.
			return new DateTimeOffset(((DateTime)value).Ticks, offset);
		}

		internal static DateTime? ToDateTime(object o)
		{
			if (o is DateTime dt)
			{
				return dt;
			}

			// TryParse uses the current culture, so the same string can parse differently, or
			// fail, under another culture.
			if (o is string s &&
				DateTime.TryParse(s, out var parsed))
			{
				return parsed;
			}

			return null;
		}

		internal static DateTimeOffset? ToDateTimeOffset(object o)
		{
			if (o is DateTimeOffset dto)
			{
				return dto;
			}

			if (o is string s &&
				DateTimeOffset.TryParse(s, out var parsed))
			{
				return parsed;
			}

			return null;
		}

		internal static DateOnly? ToDateOnly(object o)
		{
			if (o is DateOnly date)
			{
				return date;
			}

			if (o is string s &&
				DateOnly.TryParse(s, out var parsed))
			{
				return parsed;
			}
			return null;
		}

		internal static double ToDouble(object o)
		{
			// IsNumericType accepts enums, so an enum value converts to its underlying number.
			if (o != null && o.GetType().IsNumericType())
			{
				return Convert.ToDouble(o);
			}

			if (o is string s &&
				double.TryParse(s, out var parsed))
			{
				return parsed;
			}
			// Input that cannot be converted gives NaN instead of null, for example null or "abc",
			// so callers test it with double.IsNaN.
			return double.NaN;
		}

		internal static TimeOnly? ToTimeOnly(object o)
		{
			if (o is TimeOnly time)
			{
				return time;
			}

			if (o is string s &&
				TimeOnly.TryParse(s, out var parsed))
			{
				return parsed;
			}
			return null;
		}

		internal static TimeSpan? ToTimeSpan(object o)
		{
			if (o is TimeSpan span)
			{
				return span;
			}

			if (o is string s &&
				TimeSpan.TryParse(s, out var parsed))
			{
				return parsed;
			}
			return null;
		}
	}
}
