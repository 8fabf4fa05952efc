using System.Globalization;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Layout helpers of the calendar and the date pickers.
    /// </summary>
    public static class C1CalendarLayoutEx
    {
        /// <summary>
        /// Returns a length in pixels as CSS, e.g. <c>"280px"</c>, whatever the current culture.
        /// </summary>
        /// <param name="value">The length in pixels.</param>
        /// <returns>The CSS length.</returns>
        public static string DoubleValueToPixel(this double value)
        {
            // Invariant culture keeps a dot as the decimal separator, so 12.5 gives "12.5px" even
            // under cultures that write "12,5".
            return value.ToString(CultureInfo.InvariantCulture) + "px";
        }
    }
}
