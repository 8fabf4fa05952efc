namespace C1.Blazor.Core
{
    /// <summary>
    /// Horizontal placement of content.
    /// </summary>
    public enum C1HorizontalAlignment
    {
        /// <summary>At the left.</summary>
        Left,
        /// <summary>Centered.</summary>
        Center,
        /// <summary>At the right.</summary>
        Right,
        /// <summary>Filling the width.</summary>
        Stretch,
    }

    /// <summary>
    /// Shortcuts and CSS mapping for <see cref="C1HorizontalAlignment"/>.
    /// </summary>
    public static class HorizontalAlignmentEx
    {
        /// <summary><see cref="C1HorizontalAlignment.Left"/>.</summary>
        public static readonly C1HorizontalAlignment Left = C1HorizontalAlignment.Left;

        /// <summary><see cref="C1HorizontalAlignment.Center"/>.</summary>
        public static readonly C1HorizontalAlignment Center = C1HorizontalAlignment.Center;

        /// <summary><see cref="C1HorizontalAlignment.Right"/>.</summary>
        public static readonly C1HorizontalAlignment Right = C1HorizontalAlignment.Right;

        /// <summary>
        /// The flex <c>justify-content</c> that places content this way; <c>null</c> for Stretch (no justification).
        /// </summary>
        public static C1StyleJustifyContent? ToJustifyContent(this C1HorizontalAlignment a)
        {
            // Stretch, and any value outside the named members, falls to default and returns null,
            // so the caller sets no justify-content.
            switch (a)
            {
                // FlexStart and FlexEnd place content along the main axis of the flex container,
                // so Left and Right mean start and end of that axis, not physical sides.
                case C1HorizontalAlignment.Left:
                    return C1StyleJustifyContent.FlexStart;
                case C1HorizontalAlignment.Center:
                    return C1StyleJustifyContent.Center;
                case C1HorizontalAlignment.Right:
                    return C1StyleJustifyContent.FlexEnd;
                default:
                    return null;
            }
        }
    }
}
