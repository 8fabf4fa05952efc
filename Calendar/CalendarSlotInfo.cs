using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes one slot (a day, a day of the week, a month or a year) of a <see cref="C1Calendar"/>.
    /// </summary>
    public abstract class CalendarSlotInfo
    {
        /// <summary>
        /// Slots are only created inside the library. Row, Column, Date and IsEnabled are filled
        /// later through internal setters and hold their defaults until then. IsEnabled starts as
        /// true.
        /// </summary>
        internal CalendarSlotInfo(C1Calendar calendar)
        {
            Calendar = calendar;
        }

        /// <summary>
        /// Gets the calendar the slot belongs to.
        /// </summary>
        public C1Calendar Calendar { get; }

        /// <summary>
        /// Gets the row of the slot in its panel.
        /// </summary>
        public int Row { get; internal set; }

        /// <summary>
        /// Gets the column of the slot in its panel.
        /// </summary>
        public int Column { get; internal set; }

        /// <summary>
        /// Gets the date the slot stands for.
        /// </summary>
        public DateTime Date { get; internal set; }

        /// <summary>
        /// Gets whether the slot can be picked (it lies between the minimum and maximum dates).
        /// </summary>
        public bool IsEnabled { get; internal set; } = true;
    }
}
