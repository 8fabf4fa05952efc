namespace C1.Blazor.Core
{
    /// <summary>
    /// Helpers for <see cref="double"/> values.
    /// </summary>
    public static class DoubleEx
    {
        /// <summary>
        /// Gets whether the value is neither infinite nor NaN.
        /// </summary>
        public static bool IsFinite(this double value)
        {
            return double.IsFinite(value);
        }

        /// <summary>
        /// Gets whether two values are equal, counting two NaN values, or two infinities of the same sign, as equal.
        /// </summary>
        public static bool EqualsOrBothNanOrInfinity(this double value, double other)
        {
            // NaN never equals itself under ==, hence the extra check, while infinities of the
            // same sign already compare equal. Example: NaN with NaN gives true.
            return value == other || (double.IsNaN(value) && double.IsNaN(other));
        }
    }
}
