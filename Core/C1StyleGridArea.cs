using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A CSS <c>grid-area</c> value: an area name or line placements (<c>1 / 2 / 3 / 4</c>), kept as text.
    /// </summary>
    public struct C1StyleGridArea : IEquatable<C1StyleGridArea>
    {
        /// <summary>
        /// Creates a grid area from its CSS text.
        /// </summary>
        public C1StyleGridArea(string value)
        {
            Value = value;
        }

        /// <summary>The CSS text.</summary>
        public string Value { get; }

        /// <summary>
        /// Reads CSS grid-area text; returns <c>null</c> for empty text.
        /// </summary>
        public static C1StyleGridArea? Parse(string s)
        {
            // Blank text gives null rather than an empty area. Other text is trimmed but not
            // checked, so any non-blank string is accepted.
            return string.IsNullOrWhiteSpace(s) ? null : new C1StyleGridArea(s.Trim());
        }

        /// <summary>The CSS text.</summary>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>Value equality.</summary>
        public bool Equals(C1StyleGridArea other)
        {
            // This is an ordinal compare, so case and inner spacing both count: "a" and "A"
            // differ.
            return Value == other.Value;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is C1StyleGridArea other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // default(C1StyleGridArea) has a null Value, which hashes to 0.
            return Value?.GetHashCode() ?? 0;
        }
    }
}
