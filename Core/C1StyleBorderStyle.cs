using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>border-style</c> property.
    /// </summary>
    public enum C1StyleBorderStyle
    {
        /// <summary>CSS <c>solid</c>.</summary>
        Solid,
        /// <summary>CSS <c>dashed</c>.</summary>
        Dashed,
        /// <summary>CSS <c>dotted</c>.</summary>
        Dotted,
        /// <summary>CSS <c>double</c>.</summary>
        Double,
        /// <summary>CSS <c>none</c>.</summary>
        None,
        /// <summary>CSS <c>hidden</c>.</summary>
        Hidden,
        /// <summary>CSS <c>groove</c>.</summary>
        Groove,
        /// <summary>CSS <c>ridge</c>.</summary>
        Ridge,
        /// <summary>CSS <c>inset</c>.</summary>
        Inset,
        /// <summary>CSS <c>outset</c>.</summary>
        Outset,
    }

    /// <summary>
    /// Converts <see cref="C1StyleBorderStyle"/> to and from CSS text.
    /// </summary>
    public static class C1StyleBorderStyleEx
    {
        /// <summary>
        /// The table has one row per enum member. A member without a row has no keyword, so it can
        /// be neither written nor read back.
        /// </summary>
        private static readonly Dictionary<C1StyleBorderStyle, string> _names = new Dictionary<C1StyleBorderStyle, string>
        {
            { C1StyleBorderStyle.Solid, "solid" },
            { C1StyleBorderStyle.Dashed, "dashed" },
            { C1StyleBorderStyle.Dotted, "dotted" },
            { C1StyleBorderStyle.Double, "double" },
            { C1StyleBorderStyle.None, "none" },
            { C1StyleBorderStyle.Hidden, "hidden" },
            { C1StyleBorderStyle.Groove, "groove" },
            { C1StyleBorderStyle.Ridge, "ridge" },
            { C1StyleBorderStyle.Inset, "inset" },
            { C1StyleBorderStyle.Outset, "outset" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleBorderStyle? Parse(string s)
        {
            // Parse and ToString share this table, so a keyword added once serves both directions.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleBorderStyle? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
