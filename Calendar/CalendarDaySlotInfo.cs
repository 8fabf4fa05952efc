using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes a day slot of a <see cref="C1Calendar"/>.
    /// </summary>
    public class CalendarDaySlotInfo : CalendarSlotInfo
    {
        /// <summary>
        /// Only this assembly creates day slots. IsToday and IsSelected are computed on every read,
        /// so they follow the clock and the selection without rebuilding slots. IsToday matches
        /// only a Date with no time of day.
        /// </summary>
        internal CalendarDaySlotInfo(C1Calendar calendar)
            : base(calendar)
        {
        }

        /// <summary>
        /// Gets whether the day belongs to the month before or after the one shown.
        /// </summary>
        public bool IsAdjacent { get; internal set; }

        /// <summary>
        /// Gets whether the day is one of the <see cref="C1Calendar.BoldedDates"/>.
        /// </summary>
        public bool IsBolded { get; internal set; }

        /// <summary>
        /// Gets the 1-based row of the month the day is shown in, when several months are laid out vertically (0 otherwise).
        /// </summary>
        public int MainRow { get; internal set; }

        /// <summary>
        /// Gets the 1-based column of the month the day is shown in, when several months are laid out horizontally (0 otherwise).
        /// </summary>
        public int MainColumn { get; internal set; }

        /// <summary>
        /// Gets whether the day is today.
        /// </summary>
        public bool IsToday => Date == DateTime.Today;

        /// <summary>
        /// Gets whether the day is selected.
        /// </summary>
        public bool IsSelected => Calendar.IsDateSelected(Date);
    }
}
