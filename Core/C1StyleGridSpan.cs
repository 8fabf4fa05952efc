using System;
using System.Globalization;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A CSS grid placement (<c>grid-row</c>/<c>grid-column</c>): a start line and the number of tracks spanned.
    /// </summary>
    public struct C1StyleGridSpan : IEquatable<C1StyleGridSpan>
    {
        /// <summary>Line 1, one track.</summary>
        public static readonly C1StyleGridSpan _1 = new C1StyleGridSpan(1, 1);

        /// <summary>Line 2, one track.</summary>
        public static readonly C1StyleGridSpan _2 = new C1StyleGridSpan(2, 1);

        /// <summary>
        /// Creates a placement starting at grid line <paramref name="start"/> (1-based) spanning <paramref name="span"/> tracks.
        /// </summary>
        public C1StyleGridSpan(int start, int span)
        {
            Start = start;
            Span = span;
        }

        /// <summary>A placement at grid line <paramref name="start"/> (1-based), one track.</summary>
        public static implicit operator C1StyleGridSpan(int start) => new C1StyleGridSpan(start, 1);

        /// <summary>First grid line (1-based).</summary>
        public int Start { get; }

        /// <summary>Number of tracks spanned.</summary>
        public int Span { get; }

        /// <summary>
        /// Parses <c>n</c>, <c>n / span m</c> or <c>n / e</c>; returns <c>null</c> otherwise.
        /// </summary>
        public static C1StyleGridSpan? Parse(string s)
        {
            var parts = s?.Split('/');
            // At most one slash is allowed. More parts, a start that is not an integer, or null
            // input give null.
            if (parts == null || parts.Length > 2 || !TryParseInt(parts[0], out var start))
            {
                return null;
            }

            if (parts.Length == 1)
            {
                return new C1StyleGridSpan(start, 1);
            }

            var end = parts[1].Trim();
            // The span keyword is matched ignoring case, so "2 / SPAN 3" gives start 2, span 3.
            if (end.StartsWith("span", StringComparison.OrdinalIgnoreCase))
            {
                // Substring(4) drops the four letters of span; TryParseInt trims the rest.
                return TryParseInt(end.Substring(4), out var span) ? new C1StyleGridSpan(start, span) : null;
            }

            // An end line becomes a track count: "2 / 5" gives start 2, span 3. An end at or
            // before the start gives null.
            return TryParseInt(end, out var endLine) && endLine > start ? new C1StyleGridSpan(start, endLine - start) : null;
        }

        private static bool TryParseInt(string s, out int value)
        {
            // With the invariant culture and the Integer style, a leading sign and surrounding
            // spaces are accepted.
            return int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>CSS text: <c>start / span n</c>.</summary>
        public override string ToString()
        {
            // The span form is always written, so "2 / 5" is written back as "2 / span 3".
            return string.Format(CultureInfo.InvariantCulture, "{0} / span {1}", Start, Span);
        }

        /// <summary>Value equality.</summary>
        public bool Equals(C1StyleGridSpan other)
        {
            return Start == other.Start && Span == other.Span;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is C1StyleGridSpan other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCode.Combine(Start, Span);
        }
    }
}
