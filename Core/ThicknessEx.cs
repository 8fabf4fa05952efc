namespace C1.Blazor.Core
{
    /// <summary>
    /// Factory and arithmetic helpers for <see cref="C1Thickness"/>.
    /// </summary>
    public static class ThicknessEx
    {
        /// <summary>Same width on all sides.</summary>
        public static C1Thickness Create(double u)
        {
            return new C1Thickness(u);
        }

        /// <summary><paramref name="h"/> on left and right, <paramref name="v"/> on top and bottom.</summary>
        public static C1Thickness Create(double h, double v)
        {
            // Sides are passed in left, top, right, bottom order, so Create(2, 5) gives 2, 5, 2,
            // 5.
            return new C1Thickness(h, v, h, v);
        }

        /// <summary>The four side widths.</summary>
        public static C1Thickness Create(double l, double t, double r, double b)
        {
            return new C1Thickness(l, t, r, b);
        }

        /// <summary>
        /// Side-by-side product of two thicknesses.
        /// </summary>
        public static C1Thickness Multiply(this C1Thickness a, C1Thickness b)
        {
            // For example, (1, 2, 3, 4) times (2, 2, 0, 1) gives (2, 4, 0, 4).
            return new C1Thickness(a.Left * b.Left, a.Top * b.Top, a.Right * b.Right, a.Bottom * b.Bottom);
        }

        /// <summary>
        /// Whether every side is zero.
        /// </summary>
        public static bool IsZero(this C1Thickness a)
        {
            // Exact comparison: a side of 1e-9 counts as non-zero.
            return a.Left == 0 && a.Top == 0 && a.Right == 0 && a.Bottom == 0;
        }
    }
}
