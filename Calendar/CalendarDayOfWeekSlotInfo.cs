using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes a day-of-week header slot of a <see cref="C1Calendar"/>.
    /// </summary>
    public class CalendarDayOfWeekSlotInfo : CalendarSlotInfo
    {
        /// <summary>
        /// The internal constructor and setter let code outside this assembly read a slot but not
        /// create or change it.
        /// </summary>
        internal CalendarDayOfWeekSlotInfo(C1Calendar calendar)
            : base(calendar)
        {
        }

        /// <summary>
        /// Gets the day of the week the slot names.
        /// </summary>
        public DayOfWeek DayOfWeek { get; internal set; }
    }
}
