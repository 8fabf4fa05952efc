using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A CSS <c>font-size</c>: a length (<c>14px</c>, <c>1.2em</c>, <c>90%</c>).
    /// </summary>
    public struct C1StyleFontSize : IEquatable<C1StyleFontSize>
    {
        /// <summary>
        /// Creates a font size from a length.
        /// </summary>
        public C1StyleFontSize(C1StyleLength length)
        {
            Length = length;
        }

        /// <summary>The size.</summary>
        public C1StyleLength Length { get; }

        /// <summary>
        /// Parses CSS font-size text; returns <c>null</c> when it is not a length.
        /// </summary>
        public static C1StyleFontSize? Parse(string s)
        {
            // Only lengths are accepted. Keywords such as small or larger give null because no
            // number is left to parse.
            return C1StyleLength.TryParse(s, out var length) ? (C1StyleFontSize?)new C1StyleFontSize(length) : null;
        }

        /// <summary>CSS text of the size.</summary>
        public override string ToString()
        {
            return Length.ToString();
        }

        /// <summary>Value equality.</summary>
        public bool Equals(C1StyleFontSize other)
        {
            // Equality and hashing go through Length, which also compares the unit, so 12px and
            // 12pt differ.
            return Length.Equals(other.Length);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is C1StyleFontSize other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Length.GetHashCode();
        }

        /// <summary>A font size of <paramref name="pixels"/> pixels.</summary>
        public static implicit operator C1StyleFontSize(double pixels)
        {
            // The double first becomes a pixel length through the C1StyleLength conversion, so 14
            // becomes 14px.
            return new C1StyleFontSize(pixels);
        }

        /// <summary>A font size of the given length.</summary>
        public static implicit operator C1StyleFontSize(C1StyleLength length)
        {
            return new C1StyleFontSize(length);
        }
    }
}
