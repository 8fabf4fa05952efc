namespace C1.Blazor.Core
{
    /// <summary>
    /// A point in pixels.
    /// </summary>
    public struct C1Point
    {
        /// <summary>
        /// Creates a point.
        /// </summary>
        public C1Point(double x, double y)
        {
            // As a struct, a point is copied on assignment; changing a copy leaves the original
            // unchanged.
            X = x;
            Y = y;
        }

        /// <summary>Horizontal coordinate.</summary>
        public double X;

        /// <summary>Vertical coordinate.</summary>
        public double Y;
    }
}
