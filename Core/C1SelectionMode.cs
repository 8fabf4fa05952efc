namespace C1.Blazor.Core
{
    /// <summary>
    /// How items (list items, calendar days) are selected.
    /// </summary>
    public enum C1SelectionMode
    {
        /// <summary>One item at a time.</summary>
        Single,
        /// <summary>Several items or ranges (Ctrl/Shift with the mouse or keyboard).</summary>
        MultiRange,
        /// <summary>One day (calendar).</summary>
        Day,
        /// <summary>One contiguous range (Shift extends it).</summary>
        ExtendedRange,
        /// <summary>Several ranges (calendar).</summary>
        MultipleRange,
    }
}
