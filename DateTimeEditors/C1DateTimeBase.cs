using System;
using System.Globalization;
using System.Threading.Tasks;
using C1.Blazor.Calendar;
using C1.Blazor.Core;
using C1.Blazor.DateTimeEditors.Views;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// Base of the date and time pickers: a drop-down whose header is a text box and whose popup holds a calendar
    /// (and/or a time panel), with a <see cref="Value"/> kept within <see cref="MinDate"/> and <see cref="MaxDate"/>.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public abstract class C1DateTimeBase<T> : C1DropDown, ICalendarIconCustomization, ICalendarStyle
    {
        /// <summary>
        /// Set while parameters are applied or SetValueSilently runs. The ValueProperty callback
        /// then skips NotifyChange, so only the user's changes raise events.
        /// </summary>
        private bool _settingParameters;

        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="Format"/> dependency property.
        /// </summary>
        protected static readonly DependencyProperty FormatProperty =
            DependencyPropertyEx.Register<C1DateTimeBase<T>, string>(nameof(Format), null,
            null,
            delegate (C1DateTimeBase<T> c, string o, string n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property; a change made by the user (not by the parameters) calls <see cref="NotifyChange"/>.
        /// </summary>
        protected static readonly DependencyProperty ValueProperty =
            DependencyPropertyEx.Register<C1DateTimeBase<T>, T>(nameof(Value), default(T),
            null,
            delegate (C1DateTimeBase<T> c, T o, T n) { if (!c._settingParameters) { c.NotifyChange(); } },
            null, false);

        /// <summary>
        /// Refreshes <paramref name="sender"/> after one of its properties changed.
        /// </summary>
        protected static void HandlePropertyChanged<TP>(C1DateTimeBase<T> sender, TP oldValue, TP newValue)
        {
            sender.Refresh();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets the standard or custom format of the shown value.
        /// </summary>
        public abstract string Format { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public abstract T Value { get; set; }

        /// <summary>
        /// Gets or sets the earliest date the user can pick or type.
        /// </summary>
        [Parameter]
        public DateTime? MinDate { get; set; }

        /// <summary>
        /// Gets or sets the latest date the user can pick or type.
        /// </summary>
        [Parameter]
        public DateTime? MaxDate { get; set; }

        /// <summary>
        /// Gets or sets the number of months the calendar shows.
        /// </summary>
        [Parameter]
        public int MonthCount { get; set; } = 1;

        /// <summary>
        /// Gets or sets whether the calendar shows the days of the adjacent months.
        /// </summary>
        [Parameter]
        public bool ShowAdjacentDay { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the calendar fills its container.
        /// </summary>
        [Parameter]
        public bool IsFullScreen { get; set; }

        /// <summary>
        /// Gets or sets how the calendar lays out several months.
        /// </summary>
        [Parameter]
        public CalendarOrientation CalendarOrientation { get; set; }

        /// <summary>
        /// Gets or sets the format of the day-of-week names of the calendar.
        /// </summary>
        [Parameter]
        public string DayOfWeekFormat { get; set; }

        /// <summary>
        /// Gets or sets the format of the month header of the calendar.
        /// </summary>
        [Parameter]
        public string HeaderMonthFormat { get; set; }

        /// <summary>
        /// Gets or sets the style of the calendar.
        /// </summary>
        [Parameter]
        public C1Style CalendarStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public RenderFragment<C1Style> NextIconTemplate { get; set; }

        /// <inheritdoc />
        [Parameter]
        public RenderFragment<C1Style> PrevIconTemplate { get; set; }

        /// <inheritdoc />
        [Parameter]
        public RenderFragment<C1Style> TodayIconTemplate { get; set; }

        /// <inheritdoc />
        [Parameter]
        public RenderFragment<C1Style> ExpandViewIconTemplate { get; set; }

        /// <inheritdoc />
        [Parameter]
        public RenderFragment<C1Style> CollapseViewIconTemplate { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style HeaderStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style DayOfWeekStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style DayStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style SelectedDateStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style TodayStyle { get; set; }

        /// <inheritdoc />
        [Parameter]
        public C1Style AdjacentDayStyle { get; set; }

        /// <summary>
        /// Gets or sets the text shown while the box is empty.
        /// </summary>
        [Parameter]
        public string Placeholder { get; set; }

        /// <summary>
        /// Gets or sets whether the user can neither type nor open the drop-down.
        /// </summary>
        [Parameter]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets whether clicks in the text box stop there (for hosts such as grids that react to clicks).
        /// </summary>
        [Parameter]
        public bool StopOnClickPropagation { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the calendar shown in the drop-down (null while it is closed).
        /// </summary>
        internal C1Calendar C1Calendar { get; set; }

        /// <summary>
        /// Gets or sets the text box of the header.
        /// </summary>
        internal DateTimeTextBox C1TextBox { get; set; }

        /// <summary>
        /// Gets whether <see cref="Format"/> can format a date.
        /// </summary>
        protected bool HasValidFormat
        {
            get
            {
                try
                {
                    // Validity is probed by formatting today's date. A FormatException means the
                    // format is unusable. This runs on every read of the property.
                    DateTime.Today.ToString(Format, CultureInfo.CurrentCulture);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Sets the parameters; value changes made here are not reported as the user's changes.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Values coming from the parent are applied with the flag set, so they are not echoed
            // back through ValueChanged.
            _settingParameters = true;
            try
            {
                parameters.SetParameterProperties(this);
            }
            finally
            {
                // Reset in finally, so a throwing setter does not leave change events suppressed.
                _settingParameters = false;
            }
            // The properties are already assigned, so the base receives an empty set. It still
            // runs its usual parameter and render steps.
            return base.SetParametersAsync(ParameterView.Empty);
        }

        /// <summary>
        /// Keeps <paramref name="value"/> within <see cref="MinDate"/> and <see cref="MaxDate"/>.
        /// </summary>
        protected DateTime? ClampDateValue(DateTime? value)
        {
            // Null passes unchanged, and each bound applies only when set. The comparison includes
            // the time, so a value one hour before MinDate becomes MinDate.
            if (value == null)
            {
                return null;
            }
            if (MinDate != null && value < MinDate)
            {
                return MinDate;
            }
            if (MaxDate != null && value > MaxDate)
            {
                return MaxDate;
            }
            return value;
        }

        /// <summary>
        /// Parses <paramref name="text"/> with <see cref="Format"/> and the current culture;
        /// with <paramref name="tryAdapt"/> any date the culture understands is accepted too.
        /// </summary>
        protected internal bool TryParseDate(string text, out DateTime result, bool tryAdapt = false)
        {
            var culture = CultureInfo.CurrentCulture;
            // The exact Format is tried first. The text is trimmed, and AllowWhiteSpaces also
            // tolerates inner spaces.
            if (HasValidFormat && DateTime.TryParseExact(text?.Trim(), Format, culture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return true;
            }
            if (tryAdapt)
            {
                // The fallback accepts any form the current culture parses, so text in a different
                // pattern from Format can still be accepted.
                return DateTime.TryParse(text?.Trim(), culture, DateTimeStyles.AllowWhiteSpaces, out result);
            }
            result = default;
            return false;
        }

        /// <summary>
        /// Forgets the calendar when the drop-down closes (it is removed with the popup).
        /// </summary>
        protected override Task OnIsDropDownOpenChanged()
        {
            if (!IsDropDownOpen)
            {
                // The calendar is removed with the popup, so its reference is dropped. Code using
                // C1Calendar checks it for null.
                C1Calendar = null;
            }
            return base.OnIsDropDownOpenChanged();
        }

        /// <summary>
        /// Refreshes the control.
        /// </summary>
        public virtual void Refresh()
        {
            Invalidate();
        }

        /// <summary>
        /// Raises the value-changed events of the picker.
        /// </summary>
        internal abstract void NotifyChange();

        /// <summary>
        /// Sets <see cref="Value"/> without reporting it as the user's change.
        /// </summary>
        private protected void SetValueSilently(T value)
        {
            _settingParameters = true;
            Value = value;
            _settingParameters = false;
        }

        #endregion
    }
}
