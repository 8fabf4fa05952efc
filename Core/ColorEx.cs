using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Helpers that make new colours from <see cref="C1Color"/> values.
    /// </summary>
    public static class ColorEx
    {
        /// <summary>The "not set" colour (<c>null</c>): the control uses its own default.</summary>
        public static C1Color Default = null;

        /// <summary>
        /// Returns the colour with the given alpha; <c>null</c> stays <c>null</c>.
        /// </summary>
        public static C1Color WithAlpha(C1Color c, byte a)
        {
            // Keeps R, G and B and replaces only the alpha.
            return c == null ? null : new C1Color(a, c.R, c.G, c.B);
        }

        /// <summary>
        /// Mixes <paramref name="c"/> over <paramref name="bg"/>: <paramref name="amount"/> 1 gives <paramref name="c"/>,
        /// 0 gives <paramref name="bg"/>. When one of them is <c>null</c> the other is returned.
        /// </summary>
        public static C1Color Blend(C1Color c, C1Color bg, double amount)
        {
            if (c == null || bg == null)
            {
                // When both are null the result is null.
                return c ?? bg;
            }

            // Clamping keeps each mixed component between its two inputs, so the byte cast cannot
            // wrap.
            amount = Math.Clamp(amount, 0, 1);
            // Example: amount 0.25, x 200, y 100 gives 50 + 75 = 125. Math.Round rounds halves to
            // even, so 126.5 gives 126.
            byte Mix(byte x, byte y) => (byte)Math.Round(x * amount + y * (1 - amount));
            return new C1Color(Mix(c.A, bg.A), Mix(c.R, bg.R), Mix(c.G, bg.G), Mix(c.B, bg.B));
        }

        /// <summary>
        /// Creates a colour from alpha, red, green and blue components.
        /// </summary>
        public static C1Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new C1Color(a, r, g, b);
        }

        /// <summary>
        /// Returns the colour itself (a colour is its own solid brush here).
        /// </summary>
        public static C1Color ToSolidBrush(this C1Color c)
        {
            return c;
        }
    }
}
