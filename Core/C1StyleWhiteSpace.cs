using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>white-space</c> property.
    /// </summary>
    public enum C1StyleWhiteSpace
    {
        /// <summary>CSS <c>normal</c>.</summary>
        Normal,
        /// <summary>CSS <c>nowrap</c>.</summary>
        NoWrap,
        /// <summary>CSS <c>pre</c>.</summary>
        Pre,
        /// <summary>CSS <c>pre-wrap</c>.</summary>
        PreWrap,
        /// <summary>CSS <c>pre-line</c>.</summary>
        PreLine,
        /// <summary>CSS <c>break-spaces</c>.</summary>
        BreakSpaces,
    }

    /// <summary>
    /// Converts <see cref="C1StyleWhiteSpace"/> to and from CSS text.
    /// </summary>
    public static class C1StyleWhiteSpaceEx
    {
        /// <summary>
        /// NoWrap writes as nowrap, one word with no hyphen, unlike pre-wrap and pre-line.
        /// </summary>
        private static readonly Dictionary<C1StyleWhiteSpace, string> _names = new Dictionary<C1StyleWhiteSpace, string>
        {
            { C1StyleWhiteSpace.Normal, "normal" },
            { C1StyleWhiteSpace.NoWrap, "nowrap" },
            { C1StyleWhiteSpace.Pre, "pre" },
            { C1StyleWhiteSpace.PreWrap, "pre-wrap" },
            { C1StyleWhiteSpace.PreLine, "pre-line" },
            { C1StyleWhiteSpace.BreakSpaces, "break-spaces" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleWhiteSpace? Parse(string s)
        {
            // Parse and ToString share this table, so each keyword maps to exactly one member.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleWhiteSpace? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
