using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// A range of dates from <see cref="Start"/> to <see cref="End"/>: the value of a <see cref="C1DateRangePicker"/>.
    /// </summary>
    public class DateRange : ICloneable
    {
        /// <summary>
        /// Null for a range built with the public constructor. In that case there is no clamping,
        /// ReadFromString returns false, and ToString uses "d" and " - ".
        /// </summary>
        private C1DateRangePicker _picker;

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="DateRange"/> class.
        /// </summary>
        public DateRange()
        {
        }

        internal DateRange(C1DateRangePicker picker)
        {
            _picker = picker;
        }

        /// <summary>
        /// Gets or sets the first date of the range.
        /// </summary>
        public DateTime? Start { get; set; }

        /// <summary>
        /// Gets or sets the last date of the range.
        /// </summary>
        public DateTime? End { get; set; }

        /// <summary>
        /// Gets whether both <see cref="Start"/> and <see cref="End"/> are set.
        /// </summary>
        public bool HasValue => Start.HasValue && End.HasValue;

        /// <summary>
        /// Gets each day from <see cref="Start"/> to <see cref="End"/> (only <see cref="Start"/> while the range is open).
        /// </summary>
        public IReadOnlyList<DateTime> Dates
        {
            get
            {
                var dates = new List<DateTime>();
                if (Start.HasValue)
                {
                    var last = End ?? Start.Value;
                    // Whole days, both ends included, time ignored. For example, 1 May 15:00 to 3
                    // May 09:00 gives 1, 2 and 3 May. An End earlier than Start gives no days.
                    for (var day = Start.Value.Date; day <= last.Date; day = day.AddDays(1))
                    {
                        dates.Add(day);
                    }
                }
                return dates;
            }
        }

        /// <summary>
        /// Gets whether the range belongs to a picker.
        /// </summary>
        public bool HasPicker()
        {
            return _picker != null;
        }

        internal void SetPicker(C1DateRangePicker picker)
        {
            _picker = picker;
        }

        /// <summary>
        /// Keeps the dates within the picker's bounds and puts them in order.
        /// </summary>
        internal void Restrict()
        {
            // Clamping needs a picker; the swap below applies either way.
            if (_picker != null)
            {
                Start = Clamp(Start);
                End = Clamp(End);
            }
            if (Start.HasValue && End.HasValue && End < Start)
            {
                (Start, End) = (End, Start);
            }
        }

        private DateTime? Clamp(DateTime? date)
        {
            if (date == null)
            {
                return null;
            }
            // An out-of-range date moves to the bound rather than being rejected; whole date-times
            // are compared.
            if (_picker.MinDate != null && date < _picker.MinDate)
            {
                return _picker.MinDate;
            }
            if (_picker.MaxDate != null && date > _picker.MaxDate)
            {
                return _picker.MaxDate;
            }
            return date;
        }

        /// <summary>
        /// Returns a copy of the range, belonging to the same picker.
        /// </summary>
        public object Clone()
        {
            // The copy has its own Start and End but shares the picker.
            return new DateRange(_picker) { Start = Start, End = End };
        }

        /// <summary>
        /// Clears both dates.
        /// </summary>
        internal void CleanValue()
        {
            Start = null;
            End = null;
        }

        /// <summary>
        /// Reads "start{separator}end" (or only a start) typed by the user, with the picker's format, without notifying the picker.
        /// </summary>
        /// <returns><c>true</c> if the text held a valid range.</returns>
        internal bool ReadFromString(string text)
        {
            if (_picker == null || string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string separator = _picker.Separator;
            string[] parts = text.Split(separator, StringSplitOptions.None);
            // A separator with spaces is retried trimmed, so "1/2/2024-1/5/2024" still splits when
            // the separator is " - ".
            if (parts.Length == 1 && separator.Trim().Length > 0)
            {
                parts = text.Split(separator.Trim(), StringSplitOptions.None);
            }
            // Three or more parts, or an unreadable start, fail with the range left unchanged.
            if (parts.Length > 2 || !_picker.TryParseDate(parts[0], out var start, true))
            {
                return false;
            }
            DateTime? end = null;
            // Nothing after the separator reads as an open range with no End.
            if (parts.Length == 2 && parts[1].Trim().Length > 0)
            {
                if (!_picker.TryParseDate(parts[1], out var parsedEnd, true))
                {
                    return false;
                }
                end = parsedEnd;
            }
            // Both ends are assigned only after every part has parsed, so a failure never leaves
            // half a range.
            Start = start;
            End = end;
            Restrict();
            return true;
        }

        /// <summary>
        /// Adds a picked date: the first sets <see cref="Start"/> (and clears <see cref="End"/>), the second sets <see cref="End"/>
        /// (the two are swapped when it is earlier); a completed range is reported to the picker.
        /// </summary>
        internal void SetSequence(DateTime? date)
        {
            if (date == null)
            {
                return;
            }
            // A first date, or one after a completed range, starts a new range.
            if (Start == null || End != null)
            {
                Start = date;
                End = null;
                return;
            }
            End = date;
            Restrict();
            // Only a completed range is reported to the picker.
            _picker?.NotifyChange();
        }

        /// <summary>
        /// Returns "start{separator}end" with the picker's format (only the start while the range is open).
        /// </summary>
        public override string ToString()
        {
            if (Start == null)
            {
                return "";
            }
            string format = _picker?.Format ?? "d";
            string separator = _picker?.Separator ?? " - ";
            string text = Start.Value.ToString(format, CultureInfo.CurrentCulture);
            return End == null ? text : text + separator + End.Value.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
