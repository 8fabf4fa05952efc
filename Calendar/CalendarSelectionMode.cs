namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Determines whether a user can select a single day or multiple day in the <see cref="C1Calendar"/>.
    /// </summary>
    public enum CalendarSelectionMode
    {
        /// <summary>
        /// A single day selection mode.
        /// </summary>
        SingleDay,
        /// <summary>
        /// A multiple days selection mode.
        /// </summary>
        MultipleDays,
        /// <summary>
        /// An extended days selection mode.
        /// </summary>
        ExtendedDays,
        /// <summary>
        /// A single month selection mode.
        /// </summary>        
        SingleMonth,
        /// <summary>
        /// A month range selection mode.
        /// </summary>        
        ExtendedMonthRange,
        /// <summary>
        /// A single year selection mode.
        /// </summary>
        SingleYear,
        /// <summary>
        /// A year range selection mode.
        /// </summary>
        ExtendedYearRange,
        /// <summary>
        /// A multiple months selection mode.
        /// </summary>
        MultipleMonths,
        /// <summary>
        /// A multiple years selection mode.
        /// </summary>
        MultipleYears,
    }
}
