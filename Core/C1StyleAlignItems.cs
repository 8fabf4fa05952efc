using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>align-items</c> property.
    /// </summary>
    public enum C1StyleAlignItems
    {
        /// <summary>CSS <c>stretch</c>.</summary>
        Stretch,
        /// <summary>CSS <c>flex-start</c>.</summary>
        FlexStart,
        /// <summary>CSS <c>flex-end</c>.</summary>
        FlexEnd,
        /// <summary>CSS <c>center</c>.</summary>
        Center,
        /// <summary>CSS <c>baseline</c>.</summary>
        Baseline,
        /// <summary>CSS <c>start</c>.</summary>
        Start,
        /// <summary>CSS <c>end</c>.</summary>
        End,
    }

    /// <summary>
    /// Converts <see cref="C1StyleAlignItems"/> to and from CSS text.
    /// </summary>
    public static class C1StyleAlignItemsEx
    {
        /// <summary>
        /// The one table serves both parsing and writing, so a keyword reads back as the value it
        /// was written from. Start/End and FlexStart/FlexEnd are separate CSS keywords and need
        /// separate entries; a value added to the enum needs an entry here too.
        /// </summary>
        private static readonly Dictionary<C1StyleAlignItems, string> _names = new Dictionary<C1StyleAlignItems, string>
        {
            { C1StyleAlignItems.Stretch, "stretch" },
            { C1StyleAlignItems.FlexStart, "flex-start" },
            { C1StyleAlignItems.FlexEnd, "flex-end" },
            { C1StyleAlignItems.Center, "center" },
            { C1StyleAlignItems.Baseline, "baseline" },
            { C1StyleAlignItems.Start, "start" },
            { C1StyleAlignItems.End, "end" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleAlignItems? Parse(string s)
        {
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleAlignItems? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
