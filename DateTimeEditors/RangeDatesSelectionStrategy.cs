using System;
using System.Collections.Generic;
using System.Linq;
using C1.Blazor.Calendar;

namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// Shows every day between the first and the last selected dates as selected.
    /// </summary>
    internal class RangeDatesSelectionStrategy : DefaultDatesSelectionStrategy
    {
        /// <inheritdoc />
        public override bool IsDateSelected(IReadOnlyList<DateTime> selectedDates, DateTime customDate)
        {
            if (selectedDates == null || selectedDates.Count == 0)
            {
                return false;
            }
            // Compares calendar days only, so the time of day is ignored, and uses Min/Max so the
            // order in which dates were picked does not matter.
            return customDate.Date >= selectedDates.Min().Date && customDate.Date <= selectedDates.Max().Date;
        }
    }
}
