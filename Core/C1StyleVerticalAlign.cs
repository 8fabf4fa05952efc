using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>vertical-align</c> property.
    /// </summary>
    public enum C1StyleVerticalAlign
    {
        /// <summary>CSS <c>baseline</c>.</summary>
        Baseline,
        /// <summary>CSS <c>top</c>.</summary>
        Top,
        /// <summary>CSS <c>middle</c>.</summary>
        Middle,
        /// <summary>CSS <c>bottom</c>.</summary>
        Bottom,
        /// <summary>CSS <c>text-top</c>.</summary>
        TextTop,
        /// <summary>CSS <c>text-bottom</c>.</summary>
        TextBottom,
        /// <summary>CSS <c>sub</c>.</summary>
        Sub,
        /// <summary>CSS <c>super</c>.</summary>
        Super,
    }

    /// <summary>
    /// Converts <see cref="C1StyleVerticalAlign"/> to and from CSS text.
    /// </summary>
    public static class C1StyleVerticalAlignEx
    {
        /// <summary>
        /// Keywords only. The lengths and percentages that vertical-align also accepts have no
        /// member and no row here.
        /// </summary>
        private static readonly Dictionary<C1StyleVerticalAlign, string> _names = new Dictionary<C1StyleVerticalAlign, string>
        {
            { C1StyleVerticalAlign.Baseline, "baseline" },
            { C1StyleVerticalAlign.Top, "top" },
            { C1StyleVerticalAlign.Middle, "middle" },
            { C1StyleVerticalAlign.Bottom, "bottom" },
            { C1StyleVerticalAlign.TextTop, "text-top" },
            { C1StyleVerticalAlign.TextBottom, "text-bottom" },
            { C1StyleVerticalAlign.Sub, "sub" },
            { C1StyleVerticalAlign.Super, "super" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleVerticalAlign? Parse(string s)
        {
            // Text is looked up in this table only, so a length such as 2px gives null, not a
            // value.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleVerticalAlign? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
