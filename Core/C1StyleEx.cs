namespace C1.Blazor.Core
{
    /// <summary>
    /// Brush and frame helpers on <see cref="C1Style"/>, named after the control properties they serve.
    /// </summary>
    public static class C1StyleEx
    {
        /// <summary>The <c>background-color</c> of the style, or <c>null</c>.</summary>
        public static C1Color GetBackground(this C1Style s)
        {
            // Background maps to background-color, Foreground to color and BorderBrush to
            // border-color.
            return s.BackgroundColor;
        }

        /// <summary>Sets <c>background-color</c>; <c>null</c> removes it.</summary>
        public static void SetBackground(this C1Style s, C1Color c)
        {
            s.BackgroundColor = c;
        }

        /// <summary>The text <c>color</c> of the style, or <c>null</c>.</summary>
        public static C1Color GetForeground(this C1Style s)
        {
            return s.Color;
        }

        /// <summary>Sets the text <c>color</c>; <c>null</c> removes it.</summary>
        public static void SetForeground(this C1Style s, C1Color c)
        {
            // Foreground sets the text color only, not a border or background color.
            s.Color = c;
        }

        /// <summary>Sets <c>border-color</c>; <c>null</c> removes it.</summary>
        public static void SetBorderBrush(this C1Style s, C1Color c)
        {
            s.BorderColor = c;
        }

        /// <summary>Sets <c>border-width</c> (pixels, per side).</summary>
        public static void SetBorderThickness(this C1Style s, C1Thickness t)
        {
            // All four sides are replaced at once from the thickness.
            s.BorderWidth = t;
        }

        /// <summary>Sets <c>padding</c> (pixels, per side).</summary>
        public static void SetPadding(this C1Style s, C1Thickness t)
        {
            s.Padding = t;
        }
    }
}
