using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>display</c> property.
    /// </summary>
    public enum C1StyleDisplay
    {
        /// <summary>CSS <c>block</c>.</summary>
        Block,
        /// <summary>CSS <c>flex</c>.</summary>
        Flex,
        /// <summary>CSS <c>grid</c>.</summary>
        Grid,
        /// <summary>Same as <see cref="Grid"/>.</summary>
        CssGrid = Grid,
        /// <summary>CSS <c>inline-flex</c>.</summary>
        InlineFlex,
        /// <summary>CSS <c>none</c>.</summary>
        None,
        /// <summary>CSS <c>inline</c>.</summary>
        Inline,
        /// <summary>CSS <c>inline-block</c>.</summary>
        InlineBlock,
        /// <summary>CSS <c>inline-grid</c>.</summary>
        InlineGrid,
    }

    /// <summary>
    /// Converts <see cref="C1StyleDisplay"/> to and from CSS text.
    /// </summary>
    public static class C1StyleDisplayEx
    {
        /// <summary>
        /// CssGrid has the same value as Grid, so the grid row covers both. A separate CssGrid row
        /// would be a duplicate key, and the static initializer would throw.
        /// </summary>
        private static readonly Dictionary<C1StyleDisplay, string> _names = new Dictionary<C1StyleDisplay, string>
        {
            { C1StyleDisplay.Block, "block" },
            { C1StyleDisplay.Flex, "flex" },
            { C1StyleDisplay.Grid, "grid" },
            { C1StyleDisplay.InlineFlex, "inline-flex" },
            { C1StyleDisplay.None, "none" },
            { C1StyleDisplay.Inline, "inline" },
            { C1StyleDisplay.InlineBlock, "inline-block" },
            { C1StyleDisplay.InlineGrid, "inline-grid" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleDisplay? Parse(string s)
        {
            // Reading grid yields Grid, and that compares equal to CssGrid because they are the
            // same value.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleDisplay? v)
        {
            // CssGrid writes as grid because it holds the Grid value.
            return CssKeyword.ToString(_names, v);
        }
    }
}
