namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// Specifies how a <see cref="C1DateTimePicker"/> shows its calendar and its time panel.
    /// </summary>
    public enum DateTimePickerViewMode
    {
        /// <summary>
        /// The calendar and the time panel are shown side by side.
        /// </summary>
        Expandable,

        /// <summary>
        /// One of them is shown at a time; a button switches between them.
        /// </summary>
        Switchable
    }

    /// <summary>
    /// Specifies which panel a <see cref="C1DateTimePicker"/> in <see cref="DateTimePickerViewMode.Switchable"/> mode shows.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// The calendar.
        /// </summary>
        Date,

        /// <summary>
        /// The time panel.
        /// </summary>
        Time
    }

    /// <summary>
    /// Specifies the clock of a time panel.
    /// </summary>
    public enum ClockType
    {
        /// <summary>
        /// A 12-hour clock: hour, minute and AM/PM columns.
        /// </summary>
        Type12,

        /// <summary>
        /// A 24-hour clock: hour and minute columns.
        /// </summary>
        Type24
    }
}
