/*
 * Decides whether a date counts as selected. The default strategy checks exact membership in the
 * given list and treats a null list as no selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.Blazor.Calendar
{
    internal interface IDatesSelectionStrategy
    {
        bool IsDateSelected(IReadOnlyList<DateTime> selectedDates, DateTime customDate);
    }

    internal class DefaultDatesSelectionStrategy : IDatesSelectionStrategy
    {
        public virtual bool IsDateSelected(IReadOnlyList<DateTime> selectedDates, DateTime customDate)
        {
            return selectedDates != null && selectedDates.Contains(customDate);
        }
    }
}
