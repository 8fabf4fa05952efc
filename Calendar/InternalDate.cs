using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// A date in the proleptic Gregorian calendar that, unlike <see cref="DateTime"/>, never throws when a computation
    /// leaves the range of <see cref="DateTime"/> (year 0, month 13, the day before 0001-01-01 ...).
    /// </summary>
    internal struct InternalDate
    {
        // Days between 0000-03-01 (the start of the algorithm's era) and 0001-01-01.
        private const long EpochShift = 306;

        /// <summary>
        /// This is the day number of 9999-12-31: 3652058.
        /// </summary>
        private static readonly long MaxDayNumber = DateTime.MaxValue.Ticks / TimeSpan.TicksPerDay;

        // Number of days since 0001-01-01 (negative before it).
        private readonly long _dayNumber;

        /// <summary>
        /// Initializes a new date; a month outside 1..12 or a day past the end of the month carries over.
        /// </summary>
        public InternalDate(int year, int month, int day)
        {
            // Year and month are folded into one month count, so a month outside 1..12 carries
            // into the year, e.g. (2023, 13, 1) gives index 24288, which is 2024-01. The day is
            // simply added, so (2024, 2, 30) becomes 2024-03-01.
            long monthIndex = (long)year * 12 + (month - 1);
            // FloorDiv rounds negative indexes down, e.g. (0, 0, 1) has index -1, which gives year
            // -1, month 12.
            long y = FloorDiv(monthIndex, 12);
            int m = (int)(monthIndex - y * 12) + 1;
            _dayNumber = DaysFromCivil(y, m, 1) + (day - 1);
        }

        private InternalDate(long dayNumber)
        {
            _dayNumber = dayNumber;
        }

        /// <summary>
        /// Gets the year (0 and negative years are the ones before 1).
        /// </summary>
        public int Year
        {
            get
            {
                ToCivil(_dayNumber, out var year, out _, out _);
                return (int)year;
            }
        }

        /// <summary>
        /// Gets the month, 1 to 12.
        /// </summary>
        public int Month
        {
            get
            {
                ToCivil(_dayNumber, out _, out var month, out _);
                return month;
            }
        }

        /// <summary>
        /// Gets the day of the month.
        /// </summary>
        public int Day
        {
            get
            {
                ToCivil(_dayNumber, out _, out _, out var day);
                return day;
            }
        }

        /// <summary>
        /// Gets the day of the week.
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            get
            {
                // 0001-01-01 was a Monday.
                return (DayOfWeek)(int)(((_dayNumber + 1) % 7 + 7) % 7);
            }
        }

        /// <summary>
        /// Gets whether the date can be represented by a <see cref="DateTime"/>.
        /// </summary>
        public bool IsValid()
        {
            // Valid exactly from 0001-01-01 to 9999-12-31.
            return _dayNumber >= 0 && _dayNumber <= MaxDayNumber;
        }

        /// <summary>
        /// Returns the date a number of days later (earlier when negative).
        /// </summary>
        public InternalDate AddDays(int days)
        {
            return new InternalDate(_dayNumber + days);
        }

        /// <summary>
        /// Returns the date a number of months later; the day is cut to the length of the target month.
        /// </summary>
        public InternalDate AddMonths(int months)
        {
            ToCivil(_dayNumber, out var year, out var month, out var day);
            // The day is cut to the target month, e.g. 2024-01-31 plus one month gives 2024-02-29.
            long monthIndex = year * 12 + (month - 1) + months;
            long y = FloorDiv(monthIndex, 12);
            int m = (int)(monthIndex - y * 12) + 1;
            long first = DaysFromCivil(y, m, 1);
            // The month length is the distance to the first of the next month. December rolls over
            // to January of the next year.
            long daysInMonth = DaysFromCivil(m == 12 ? y + 1 : y, m == 12 ? 1 : m + 1, 1) - first;
            return new InternalDate(first + Math.Min(day, daysInMonth) - 1);
        }

        /// <summary>
        /// Returns the date a number of years later; 29 February becomes 28 February in a common year.
        /// </summary>
        public InternalDate AddYears(int years)
        {
            // 2024-02-29 plus one year gives 2025-02-28 through the month cut.
            return AddMonths(years * 12);
        }

        /// <summary>
        /// Converts the date to a <see cref="DateTime"/>, clamped to the range <see cref="DateTime"/> supports.
        /// </summary>
        public static explicit operator DateTime(InternalDate date)
        {
            // Out-of-range dates are clamped to 0001-01-01 or 9999-12-31 instead of throwing. The
            // result is at midnight with DateTimeKind.Unspecified.
            var dayNumber = Math.Max(0, Math.Min(MaxDayNumber, date._dayNumber));
            return new DateTime(dayNumber * TimeSpan.TicksPerDay);
        }

        /// <summary>
        /// Converts the date part of a <see cref="DateTime"/>.
        /// </summary>
        public static explicit operator InternalDate(DateTime date)
        {
            // Integer division drops the time of day.
            return new InternalDate(date.Ticks / TimeSpan.TicksPerDay);
        }

        /// <summary>
        /// Returns the time between two dates.
        /// </summary>
        public static TimeSpan operator -(InternalDate a, InternalDate b)
        {
            // The result is always whole days.
            return TimeSpan.FromDays(a._dayNumber - b._dayNumber);
        }

        /// <summary>
        /// Returns whether a date comes before another.
        /// </summary>
        public static bool operator <(InternalDate a, InternalDate b) => a._dayNumber < b._dayNumber;

        /// <summary>
        /// Returns whether a date comes after another.
        /// </summary>
        public static bool operator >(InternalDate a, InternalDate b) => a._dayNumber > b._dayNumber;

        /// <summary>
        /// Returns whether a date comes before or on another.
        /// </summary>
        public static bool operator <=(InternalDate a, InternalDate b) => a._dayNumber <= b._dayNumber;

        /// <summary>
        /// Returns whether a date comes after or on another.
        /// </summary>
        public static bool operator >=(InternalDate a, InternalDate b) => a._dayNumber >= b._dayNumber;

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{Year:0000}-{Month:00}-{Day:00}";
        }

        private static long FloorDiv(long a, long b)
        {
            // C# division truncates toward zero; this rounds down for a positive b, e.g.
            // FloorDiv(-1, 12) = -1 and FloorDiv(-12, 12) = -1.
            return a >= 0 ? a / b : -((-a + b - 1) / b);
        }

        // Days since 0001-01-01 of a proleptic Gregorian date (month 1..12); algorithm of H. Hinnant, "days_from_civil".
        private static long DaysFromCivil(long year, int month, int day)
        {
            // Years are counted from March so the leap day ends a year. January and February
            // belong to the previous year.
            year -= month <= 2 ? 1 : 0;
            long era = FloorDiv(year, 400);
            long yearOfEra = year - era * 400;
            // This is the day within the March-based year: 1 March is 0 and 1 January is 306,
            // matching EpochShift.
            long dayOfYear = (153 * (month + (month > 2 ? -3 : 9)) + 2) / 5 + day - 1;
            long dayOfEra = yearOfEra * 365 + yearOfEra / 4 - yearOfEra / 100 + dayOfYear;
            // A 400-year era has 146097 days.
            return era * 146097 + dayOfEra - EpochShift;
        }

        private static void ToCivil(long dayNumber, out long year, out int month, out int day)
        {
            long z = dayNumber + EpochShift;
            long era = FloorDiv(z, 146097);
            long dayOfEra = z - era * 146097;
            // This gives the year 0..399 within the era. The corrections remove the leap days
            // every 4, 100 and 400 years.
            long yearOfEra = (dayOfEra - dayOfEra / 1460 + dayOfEra / 36524 - dayOfEra / 146096) / 365;
            long dayOfYear = dayOfEra - (365 * yearOfEra + yearOfEra / 4 - yearOfEra / 100);
            long mp = (5 * dayOfYear + 2) / 153;
            day = (int)(dayOfYear - (153 * mp + 2) / 5 + 1);
            month = (int)(mp < 10 ? mp + 3 : mp - 9);
            // January and February are moved back to the calendar year they belong to.
            year = yearOfEra + era * 400 + (month <= 2 ? 1 : 0);
        }
    }
}
