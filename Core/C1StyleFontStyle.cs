using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>font-style</c> property (the names are valid CSS keywords).
    /// </summary>
    public enum C1StyleFontStyle
    {
        /// <summary>CSS <c>normal</c>.</summary>
        Normal,
        /// <summary>CSS <c>italic</c>.</summary>
        Italic,
        /// <summary>CSS <c>oblique</c>.</summary>
        Oblique,
    }

    /// <summary>
    /// Converts <see cref="C1StyleFontStyle"/> to and from CSS text.
    /// </summary>
    public static class C1StyleFontStyleEx
    {
        /// <summary>
        /// Only the bare keyword oblique is listed; there is no row for an oblique angle.
        /// </summary>
        private static readonly Dictionary<C1StyleFontStyle, string> _names = new Dictionary<C1StyleFontStyle, string>
        {
            { C1StyleFontStyle.Normal, "normal" },
            { C1StyleFontStyle.Italic, "italic" },
            { C1StyleFontStyle.Oblique, "oblique" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleFontStyle? Parse(string s)
        {
            // Parse and ToString read the same table, so each keyword maps to exactly one member.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleFontStyle? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
