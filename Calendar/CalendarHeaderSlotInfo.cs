namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Describes the header (month, year or decade title) of a <see cref="C1Calendar"/>.
    /// </summary>
    internal class CalendarHeaderSlotInfo : CalendarSlotInfo
    {
        internal CalendarHeaderSlotInfo(C1Calendar calendar, CalendarViewMode viewMode)
            : base(calendar)
        {
            // ViewMode is fixed at construction, so a header for another view needs a new slot.
            ViewMode = viewMode;
        }

        /// <summary>
        /// Gets the view the header belongs to.
        /// </summary>
        public CalendarViewMode ViewMode { get; }
    }
}
