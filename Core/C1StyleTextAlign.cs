using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>text-align</c> property.
    /// </summary>
    public enum C1StyleTextAlign
    {
        /// <summary>CSS <c>left</c>.</summary>
        Left,
        /// <summary>CSS <c>center</c>.</summary>
        Center,
        /// <summary>CSS <c>right</c>.</summary>
        Right,
        /// <summary>CSS <c>justify</c>.</summary>
        Justify,
        /// <summary>CSS <c>start</c>.</summary>
        Start,
        /// <summary>CSS <c>end</c>.</summary>
        End,
    }

    /// <summary>
    /// Converts <see cref="C1StyleTextAlign"/> to and from CSS text.
    /// </summary>
    public static class C1StyleTextAlignEx
    {
        /// <summary>
        /// Start and End are separate from Left and Right, and each keeps its own keyword. Start is
        /// written as start, never left.
        /// </summary>
        private static readonly Dictionary<C1StyleTextAlign, string> _names = new Dictionary<C1StyleTextAlign, string>
        {
            { C1StyleTextAlign.Left, "left" },
            { C1StyleTextAlign.Center, "center" },
            { C1StyleTextAlign.Right, "right" },
            { C1StyleTextAlign.Justify, "justify" },
            { C1StyleTextAlign.Start, "start" },
            { C1StyleTextAlign.End, "end" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleTextAlign? Parse(string s)
        {
            // Parse and ToString share this table, so a new member needs its row here.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleTextAlign? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
