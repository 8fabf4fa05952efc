namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Specifies which calendar format to apply.
    /// </summary>
    public enum CalendarType
    {
        /// <summary>
        /// Use culture's calendar format. For example: Thursday 4/30/2015.
        /// </summary>
        Default,
        /// <summary>
        /// Use Gregorian's calendar format. For example: Thursday 4/30/2015.
        /// </summary>
        Gregorian,
        /// <summary>
        /// Use Japanese's calendar format. For example: Thursday 平成27年4月30日.
        /// </summary>
        Japanese,
        /// <summary>
        /// Use Buddhist's calendar format. For example: Thursday 4/30/2558
        /// </summary>
        Buddhist
    }
}
