/*
 * Keyboard cursor of the day grid. Move shifts PureCalendar.VisitDate by the count for each arrow
 * key, skipping days PureCalendar reports as disabled or that ItemValidator rejects, and ignores a
 * move whose target falls outside ActualMinDate..ActualMaxDate. When the target lies before
 * FirstDate or after LastDate, the calendar pages back or forward before the cursor is set. Each
 * change is passed to RefreshMove with the old and new dates. Submit selects the visited day, and
 * Reset clears it.
 */
using System;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// The keyboard cursor of the day grid: the arrow keys move a highlighted ("visited") day and releasing the key selects it.
    /// </summary>
    internal class DaySlotMovable : SlotMove
    {
        internal DaySlotMovable(PureCalendar pureCalendar)
            : base(pureCalendar)
        {
        }

        private C1Calendar Calendar => PureCalendar.Calendar;

        internal override void MoveDown()
        {
            Move(MoveDownCount);
        }

        internal override void MoveUp()
        {
            Move(MoveUpCount);
        }

        internal override void MoveLeft()
        {
            Move(MoveLeftCount);
        }

        internal override void MoveRight()
        {
            Move(MoveRightCount);
        }

        internal override SlotMove Submit(KeyboardEventArgs args)
        {
            if (PureCalendar.VisitDate.HasValue && Calendar != null)
            {
                // Selection happens only when a day is being visited; without one, releasing the
                // key does nothing but return this same mover.
                Calendar.Select(PureCalendar.VisitDate.Value, args);
            }
            return this;
        }

        internal override void Reset()
        {
            var oldValue = PureCalendar.VisitDate;
            // The visit is cleared first, and the refresh runs only when a day was actually
            // highlighted.
            PureCalendar.VisitDate = null;
            if (oldValue.HasValue)
            {
                PureCalendar.RefreshMove(oldValue, null);
            }
        }

        private void Move(int step)
        {
            var calendar = Calendar;
            if (calendar == null || step == 0)
            {
                return;
            }
            var oldValue = PureCalendar.VisitDate;
            // The cursor continues from the visited day, or else from the day part of the selected
            // date.
            var start = oldValue ?? calendar.SelectedDate?.Date;
            if (!start.HasValue)
            {
                // No cursor yet: it appears on the first enabled day of the month shown.
                SetVisitDate(null, FindEnabled(calendar.ActualDisplayDate.GetFirstDayOfMonth(), 1, calendar));
                return;
            }
            var date = Step(start.Value, step);
            // The loop keeps stepping the same distance in the same direction. For example, with a
            // step of 7, a rejected day one week on leads to the day two weeks on; a null from
            // Step ends the loop.
            while (date.HasValue && (PureCalendar.IsDisabled(date) || calendar.ItemValidator?.Invoke(date.Value) == false))
            {
                date = Step(date.Value, step);
            }
            // An unreachable or out-of-range target leaves the cursor where it was.
            if (!date.HasValue || date.Value < calendar.ActualMinDate || date.Value > calendar.ActualMaxDate)
            {
                return;
            }
            if (date.Value < PureCalendar.FirstDate())
            {
                calendar.GoBack();
            }
            else if (date.Value > PureCalendar.LastDate())
            {
                calendar.GoForward();
            }
            SetVisitDate(oldValue, date);
        }

        private void SetVisitDate(DateTime? oldValue, DateTime? newValue)
        {
            if (!newValue.HasValue)
            {
                return;
            }
            PureCalendar.VisitDate = newValue;
            PureCalendar.RefreshMove(oldValue, newValue);
        }

        private static DateTime? Step(DateTime date, int days)
        {
            // Working in ticks lets a step past the DateTime range return null instead of
            // throwing. For example, -1 day from DateTime.MinValue gives negative ticks.
            var ticks = date.Ticks + days * TimeSpan.TicksPerDay;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return null;
            }
            return new DateTime(ticks);
        }

        private static DateTime? FindEnabled(DateTime date, int step, C1Calendar calendar)
        {
            DateTime? current = date;
            // Walks forward until ActualMaxDate and returns the first day that is at or after
            // ActualMinDate and not rejected by ItemValidator. When none is found it returns null,
            // which SetVisitDate ignores.
            while (current.HasValue && current.Value <= calendar.ActualMaxDate)
            {
                if (current.Value >= calendar.ActualMinDate && calendar.ItemValidator?.Invoke(current.Value) != false)
                {
                    return current;
                }
                current = Step(current.Value, step);
            }
            return null;
        }
    }
}
