namespace C1.Blazor.Core
{
    /// <summary>
    /// A rectangle in pixels: position of the top-left corner and size.
    /// </summary>
    public struct C1Rect
    {
        /// <summary>The zero rectangle.</summary>
        public static readonly C1Rect Empty = default;

        /// <summary>
        /// Creates a rectangle.
        /// </summary>
        public C1Rect(double l, double t, double w, double h)
        {
            Left = l;
            Top = t;
            Width = w;
            Height = h;
        }

        /// <summary>X of the left edge.</summary>
        public double Left;

        /// <summary>Y of the top edge.</summary>
        public double Top;

        /// <summary>Width.</summary>
        public double Width;

        /// <summary>Height.</summary>
        public double Height;

        /// <summary>X of the right edge.</summary>
        public double Right => Left + Width;

        /// <summary>Y of the bottom edge.</summary>
        public double Bottom => Top + Height;

        /// <summary>Whether the two rectangles have the same position and size.</summary>
        public static bool operator ==(C1Rect a, C1Rect b)
        {
            // Exact comparison without tolerance; a NaN coordinate makes a rectangle unequal even
            // to itself, through Equals too.
            return a.Left == b.Left && a.Top == b.Top && a.Width == b.Width && a.Height == b.Height;
        }

        /// <summary>Whether the two rectangles differ.</summary>
        public static bool operator !=(C1Rect a, C1Rect b)
        {
            return !(a == b);
        }

        /// <inheritdoc/>
        public override bool Equals(object o)
        {
            return o is C1Rect r && this == r;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes the same four fields that == compares, so equal rectangles get equal hash
            // codes.
            return System.HashCode.Combine(Left, Top, Width, Height);
        }
    }
}
