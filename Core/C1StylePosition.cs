using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>position</c> property.
    /// </summary>
    public enum C1StylePosition
    {
        /// <summary>CSS <c>static</c>.</summary>
        Static,
        /// <summary>CSS <c>relative</c>.</summary>
        Relative,
        /// <summary>CSS <c>absolute</c>.</summary>
        Absolute,
        /// <summary>CSS <c>fixed</c>.</summary>
        Fixed,
        /// <summary>CSS <c>sticky</c>.</summary>
        Sticky,
    }

    /// <summary>
    /// Converts <see cref="C1StylePosition"/> to and from CSS text.
    /// </summary>
    public static class C1StylePositionEx
    {
        /// <summary>
        /// The enum and this table list the same five members. A member without a row has no
        /// keyword to write or read.
        /// </summary>
        private static readonly Dictionary<C1StylePosition, string> _names = new Dictionary<C1StylePosition, string>
        {
            { C1StylePosition.Static, "static" },
            { C1StylePosition.Relative, "relative" },
            { C1StylePosition.Absolute, "absolute" },
            { C1StylePosition.Fixed, "fixed" },
            { C1StylePosition.Sticky, "sticky" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StylePosition? Parse(string s)
        {
            // Parse and ToString share this table, so each keyword maps to exactly one member.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StylePosition? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
