// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// PropertyPath: reads the value at a dotted property path and compares values (used by sorting, filtering and grouping).
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace C1.DataCollection
{
    internal static class PropertyPath
    {
        private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> _properties = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        /// <summary>
        /// Reads the value at <paramref name="path"/> (dotted for nested properties; empty for the item itself).
        /// Items with a type descriptor of their own (<see cref="System.Data.DataRowView"/>) are read through it.
        /// A missing property reads as null.
        /// </summary>
        public static object GetValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return Normalize(item);
            }
            foreach (var name in path.Split('.'))
            {
                if (item == null)
                {
                    return null;
                }
                if (item is ICustomTypeDescriptor)
                {
                    item = TypeDescriptor.GetProperties(item).Find(name, true)?.GetValue(item);
                    continue;
                }
                var property = _properties.GetOrAdd((item.GetType(), name), key => FindProperty(key.Item1, key.Item2));
                if (property != null)
                {
                    item = property.GetValue(item);
                }
                else
                {
                    item = TypeDescriptor.GetProperties(item).Find(name, true)?.GetValue(item);
                }
            }
            return Normalize(item);
        }

        /// <summary>
        /// The public property <paramref name="name"/> (case-insensitive when no exact match) of <paramref name="type"/>;
        /// of a property hidden with <c>new</c>, the most derived one.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).ToList();
            var matches = properties.Where(p => p.Name == name).ToList();
            if (matches.Count == 0)
            {
                matches = properties.Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            return matches.OrderByDescending(p => Depth(p.DeclaringType)).FirstOrDefault();
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (; type != null; type = type.BaseType)
            {
                depth++;
            }
            return depth;
        }

        private static object Normalize(object value) => value is DBNull ? null : value;

        /// <summary>
        /// Orders two values: null first, numbers by value whatever their types, a value of another type converted to the first one's type, then IComparable, then text.
        /// </summary>
        public static int Compare(object a, object b)
        {
            a = Normalize(a);
            b = Normalize(b);
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (a.GetType() != b.GetType())
            {
                if (IsNumber(a) && IsNumber(b))
                {
                    if (a is double || a is float || b is double || b is float)
                    {
                        return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                    }
                    return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
                }
                b = ConvertTo(b, a.GetType()) ?? b;
            }
            if (a is string sa && b is string sb)
            {
                return string.Compare(sa, sb, StringComparison.CurrentCulture);
            }
            if (a is IComparable comparable && a.GetType() == b.GetType())
            {
                return comparable.CompareTo(b);
            }
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Whether two values are equal, converting the second to the first one's type when they differ.
        /// </summary>
        public static bool AreEqual(object a, object b)
        {
            a = Normalize(a);
            b = Normalize(b);
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            if (a.GetType() == b.GetType())
            {
                return a.Equals(b);
            }
            return Compare(a, b) == 0;
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !value.GetType().IsEnum;
                default:
                    return false;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            try
            {
                if (type.IsEnum)
                {
                    return value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
                }
                if (type == typeof(Guid) && value is string g)
                {
                    return Guid.Parse(g);
                }
                if (type == typeof(DateTimeOffset) && value is DateTime dt)
                {
                    return new DateTimeOffset(dt);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            return null;
        }
    }
}
