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
    }
}
