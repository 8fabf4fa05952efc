namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes a year slot of the decade view of a <see cref="C1Calendar"/>.
    /// </summary>
    public class CalendarYearSlotInfo : CalendarSlotInfo
    {
        /// <summary>
        /// IsHighlighted compares only the year with the display date. It does not depend on
        /// IsInDecade, which is set separately.
        /// </summary>
        internal CalendarYearSlotInfo(C1Calendar calendar)
            : base(calendar)
        {
        }

        /// <summary>
        /// Gets whether the year belongs to the decade shown.
        /// </summary>
        public bool IsInDecade { get; internal set; }

        /// <summary>
        /// Gets the year of the slot.
        /// </summary>
        public int Year => Date.Year;

        /// <summary>
        /// Gets whether the slot is the year the calendar is showing.
        /// </summary>
        public bool IsHighlighted => Date.Year == Calendar.ActualDisplayDate.Year;
    }
}
