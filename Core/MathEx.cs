using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Comparison helpers.
    /// </summary>
    public static class MathEx
    {
        /// <summary>
        /// Clamps <paramref name="value"/> into the range from <paramref name="min"/> to <paramref name="max"/>.
        /// </summary>
        /// <param name="min">The lower bound.</param>
        /// <param name="max">The upper bound.</param>
        /// <param name="value">The value to clamp.</param>
        /// <param name="maxWins">When <paramref name="max"/> is below <paramref name="min"/>: <c>true</c> returns <paramref name="max"/>, <c>false</c> returns <paramref name="min"/>.</param>
        /// <returns>The clamped value.</returns>
        public static T Between<T>(T min, T max, T value, bool maxWins = false) where T : IComparable<T>
        {
            // The two orders differ only when max is below min: with min 5, max 3 and value 4,
            // maxWins gives 3 and otherwise 5.
            if (maxWins)
            {
                return Min(Max(value, min), max);
            }
            return Max(Min(value, max), min);
        }

        /// <summary>
        /// Returns the greater of two values.
        /// </summary>
        public static T Max<T>(T a, T b) where T : IComparable<T>
        {
            // On a tie the first argument is returned.
            return a.CompareTo(b) >= 0 ? a : b;
        }

        private static T Min<T>(T a, T b) where T : IComparable<T>
        {
            return a.CompareTo(b) <= 0 ? a : b;
        }
    }
}
