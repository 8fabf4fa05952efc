using System;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Provides data for the <see cref="C1Calendar.OnSelectionChanged"/> event.
    /// </summary>
    public class CalendarSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarSelectionChangedEventArgs"/> class.
        /// </summary>
        /// <param name="date">The date the user selected.</param>
        public CalendarSelectionChangedEventArgs(DateTime date)
        {
            // SelectedDate is set only here and is read-only afterwards.
            SelectedDate = date;
        }

        /// <summary>
        /// Gets the date the user selected.
        /// </summary>
        public DateTime SelectedDate { get; }
    }

    /// <summary>
    /// Provides data for the change of the <see cref="C1Calendar.ViewMode"/>.
    /// </summary>
    public class ViewModeChangedEventArgs : EventArgs
    {
    }
}
