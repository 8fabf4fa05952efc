using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Date helpers of the calendar.
    /// </summary>
    internal static class DateTimeEx
    {
        /// <summary>
        /// Returns the first day of the date's month.
        /// </summary>
        public static DateTime GetFirstDayOfMonth(this DateTime date)
        {
            // The time of day is dropped and the result has DateTimeKind.Unspecified.
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Returns the first day of the date's year.
        /// </summary>
        public static DateTime GetFirstDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// Returns the first day of the date's decade (the year rounded down to a multiple of ten, at least year 1).
        /// </summary>
        public static DateTime GetFirstDayOfDecade(this DateTime date)
        {
            // Integer division truncates the year, e.g. 2024 gives 2020. Years 1..9 give 0, which
            // DateTime rejects, so Math.Max lifts the result to year 1.
            return new DateTime(Math.Max(1, date.Year / 10 * 10), 1, 1);
        }
    }
}
