using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>font-weight</c> property (the names are valid CSS keywords).
    /// </summary>
    public enum C1StyleFontWeight
    {
        /// <summary>CSS <c>normal</c> (400).</summary>
        Normal,
        /// <summary>CSS <c>bold</c> (700).</summary>
        Bold,
        /// <summary>CSS <c>bolder</c>.</summary>
        Bolder,
        /// <summary>CSS <c>lighter</c>.</summary>
        Lighter,
    }

    /// <summary>
    /// Converts <see cref="C1StyleFontWeight"/> to and from CSS text.
    /// </summary>
    public static class C1StyleFontWeightEx
    {
        private static readonly Dictionary<C1StyleFontWeight, string> _names = new Dictionary<C1StyleFontWeight, string>
        {
            { C1StyleFontWeight.Normal, "normal" },
            { C1StyleFontWeight.Bold, "bold" },
            { C1StyleFontWeight.Bolder, "bolder" },
            { C1StyleFontWeight.Lighter, "lighter" },
        };

        /// <summary>
        /// Parses a CSS keyword, or the numeric weights 400 (normal) and 700 (bold); returns <c>null</c> otherwise.
        /// </summary>
        public static C1StyleFontWeight? Parse(string s)
        {
            // Trimming lets " 700" match. A null string matches no case and falls to the default
            // branch.
            switch (s?.Trim())
            {
                // Only 400 and 700 have members. Other numbers such as 600 fall through to the
                // keyword table.
                case "400":
                    return C1StyleFontWeight.Normal;
                case "700":
                    return C1StyleFontWeight.Bold;
                default:
                    // The original, untrimmed text is passed on here.
                    return CssKeyword.Parse(_names, s);
            }
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleFontWeight? v)
        {
            // The table holds keywords only, so Bold writes as bold rather than 700.
            return CssKeyword.ToString(_names, v);
        }
    }
}
