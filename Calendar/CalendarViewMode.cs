namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Specifies the type of display mode for the <see cref="C1Calendar"/>.
    /// </summary>
    public enum CalendarViewMode
    {
        /// <summary>
        /// Displays the month view.
        /// </summary>
        Month,

        /// <summary>
        /// Displays the year view.
        /// </summary>
        Year,

        /// <summary>
        /// Displays the decade view.
        /// </summary>
        Decade
    }
}
