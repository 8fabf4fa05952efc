/*
 * Describes a grid track size as a value plus a unit type, either absolute or a star share, with
 * implicit conversions from double and string. GridLengthEx adds summing, where any star turns the
 * result into one star, and value comparison. It also defines a Default sentinel (an absolute
 * double.MaxValue) that Cascade uses to return the first provider result that is not the sentinel.
 */
using System;
using System.Diagnostics;

namespace C1.Blazor.Grid
{
    [DebuggerDisplay("{Value}.{GridUnitType}")]
    public struct GridLength
    {
        /// <summary>
        /// One star (1*), the result Sum gives whenever a star is involved.
        /// </summary>
        public static GridLength Star { get; }

        static GridLength()
        {
            Star = new GridLength(1, GridUnitType.Star);
        }

        public GridLength(double value)
            : this(value, GridUnitType.Absolute)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public GridUnitType GridUnitType { get; private set; }

        public bool IsAbsolute
        {
            get { return GridUnitType == GridUnitType.Absolute; }
        }
        /// <summary>
        /// Parse rejects "auto" and no constructor takes an auto type, so this is constant false.
        /// </summary>
        public bool IsAuto { get { return false; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public double Value { get; private set; }

        public override bool Equals(object obj)
        {
            var l = (GridLength)obj;
            return l.GridUnitType == GridUnitType && l.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ GridUnitType.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Value}.{GridUnitType}";
        }

        public static implicit operator GridLength(double absoluteValue) { return new GridLength(absoluteValue); }
        public static implicit operator GridLength(string lengthString) { return Parse(lengthString); }

        public static GridLength Parse(string lengthString)
        {
            // Input is trimmed and lowercased, and null becomes an empty string, which parses as
            // absolute 0.
            lengthString = lengthString?.Trim()?.ToLower() ?? "";
            if (lengthString == "auto")
            {
                throw new NotSupportedException("Auto length is not supported");
            }
            else
            {
                double val = 1;
                if (lengthString.EndsWith("*"))
                {
                    // "2*" gives 2 star; "*" or an unparsable prefix such as "x*" gives 1 star.
                    if (!double.TryParse(lengthString.Substring(0, lengthString.Length - 1), out val))
                    {
                        val = 1;
                    }
                    return new GridLength(val, GridUnitType.Star);
                }
                else
                {
                    // On failure TryParse leaves val at 0, so "abc" becomes absolute 0; parsing
                    // uses the current culture's number format.
                    double.TryParse(lengthString, out val);
                    return new GridLength(val, GridUnitType.Absolute);
                }
            }
        }

        public static GridLength operator +(GridLength l1, GridLength l2)
        {
            return GridLengthEx.Sum(l1, l2);
        }

    }

    static class GridLengthEx
    {
        public static GridLength Sum(GridLength l1, GridLength l2)
        {
            // Any star operand returns one star, dropping both values; 100 + 50 gives absolute
            // 150, while 2* + 100 gives 1*.
            if (l1.IsStar || l2.IsStar)
                return Star;

            return new GridLength(l1.Value + l2.Value);
        }

        public static bool IsSame(this GridLength length1, GridLength length2)
        {
            return length1.GridUnitType == length2.GridUnitType && length1.Value == length2.Value;
        }

        public static bool IsSame(this GridLength? length1, GridLength? length2)
        {
            if (!length1.HasValue && !length2.HasValue)
                return true;
            if (!length1.HasValue || !length2.HasValue)
                return false;
            return length1.Value.IsSame(length2.Value);
        }

        public static GridLength Star { get { return GridLength.Star; } }

        public static bool IsDefault(this GridLength length)
        {
            // Matches only the Default sentinel: double.MaxValue with the enum's default unit
            // type.
            return length.GridUnitType == default(GridUnitType) && length.Value == double.MaxValue;
        }

        public static GridLength Default { get { return new GridLength(double.MaxValue); } }

        /// <summary>
        /// Calls the providers in order and stops at the first non-default result, so later ones
        /// are not evaluated; if all return Default, Default is returned.
        /// </summary>
        internal static GridLength Cascade(params Func<GridLength>[] lenghts)
        {
            foreach (var l in lenghts)
            {
                var res = l();
                if (!res.IsDefault())
                    return res;
            }
            return GridLengthEx.Default;
        }
    }
}
