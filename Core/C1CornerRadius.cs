namespace C1.Blazor.Core
{
    /// <summary>
    /// The radii of the four corners of a box (CSS <c>border-radius</c>).
    /// </summary>
    public struct C1CornerRadius
    {
        /// <summary>
        /// Creates circular corners from one radius per corner.
        /// </summary>
        public C1CornerRadius(C1StyleLength tl, C1StyleLength tr, C1StyleLength br, C1StyleLength bl)
            : this(new C1CornerValue(tl, tl), new C1CornerValue(tr, tr), new C1CornerValue(br, br), new C1CornerValue(bl, bl))
        {
        }

        /// <summary>
        /// Creates the corners from their horizontal/vertical radii.
        /// </summary>
        public C1CornerRadius(C1CornerValue tl, C1CornerValue tr, C1CornerValue br, C1CornerValue bl)
        {
            // The corners run clockwise from the top-left, the same order as the CSS border-radius
            // shorthand.
            TopLeft = tl;
            TopRight = tr;
            BottomRight = br;
            BottomLeft = bl;
        }

        /// <summary>Top-left corner.</summary>
        public C1CornerValue TopLeft;

        /// <summary>Top-right corner.</summary>
        public C1CornerValue TopRight;

        /// <summary>Bottom-right corner.</summary>
        public C1CornerValue BottomRight;

        /// <summary>Bottom-left corner.</summary>
        public C1CornerValue BottomLeft;

        /// <summary>
        /// Whether the four corners are the same.
        /// </summary>
        public bool IsUniform => TopLeft.Equals(TopRight) && TopLeft.Equals(BottomRight) && TopLeft.Equals(BottomLeft);

        /// <summary>
        /// Whether every corner has equal horizontal and vertical radii.
        /// </summary>
        public bool IsCircle => TopLeft.IsCircle && TopRight.IsCircle && BottomRight.IsCircle && BottomLeft.IsCircle;

        /// <summary>
        /// Circular corners of <paramref name="d"/> pixels.
        /// </summary>
        public static implicit operator C1CornerRadius(double d)
        {
            // Every corner gets the same radius, so the result is uniform: 4 gives 4 pixels on
            // each of the four corners.
            return new C1CornerRadius(d, d, d, d);
        }
    }
}
