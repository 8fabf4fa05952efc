/*
 * Arrow-key movement of the selected day for SlotMove. Each direction offsets SelectedDate by its
 * configured count, which is 1 or 7 days for the day view's mover. If the result is out of range,
 * the method walks until an allowed date is found and selects it through Select with no modifiers.
 * Nothing happens without a SelectedDate or outside Day selection mode.
 */
using System.Linq;
using Microsoft.AspNetCore.Components.Web;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Moves the selected date between slots in response to keyboard navigation.
    /// </summary>
    public partial class SlotMove
    {
        internal void DoMoveDown()
        {
            var selectedDate = _calendar.SelectedDate;
            if (selectedDate.HasValue)
            {
                var date = selectedDate.Value.AddDays(MoveDownCount);
                if (_calendar.SelectionMode == C1SelectionMode.Day)
                {
                    // Moving down keeps to dates at or after ActualDisplayDate and steps back 7
                    // days until the date is within MinDate and MaxDate. Example: selected 28 May,
                    // MaxDate 31 May, display 28 May: 4 June is out of range, so 28 May is retried
                    // and selected again.
                    while (date >= _calendar.ActualDisplayDate)
                    {
                        if (date >= _calendar.ActualMinDate && date <= _calendar.ActualMaxDate)
                        {
                            _calendar.Select(date, false, false, false);
                            break;
                        }
                        date = date.AddDays(-7);
                    }
                }
            }
        }

        internal void DoMoveUp()
        {
            var selectedDate = _calendar.SelectedDate;
            if (selectedDate.HasValue)
            {
                var date = selectedDate.Value.AddDays(MoveUpCount);
                if (_calendar.SelectionMode == C1SelectionMode.Day)
                {
                    // Moving up mirrors moving down: the loop stays at or before the display date
                    // and steps forward a week.
                    while (date <= _calendar.ActualDisplayDate)
                    {
                        if (date >= _calendar.ActualMinDate && date <= _calendar.ActualMaxDate)
                        {
                            _calendar.Select(date, false, false, false);
                            break;
                        }
                        date = date.AddDays(7);
                    }
                }
            }
        }

        internal void DoMoveLeft()
        {
            var selectedDate = _calendar.SelectedDate;
            if (selectedDate.HasValue)
            {
                var date = selectedDate.Value.AddDays(MoveLeftCount);
                if (_calendar.SelectionMode == C1SelectionMode.Day)
                {
                    // Horizontal moves retry one day at a time, bounded by MinDate going left and
                    // by MaxDate going right.
                    while (date >= _calendar.ActualMinDate)
                    {
                        if (date >= _calendar.ActualMinDate && date <= _calendar.ActualMaxDate)
                        {
                            _calendar.Select(date, false, false, false);
                            break;
                        }
                        date = date.AddDays(-1);
                    }
                }
            }
        }

        internal void DoMoveRight()
        {
            var selectedDate = _calendar.SelectedDate;
            if (selectedDate.HasValue)
            {
                var date = selectedDate.Value.AddDays(MoveRightCount);
                if (_calendar.SelectionMode == C1SelectionMode.Day)
                {
                    while (date <= _calendar.ActualMaxDate)
                    {
                        if (date >= _calendar.ActualMinDate && date <= _calendar.ActualMaxDate)
                        {
                            _calendar.Select(date, false, false, false);
                            break;
                        }
                        date = date.AddDays(1);
                    }
                }
            }
        }
    }
}
