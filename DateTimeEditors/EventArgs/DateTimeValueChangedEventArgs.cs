using System;

namespace C1.Blazor.DateTimeEditors.EventArgs
{
    /// <summary>
    /// Provides the new value of a date or time picker.
    /// </summary>
    public class DateTimeValueChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public DateTime? Value { get; set; }
    }

    /// <summary>
    /// Provides the new value of a <see cref="C1DateRangePicker"/>.
    /// </summary>
    public class DateTimeRangeValueChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the new range (a copy).
        /// </summary>
        public DateRange Value { get; set; }
    }
}
