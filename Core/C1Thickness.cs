namespace C1.Blazor.Core
{
    /// <summary>
    /// Widths of the four sides of a frame (margin, padding, border), in pixels.
    /// </summary>
    public struct C1Thickness
    {
        /// <summary>
        /// Creates a thickness with the same width on all sides.
        /// </summary>
        public C1Thickness(double uniform)
        {
            // Chained assignment gives all four sides the same value, so IsUniform is true.
            Left = Top = Right = Bottom = uniform;
        }

        /// <summary>
        /// Creates a thickness from the four side widths.
        /// </summary>
        public C1Thickness(double left, double top, double right, double bottom)
        {
            // Sides are stored as given, without any range check on negative or non-finite widths.
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Left width.</summary>
        public double Left;

        /// <summary>Top width.</summary>
        public double Top;

        /// <summary>Right width.</summary>
        public double Right;

        /// <summary>Bottom width.</summary>
        public double Bottom;

        /// <summary>
        /// Whether all four sides have the same width.
        /// </summary>
        public bool IsUniform => Left == Top && Top == Right && Right == Bottom;

        /// <summary>
        /// A uniform thickness of <paramref name="d"/> pixels.
        /// </summary>
        public static implicit operator C1Thickness(double d)
        {
            // Lets a plain number stand for a thickness: 4 becomes Left = Top = Right = Bottom =
            // 4.
            return new C1Thickness(d);
        }
    }
}
