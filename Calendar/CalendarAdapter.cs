using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Provides adapter for <see cref="C1Calendar"/>, that allows to interact with it externally.
    /// </summary>
    public class CalendarAdapter : ViewAdapter
    {
        internal C1Calendar Calendar
        {
            get
            {
                // A direct cast, so a view that is not a C1Calendar throws here, whereas View
                // yields null.
                return (C1Calendar)_view;
            }
            set
            {
                _view = value;
            }
        }

        /// <summary>
        /// Gets or sets the current calendar.
        /// </summary>
        public new C1Calendar View { get => base.View as C1Calendar; set => base.View = value; }

        /// <summary>
        /// Selects new range of dates.
        /// </summary>
        public void SetSelectedDates(IReadOnlyList<DateTime> dates)
        {
            this.Calendar.SetSelectedDates(dates);
        }

        /// <summary>
        /// Changes the displayed date in the Calendar.
        /// </summary>
        public void SelectDisplayDate(DateTime displayDate)
        {
            this.Calendar.SelectDisplayDate(displayDate);
        }

        /// <summary>
        /// Gets the content of a slot: the slot template of the calendar when it has one, otherwise the day number,
        /// the day name, the month name or the year.
        /// </summary>
        internal RenderFragment GetSlotContentRenderFragment(CalendarSlotInfo slot)
        {
            var calendar = this.Calendar;
            var format = calendar.DateTimeFormat;
            switch (slot)
            {
                case CalendarDaySlotInfo daySlot when calendar.DaySlotTemplate != null:
                    return calendar.DaySlotTemplate(daySlot);
                case CalendarDaySlotInfo daySlot:
                    // The day is taken from the format's own calendar rather than DateTime.Day, so
                    // a non-Gregorian calendar shows its own day of month.
                    return Text(format.Calendar.GetDayOfMonth(daySlot.Date).ToString(format));
                case CalendarDayOfWeekSlotInfo dayOfWeekSlot when calendar.DayOfWeekSlotTemplate != null:
                    return calendar.DayOfWeekSlotTemplate(dayOfWeekSlot);
                case CalendarDayOfWeekSlotInfo dayOfWeekSlot:
                    if (!string.IsNullOrEmpty(calendar.DayOfWeekFormat))
                    {
                        // 2000-01-02 was a Sunday: a date with the slot's day of the week, to format.
                        var date = new DateTime(2000, 1, 2).AddDays((int)dayOfWeekSlot.DayOfWeek);
                        return Text(date.ToString(calendar.DayOfWeekFormat, format));
                    }
                    // Without a DayOfWeekFormat, the culture's shortest day name is used.
                    return Text(format.GetShortestDayName(dayOfWeekSlot.DayOfWeek));
                case CalendarMonthSlotInfo monthSlot:
                    return Text(monthSlot.Date.ToString(C1Calendar.MonthFormat, format));
                case CalendarYearSlotInfo yearSlot:
                    // The era is appended only when the calendar has more than one era, because
                    // there a year number alone is ambiguous.
                    return Text(yearSlot.Date.ToString(format.Calendar.Eras.Length > 1 ? C1Calendar.YearFormatWithEra : C1Calendar.YearFormat, format));
                default:
                    // Any other slot kind falls back to the short date pattern "d".
                    return Text(slot.Date.ToString("d", format));
            }
        }

        private static RenderFragment Text(string text)
        {
            // Sequence 0 is enough because the fragment adds a single node.
            return builder => builder.AddContent(0, text);
        }
    }
}
