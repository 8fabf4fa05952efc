using System;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A CSS length such as <c>12px</c> or <c>50%</c>.
    /// </summary>
    public struct C1StyleLength : IEquatable<C1StyleLength>
    {
        /// <summary>
        /// Order matters: rem must come before em, because "1.5rem" also ends with em. If em were
        /// checked first it would leave "1.5r", which fails to parse.
        /// </summary>
        private static readonly (string Suffix, C1StyleLengthUnit Unit)[] _suffixes =
        {
            ("px", C1StyleLengthUnit.PX),
            ("%", C1StyleLengthUnit.Percent),
            ("rem", C1StyleLengthUnit.Rem),
            ("em", C1StyleLengthUnit.Em),
            ("pt", C1StyleLengthUnit.Pt),
            ("vw", C1StyleLengthUnit.Vw),
            ("vh", C1StyleLengthUnit.Vh),
        };

        /// <summary>
        /// 100%: fills the parent.
        /// </summary>
        public static readonly C1StyleLength FitParent = new C1StyleLength(100, C1StyleLengthUnit.Percent);

        /// <summary>
        /// Creates a length.
        /// </summary>
        public C1StyleLength(double value, C1StyleLengthUnit unit = C1StyleLengthUnit.PX)
        {
            Value = value;
            Unit = unit;
            // Every constructed length is Size; Length is the same value.
            Kind = C1StyleLengthKind.Size;
        }

        /// <summary>The number.</summary>
        public double Value;

        /// <summary>The unit.</summary>
        public C1StyleLengthUnit Unit;

        /// <summary>The kind of length.</summary>
        public C1StyleLengthKind Kind;

        /// <summary>
        /// Parses CSS length text (<c>12px</c>, <c>50%</c>, <c>1.5em</c>; a bare number is pixels).
        /// Returns <c>null</c> when the text is not a length.
        /// </summary>
        public static C1StyleLength? Parse(string s)
        {
            return TryParse(s, out var length) ? (C1StyleLength?)length : null;
        }

        /// <summary>
        /// Parses CSS length text; a bare number (as <c>0</c>) is taken as pixels.
        /// </summary>
        public static bool TryParse(string s, out C1StyleLength l)
        {
            // On every false return l stays default: 0 with unit PX.
            l = default;
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }

            var text = s.Trim();
            var unit = C1StyleLengthUnit.PX;
            // The first suffix that matches wins, ignoring case, so "12PX" is 12 pixels. Text with
            // no suffix keeps pixels.
            foreach (var (suffix, u) in _suffixes)
            {
                if (text.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(0, text.Length - suffix.Length);
                    unit = u;
                    break;
                }
            }

            // Float style allows a sign, a decimal point, an exponent and surrounding spaces. So
            // "1e2px" is 100 pixels, "12 px" is 12 pixels, and thousands separators are rejected.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return false;
            }

            l = new C1StyleLength(value, unit);
            return true;
        }

        /// <summary>
        /// CSS text of the length, e.g. <c>12px</c> or <c>50%</c>.
        /// </summary>
        public override string ToString()
        {
            // The invariant culture always writes a dot as the decimal separator, whatever the
            // current culture.
            var number = Value.ToString(CultureInfo.InvariantCulture);
            switch (Unit)
            {
                case C1StyleLengthUnit.Percent:
                    return number + "%";
                case C1StyleLengthUnit.Em:
                    return number + "em";
                case C1StyleLengthUnit.Rem:
                    return number + "rem";
                case C1StyleLengthUnit.Pt:
                    return number + "pt";
                case C1StyleLengthUnit.Vw:
                    return number + "vw";
                case C1StyleLengthUnit.Vh:
                    return number + "vh";
                default:
                    return number + "px";
            }
        }

        /// <summary>Value equality.</summary>
        public bool Equals(C1StyleLength other)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, which keeps equality consistent
            // with the hash.
            return Value.Equals(other.Value) && Unit == other.Unit && Kind == other.Kind;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is C1StyleLength other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCode.Combine(Value, Unit, Kind);
        }

        /// <summary>A length of <paramref name="d"/> pixels.</summary>
        public static implicit operator C1StyleLength(double d)
        {
            return new C1StyleLength(d);
        }

        /// <summary>Parses CSS length text; throws <see cref="FormatException"/> when it is not a length.</summary>
        public static implicit operator C1StyleLength(string s)
        {
            // Unlike Parse, this conversion throws on bad text, including null and blank text.
            return Parse(s) ?? throw new FormatException($"'{s}' is not a CSS length.");
        }
    }
}
