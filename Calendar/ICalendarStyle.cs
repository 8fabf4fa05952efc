using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// The styles shared by the <see cref="C1Calendar"/> and the controls that host one.
    /// </summary>
    public interface ICalendarStyle
    {
        /// <summary>
        /// Gets or sets the style of the header.
        /// </summary>
        C1Style HeaderStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the day-of-week slots.
        /// </summary>
        C1Style DayOfWeekStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the day slots.
        /// </summary>
        C1Style DayStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the selected date.
        /// </summary>
        C1Style SelectedDateStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of today's slot.
        /// </summary>
        C1Style TodayStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the days of the adjacent months.
        /// </summary>
        C1Style AdjacentDayStyle { get; set; }
    }
}
