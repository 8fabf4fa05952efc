/*
 * A Blazor date/time picker component with a text box header and a drop-down that holds a calendar
 * and a time panel. Typed text is buffered in _typingValue and only parsed when the text box
 * reports the edit finished; it is then submitted, or the last accepted value in _rollBackValue is
 * restored. Calendar clicks, time panel picks and typed dates all pass through SubmitChange and
 * ChangeDate, which reject values outside MinDate/MaxDate by rolling back. ViewMode chooses
 * between showing both panels side by side (Expandable) or one at a time with chevron buttons that
 * flip SelectionMode (Switchable). FixSize runs after each render to fit the popup width to the
 * panels shown.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using C1.Blazor.Calendar;
using C1.Blazor.Core;
using C1.Blazor.DateTimeEditors.EventArgs;
using C1.Blazor.DateTimeEditors.Views;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// The C1DateTimePicker is a rich component that allows users to select a specific date and/or time.
    /// </summary>
    public class C1DateTimePicker : C1DateTimeBase<DateTime?>
    {
        #region Fields
        /// <summary>
        /// Padding given to both the calendar and the time panel styles.
        /// </summary>
        private const double ContentPadding = 12;
        /// <summary>
        /// Pixel width reserved for the time panel: added to the calendar width in Expandable mode,
        /// used alone for the popup in Switchable time mode, and used as the second grid column
        /// when not full screen.
        /// </summary>
        private const double TimePanelWidth = 210;
        /// <summary>
        /// Raw header text while the user types; GetText shows it instead of the formatted Value as
        /// long as _isTyping is set.
        /// </summary>
        private string _typingValue = "";
        private TimeSelectionPanel _timeSelectionPanel;
        /// <summary>
        /// Last accepted value; DiscardChange restores it when typed text cannot be parsed or a
        /// date falls outside MinDate/MaxDate.
        /// </summary>
        private DateTime? _rollBackValue;
        #endregion
        [Parameter]
        /// <inheritdoc />
        public override string Format
        {
            get
            {
                string format = (string)GetValue(FormatProperty);
                // An empty or whitespace format falls back to "g", the general short date plus
                // short time pattern, so GetText always has a pattern to format with.
                if (string.IsNullOrWhiteSpace(format))
                    return "g";
                return format;
            }
            set { SetValue(FormatProperty, value); }
        }

        [Parameter]
        /// <inheritdoc />
        public sealed override DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set
            {
                // Every assignment, including parameter binding and the assignments in ChangeDate,
                // passes through ClampDateValue before the value is stored.
                value = ClampDateValue(value);
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Provides an event handler for the C1CalendarBase.ValueChanged event.
        /// This event handler can be customized by the user.
        /// </summary>
        [Parameter]
        public EventHandler<DateTimeValueChangedEventArgs> OnValueChanged { get; set; }

        /// <summary>
        /// A call-back event-handler that allows using property names with binding, and allows data binding with event propagation.
        /// </summary>
        [Parameter]
        public EventCallback<DateTime?> ValueChanged { get; set; }

        /// <summary>
        /// Gets or sets whether to show date panel or time panel .
        /// </summary>
        [Parameter]
        public SelectionMode SelectionMode { get; set; }
        /// <summary>
        /// Represents the selection mode of a <see cref="DateTimePickerViewMode"/> value.
        /// </summary>
        [Parameter]
        public DateTimePickerViewMode ViewMode { get; set; }
        /// <inheritdoc/>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // Reseeding from the incoming parameter makes a rejected edit restore the value the
            // parent most recently supplied.
            _rollBackValue = ClampDateValue(Value);
        }

        /// <inheritdoc/>
        internal override void OnButtonCheckedChanged()
        {
            // The base toggle handling runs only when the picker is both enabled and editable.
            if (!IsEnabled)
                return;
            if (IsReadOnly)
                return;
            base.OnButtonCheckedChanged();
        }

        internal override C1Style GetStyle()
        {
            // Works on a copy of Style, so the disabled background is not written back into the
            // caller's style.
            var style = new C1Style(Style);
            if (!IsEnabled)
                style.Merge(new C1Style { BackgroundColor = ThemeEx.ApplicationTheme.DisabledBackgroundBrush });
            return style;
        }

        internal override RenderFragment GetHeaderFragment()
        {
            return builder =>
            {
                // Chosen at render time: the buffered text while typing, otherwise the formatted
                // Value or an empty string.
                string date = GetText();
                builder.OpenComponent<DateTimeTextBox>(1);
                C1Style style = new C1Style() { BorderWidth = 0, ["outline"] = "none" };
                if (!IsEnabled)
                    style.Merge(new C1Style { BackgroundColor = ThemeEx.ApplicationTheme.DisabledBackgroundBrush });
                builder.AddAttribute(2, "Style", style);
                builder.AddAttribute(3, "Text", date);
                // Each keystroke marks typing and buffers the text, so re-renders during editing
                // keep showing the raw input instead of reformatting Value.
                builder.AddAttribute(4, nameof(DateTimeTextBox.TextChanged), EventCallback.Factory.Create<string>(this, (string value) =>
                {
                    StartTypingIfNeeded();
                    _typingValue = value;
                }));
                // The buffered text is committed only when the text box signals the edit is
                // finished, through ProcessInput.
                builder.AddAttribute(5, nameof(DateTimeTextBox.FinishedTextChange), EventCallback.Factory.Create<string>(this, ProcessInput));
                builder.AddAttribute(6, "StopOnClickPropagation", false);
                builder.AddAttribute(9, nameof(C1TextBox.Placeholder), Placeholder);
                builder.AddAttribute(10, nameof(IsEnabled), IsEnabled);
                builder.AddAttribute(11, nameof(IsReadOnly), IsReadOnly);
                // The captured text box is what DiscardChange clears when there is no value to
                // roll back to.
                builder.AddComponentReferenceCapture(12, (obj) => { if (obj is DateTimeTextBox textBox) C1TextBox = textBox; });
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Empty text clears the value; text that parses is submitted and range-checked; anything
        /// else reverts, so typing "abc" leaves the previous value shown in its formatted form.
        /// </summary>
        protected void ProcessInput(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                SubmitChange(null);
            }
            else
            {
                if (TryParseDate(value, out DateTime date, true))
                    SubmitChange(date);
                else
                    DiscardChange();
            }
        }

        internal override RenderFragment GetContentFragment()
        {
            return builder =>
            {
                // Switchable mode shows only one panel, picked by SelectionMode; any ViewMode
                // other than Switchable or Expandable renders no content.
                if (ViewMode == DateTimePickerViewMode.Switchable)
                {
                    SwitchableViewModeFragment(builder);
                    return;
                }

                if (ViewMode == DateTimePickerViewMode.Expandable)
                {
                    // Expandable mode wraps the calendar and time panel in a grid div so they sit
                    // side by side.
                    builder.OpenElement(1, "div");
                    builder.AddAttribute(2, "style", GetHorizontalAlignmentStyle());

                    builder.AddContent(3, RenderCalendarFragment);
                    builder.AddContent(4, RenderTimeSelectionFragment);
                    builder.CloseElement();
                }
            };
        }

        #region internal events
        protected override void OnAfterRender(bool firstRender)
        {
            // Sizing runs after every render because the calendar width and the visible panels can
            // change between renders.
            FixSize();
            base.OnAfterRender(firstRender);
        }

        void FixSize()
        {
            // Only an open, non-full-screen popup with a captured calendar is resized.
            if (IsDropDownOpen && !IsFullScreen && C1Calendar != null)
            {
                // Calendar width is its explicit style width, or PanelMinWidth when unset, plus
                // left and right margins; for example width 300 with margins 10 and 10 gives 320,
                // and Expandable mode then sets the popup to 320 + 210 = 530 pixels.
                var horizontalMargins = (C1Calendar?.Style?.Margin?.Left ?? 0) + (C1Calendar?.Style?.Margin?.Right ?? 0);
                var calendarWidth = (C1Calendar?.Style?.Width?.Value ?? C1Calendar.PanelMinWidth) + horizontalMargins;
                if (ViewMode == DateTimePickerViewMode.Switchable)
                {
                    if (SelectionMode == SelectionMode.Date)
                    {
                        SetPopupWidth(calendarWidth.DoubleValueToPixel());
                    }
                    else if (SelectionMode == SelectionMode.Time)
                    {
                        SetPopupWidth(TimePanelWidth.DoubleValueToPixel());
                    }
                }
                else
                {
                    var width = calendarWidth + TimePanelWidth;
                    SetPopupWidth(width.DoubleValueToPixel());
                }
            }
        }
        protected override Task OnIsDropDownOpenChanged()
        {
            // Closing the popup in Switchable mode puts SelectionMode back to Date, so the next
            // opening starts on the calendar.
            if (ViewMode == DateTimePickerViewMode.Switchable && !IsDropDownOpen)
            {
                // 重置至日期選擇
                SelectionMode = SelectionMode.Date;
            }
            return base.OnIsDropDownOpenChanged();
        }
        #endregion

        #region switch view modes
        /// <summary>
        /// Chevron-down button shown under the calendar; clicking it switches to the time panel and
        /// Invalidate forces the re-render.
        /// </summary>
        void ExpanseContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<C1HtmlButton>(2);
            builder.AddAttribute(3, "Style", new C1Style() { BorderWidth = 0, Height = 35 });
            builder.AddAttribute(4, "TabIndex", -1);//skip by default browser tab
            builder.AddAttribute(5, nameof(C1HtmlButton.Click), EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs =>
            {
                SelectionMode = SelectionMode.Time;
                Invalidate();
            }));
            builder.AddAttribute(6, nameof(C1HtmlButton.ChildContent), C1IconTemplate.ChevronDown(new C1Style { Width = 14, Height = 14 }));
            builder.CloseComponent();
        }
        /// <summary>
        /// Chevron-up button shown above the time panel; clicking it returns to the calendar.
        /// </summary>
        void CollapseContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<C1HtmlButton>(2);
            builder.AddAttribute(3, "Style", new C1Style() { BorderWidth = 0, Height = 35 });
            builder.AddAttribute(4, "TabIndex", -1);//skip by default browser tab
            builder.AddAttribute(5, nameof(C1HtmlButton.Click), EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs =>
            {
                SelectionMode = SelectionMode.Date;
                Invalidate();
            }));
            builder.AddAttribute(6, nameof(C1HtmlButton.ChildContent), C1IconTemplate.ChevronUp(new C1Style { Width = 14, Height = 14 }));
            builder.CloseComponent();
        }
        #endregion

        #region Handle changed value

        /// <summary>
        /// Typing ends first so the header shows the formatted result; the rollback value moves
        /// forward only when ChangeDate accepts the date.
        /// </summary>
        void SubmitChange(DateTime? dateValue)
        {
            StopTyping();
            if (ChangeDate(dateValue))
                _rollBackValue = dateValue;
        }
        void StopTyping()
        {
            _typingValue = string.Empty;
            _isTyping = false;
        }
        void StartTypingIfNeeded()
        {
            if (!_isTyping)
            {
                _isTyping = true;
            }
        }
        /// <summary>
        /// With a rollback value the previous date is re-applied; without one Value is left
        /// unchanged, so the text box is cleared directly to drop the rejected input.
        /// </summary>
        void DiscardChange()
        {
            StopTyping();
            if (_rollBackValue != null)
                ChangeDate(_rollBackValue);
            else
            {
                C1TextBox.SetText("");
            }
        }

        /// <summary>
        /// Out-of-range dates trigger DiscardChange and return false so SubmitChange keeps the old
        /// rollback; null resets the calendar to today's month and clears its selection. Returns
        /// true when the value is applied.
        /// </summary>
        bool ChangeDate(DateTime? dateValue)
        {
            if (dateValue != null)
            {
                if (MaxDate != null && dateValue > MaxDate)
                {
                    DiscardChange();
                    return false;
                }

                if (MinDate != null && dateValue < MinDate)
                {
                    DiscardChange();
                    return false;
                }

                Value = dateValue;
                // Keeps the calendar's highlighted day in step with the new value.
                C1Calendar?.Select(dateValue.Value);
            }
            else
            {
                //reset display
                C1Calendar?.SelectDisplayDate(DateTime.Today);
                C1Calendar?.SetSelectedDates(null);
            }
            Value = dateValue;
            return true;
        }

        /// <summary>
        /// Raises both the plain .NET handler and the Blazor binding callback with the current
        /// Value; reached through NotifyChange.
        /// </summary>
        void TriggerChangeEvents()
        {
            OnValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs { Value = Value });
            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(Value);
            }
        }

        /// <summary>
        /// The calendar is refreshed unless keepCalendar is set; the time panel is always refreshed
        /// when captured.
        /// </summary>
        internal void Refresh(bool keepCalendar = false)
        {
            if (!keepCalendar)
            {
                C1Calendar?.Refresh();
            }

            _timeSelectionPanel?.Refresh();
        }
        /// <summary>
        /// The public refresh leaves the calendar's state alone, refreshes the time panel, then
        /// runs the base refresh.
        /// </summary>
        public override void Refresh()
        {
            Refresh(keepCalendar: true);
            base.Refresh();
        }
        #endregion
        /// <summary>
        /// True from the first keystroke until StopTyping runs in SubmitChange or DiscardChange.
        /// </summary>
        private bool _isTyping;
        internal override void NotifyChange() => TriggerChangeEvents();
        private string GetText()
        {
            if (_isTyping)
                return _typingValue;
            // The whole formatted string is upper-cased, so lowercase designators or month names
            // appear in capitals.
            if (Value.HasValue && HasValidFormat)
                return Value.Value.ToString(Format).ToUpper();
            return "";
        }
        /// <summary>
        /// In full screen, 100 is split into MonthCount*2+1 integer columns: two per month for the
        /// calendar and one for the time panel; MonthCount 1 gives 100/3 = 33, so "66% 33%", and
        /// MonthCount 2 gives "80% 20%". The integer remainder stays unused.
        /// </summary>
        private C1Style GetHorizontalAlignmentStyle()
        {
            if (IsFullScreen)
            {
                //calendar總寬度為最大比例
                int columnWidth = 100 / (MonthCount * 2 + 1);
                return new C1Style
                {
                    Display = C1StyleDisplay.Grid,
                    Height = "100%",
                    ["grid-template-columns"] = $"{columnWidth * MonthCount * 2}% {columnWidth}%"
                };
            }

            // Outside full screen the calendar column sizes itself and the time column is 210px in
            // Expandable mode, 0px otherwise.
            return new C1Style()
            {
                Display = C1StyleDisplay.Grid,
                ["grid-template-columns"] = $"auto {(ViewMode == DateTimePickerViewMode.Expandable ? TimePanelWidth : 0)}px"
            };
        }

        private void RenderCalendarFragment(RenderTreeBuilder treeBuilder)
        {
            treeBuilder.OpenComponent<C1Calendar>(1);
            // The calendar reports only a day; HandlePartialValue adds the current time of day
            // before submitting.
            treeBuilder.AddAttribute(2, "SelectedDateChanged", EventCallback.Factory.Create<DateTime>(this, HandlePartialValue));
            treeBuilder.AddAttribute(4, nameof(C1Calendar.SelectedDate), Value);
            treeBuilder.AddAttribute(5, nameof(C1Calendar.NextIconTemplate), NextIconTemplate);
            treeBuilder.AddAttribute(6, nameof(C1Calendar.PrevIconTemplate), PrevIconTemplate);
            treeBuilder.AddAttribute(7, nameof(C1Calendar.TodayIconTemplate), TodayIconTemplate);
            treeBuilder.AddAttribute(8, nameof(C1Calendar.ExpandViewIconTemplate), ExpandViewIconTemplate);
            treeBuilder.AddAttribute(9, nameof(C1Calendar.CollapseViewIconTemplate), CollapseViewIconTemplate);
            treeBuilder.AddAttribute(10, nameof(C1Calendar.HeaderStyle), HeaderStyle);
            treeBuilder.AddAttribute(11, nameof(C1Calendar.DayOfWeekStyle), DayOfWeekStyle);
            treeBuilder.AddAttribute(12, nameof(C1Calendar.DayStyle), DayStyle);
            treeBuilder.AddAttribute(13, nameof(C1Calendar.SelectedDateStyle), SelectedDateStyle);
            treeBuilder.AddAttribute(14, nameof(C1Calendar.TodayStyle), TodayStyle);
            treeBuilder.AddAttribute(15, nameof(C1Calendar.AdjacentDayStyle), AdjacentDayStyle);
            treeBuilder.AddAttribute(16, nameof(MonthCount), MonthCount);
            treeBuilder.AddAttribute(17, nameof(IsFullScreen), IsFullScreen);
            treeBuilder.AddAttribute(18, "Orientation", CalendarOrientation);
            treeBuilder.AddAttribute(23, nameof(C1Calendar.DayOfWeekFormat), DayOfWeekFormat);
            treeBuilder.AddAttribute(24, nameof(C1Calendar.HeaderMonthFormat), HeaderMonthFormat);
            // The default padding is set first and CalendarStyle is merged in afterwards.
            C1Style style = new C1Style { Padding = ContentPadding };
            style.Merge(CalendarStyle);
            treeBuilder.AddAttribute(25, nameof(C1Calendar.Style), style);
            treeBuilder.AddAttribute(26, nameof(C1Calendar.MaxDate), MaxDate);
            treeBuilder.AddAttribute(27, nameof(C1Calendar.MinDate), MinDate);
            treeBuilder.AddAttribute(28, nameof(C1Calendar.ShowAdjacentDay), ShowAdjacentDay);
            treeBuilder.AddComponentReferenceCapture(29, RefCallBackC1Calendar);
            treeBuilder.CloseComponent();

            void RefCallBackC1Calendar(object obj)
            {
                if (obj is C1Calendar calendar)
                {
                    C1Calendar = calendar;
                    // When the calendar changes view, the popup is resized to its new width.
                    C1Calendar.ViewModeChangedHandler = (sender, args) => FixSize();
                }
            }
        }

        /// <summary>
        /// Keeps the existing time of day, or midnight when Value is null: with Value at 14:30,
        /// picking another day gives that day at 14:30, then clamped if it lands on the MinDate or
        /// MaxDate day.
        /// </summary>
        private void HandlePartialValue(DateTime value)
        {
            if (C1Calendar != null)
            {
                value = ClampTimeIfNeeded(value.Date + (Value?.TimeOfDay ?? TimeSpan.Zero), MinDate, MaxDate);

                SubmitChange(value);
            }
        }

        /// <summary>
        /// Clamps the time only on the same calendar day as min or max; other days pass unchanged.
        /// With min at day D 09:00, a value of D 08:00 becomes D 09:00; with max at D 17:00, D
        /// 18:00 becomes D 17:00.
        /// </summary>
        internal static DateTime ClampTimeIfNeeded(DateTime value, DateTime? min, DateTime? max)
        {
            if (min != null)
                if (value.Date == min.Value.Date)
                    value = value.Date + (value.TimeOfDay < min.Value.TimeOfDay ? min.Value.TimeOfDay : value.TimeOfDay);
            if (max != null)
                if (value.Date == max.Value.Date)
                    return value.Date + (value.TimeOfDay > max.Value.TimeOfDay ? max.Value.TimeOfDay : value.TimeOfDay);
            return value;
        }

        private void RenderTimeSelectionFragment(RenderTreeBuilder builder)
        {
            // The time panel gets the same Value and MinDate/MaxDate range as the calendar.
            builder.OpenComponent<TimeSelectionPanel>(30);
            builder.AddAttribute(31, nameof(TimeSelectionPanel.Value), Value);
            C1Style style = new C1Style() { BackgroundColor = C1Color.White, Padding = ContentPadding };
            //switch view mode時不需要分隔線
            if (ViewMode == DateTimePickerViewMode.Expandable)
            {
                style.Merge(new C1Style { ["border-left"] = "1px solid #efefef" });
            }

            builder.AddAttribute(35, nameof(TimeSelectionPanel.Style), style);
            // The time panel is always set to a 12-hour clock.
            builder.AddAttribute(36, nameof(TimeSelectionPanel.ClockType), ClockType.Type12);
            builder.AddAttribute(37, nameof(TimeSelectionPanel.IsFullScreen), IsFullScreen);
            builder.AddAttribute(38, nameof(TimeSelectionPanel.Max), MaxDate);
            builder.AddAttribute(39, nameof(TimeSelectionPanel.Min), MinDate);
            if (!IsFullScreen)
            {
                // Outside full screen each time column is capped at 270 pixels high.
                builder.AddAttribute(38, nameof(TimeSelectionPanel.ColumnStyle),
                    new C1Style { MaxHeight = 270 });
            }

            builder.AddAttribute(39, nameof(TimeSelectionPanel.ValueChanged),
                EventCallback.Factory.Create<DateTime>(this, SelectTime));
            builder.AddComponentReferenceCapture(40, (obj) => { if (obj is TimeSelectionPanel selectionPanel) _timeSelectionPanel = selectionPanel; });
            builder.CloseComponent();
        }

        private void SelectTime(DateTime value)
        {
            SubmitChange(value);
        }
        /// <summary>
        /// In Date mode the chevron-down button follows the calendar; in Time mode the chevron-up
        /// button precedes the time panel.
        /// </summary>
        private void SwitchableViewModeFragment(RenderTreeBuilder renderTreeBuilder)
        {
            if (SelectionMode == SelectionMode.Date)
            {
                renderTreeBuilder.AddContent(1, RenderCalendarFragment);
                renderTreeBuilder.AddContent(2, ExpanseContent);
            }
            else if (SelectionMode == SelectionMode.Time)
            {
                renderTreeBuilder.AddContent(1, CollapseContent);
                renderTreeBuilder.AddContent(2, RenderTimeSelectionFragment);
            }
        }
    }
}
