namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes a month slot of the year view of a <see cref="C1Calendar"/>.
    /// </summary>
    public class CalendarMonthSlotInfo : CalendarSlotInfo
    {
        internal CalendarMonthSlotInfo(C1Calendar calendar)
            : base(calendar)
        {
        }

        /// <summary>
        /// Gets the month (1 to 12) of the slot.
        /// </summary>
        public int Month => Date.Month;

        /// <summary>
        /// Gets whether the slot is the month the calendar is showing.
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                // Only year and month are compared, so the day and time of both dates do not
                // matter. The same month in another year is not highlighted.
                var displayDate = Calendar.ActualDisplayDate;
                return Date.Year == displayDate.Year && Date.Month == displayDate.Month;
            }
        }
    }
}
