using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Values of the CSS <c>justify-content</c> property.
    /// </summary>
    public enum C1StyleJustifyContent
    {
        /// <summary>CSS <c>flex-start</c>.</summary>
        FlexStart,
        /// <summary>CSS <c>flex-end</c>.</summary>
        FlexEnd,
        /// <summary>CSS <c>center</c>.</summary>
        Center,
        /// <summary>CSS <c>space-between</c>.</summary>
        SpaceBetween,
        /// <summary>CSS <c>space-around</c>.</summary>
        SpaceAround,
        /// <summary>CSS <c>space-evenly</c>.</summary>
        SpaceEvenly,
        /// <summary>CSS <c>start</c>.</summary>
        Start,
        /// <summary>CSS <c>end</c>.</summary>
        End,
        /// <summary>CSS <c>left</c>.</summary>
        Left,
        /// <summary>CSS <c>right</c>.</summary>
        Right,
        /// <summary>CSS <c>stretch</c>.</summary>
        Stretch,
    }

    /// <summary>
    /// Converts <see cref="C1StyleJustifyContent"/> to and from CSS text.
    /// </summary>
    public static class C1StyleJustifyContentEx
    {
        /// <summary>
        /// FlexStart and Start, and FlexEnd and End, are separate rows with their own text.
        /// FlexStart therefore writes flex-start, never start.
        /// </summary>
        private static readonly Dictionary<C1StyleJustifyContent, string> _names = new Dictionary<C1StyleJustifyContent, string>
        {
            { C1StyleJustifyContent.FlexStart, "flex-start" },
            { C1StyleJustifyContent.FlexEnd, "flex-end" },
            { C1StyleJustifyContent.Center, "center" },
            { C1StyleJustifyContent.SpaceBetween, "space-between" },
            { C1StyleJustifyContent.SpaceAround, "space-around" },
            { C1StyleJustifyContent.SpaceEvenly, "space-evenly" },
            { C1StyleJustifyContent.Start, "start" },
            { C1StyleJustifyContent.End, "end" },
            { C1StyleJustifyContent.Left, "left" },
            { C1StyleJustifyContent.Right, "right" },
            { C1StyleJustifyContent.Stretch, "stretch" },
        };

        /// <summary>
        /// Parses a CSS keyword; returns <c>null</c> when it is not one of the values.
        /// </summary>
        public static C1StyleJustifyContent? Parse(string s)
        {
            // Parse and ToString share this table. A new member needs a row here, or it has no
            // keyword.
            return CssKeyword.Parse(_names, s);
        }

        /// <summary>
        /// The CSS keyword of the value, or <c>null</c>.
        /// </summary>
        public static string ToString(C1StyleJustifyContent? v)
        {
            return CssKeyword.ToString(_names, v);
        }
    }
}
