/*
 * A date picker whose header text box shows either the formatted Value or, while the user types,
 * the raw typed text. Keystrokes only buffer text; when the text box reports a finished change,
 * ProcessInput parses it and either submits the date or restores the last accepted value. The
 * drop-down calendar feeds its selection through the same SubmitChange path. ChangeDate checks
 * MinDate and MaxDate, syncs the calendar and then sets Value, and _rollBackValue tracks the last
 * accepted date. NotifyChange raises both change notifications.
 */
using System;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Calendar;
using C1.Blazor.DateTimeEditors.EventArgs;
using C1.Blazor.DateTimeEditors.Views;
using std = System;
using p = C1.Blazor.Core.DependencyPropertyEx;
namespace C1.Blazor.DateTimeEditors;

/// <summary>
/// The <see cref="C1DatePicker"/> component let users select or type in a date.
/// </summary>
public class C1DatePicker : C1DateTimeBase<DateTime?>
{
    /// <summary>
    /// Raw text typed since the last submit or discard. It is shown instead of the formatted value
    /// only while _isTyping is true.
    /// </summary>
    private string _typingValue = "";
    /// <summary>
    /// Value restored by DiscardChange when input can't be parsed or is out of range. It is
    /// refreshed after each parameter pass and after every accepted ChangeDate; null makes
    /// DiscardChange clear the text box instead.
    /// </summary>
    private DateTime? _rollBackValue;
    private bool _isTyping;

    /// <summary>
    /// The standard or custom format for the date presentation. Default value: "d" standard format.
    /// </summary>
    [Parameter]
    public override string Format
    {
        get
        {
            var value = (string)GetValue(FormatProperty);
            // A null, empty or whitespace format falls back to the short date pattern "d".
            return string.IsNullOrWhiteSpace(value) ? "d" : value;
        }
        set => SetValue(FormatProperty, value);
    }

    /// <summary>
    /// The current value of the date.
    /// </summary>
    [Parameter]
    public sealed override DateTime? Value
    {
        get => (DateTime?)GetValue(ValueProperty);
        set
        {
            value = ClampDateValue(value);
            SetValue(ValueProperty, value);
        }
    }

    /// <summary>
    /// Event invoked when the <see cref="C1DatePicker"/> value has changed.
    /// </summary>
    [Parameter]
    public std.EventHandler<DateTimeValueChangedEventArgs> OnValueChanged { get; set; }

    /// <summary>
    /// Event invoked when the <see cref="C1DatePicker"/> value has changed.
    /// </summary>
    [Parameter]
    public EventCallback<DateTime?> ValueChanged { get; set; }

    internal override void OnButtonCheckedChanged()
    {
        // Opening or closing the drop-down is ignored while the picker is disabled or read-only,
        // so the calendar can't be used to change the date.
        if (!IsEnabled)
        {
            return;
        }
        if (IsReadOnly)
        {
            return;
        }

        base.OnButtonCheckedChanged();
    }

    internal override Core.C1Style GetStyle()
    {
        var style = new Core.C1Style(Style);

        // A disabled picker gets the theme's disabled background merged over its Style.
        if (!IsEnabled)
        {
            style.Merge(new Core.C1Style
            {
                BackgroundColor = Core.ThemeEx.ApplicationTheme.DisabledBackgroundBrush
            });
        }
        return style;
    }

    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Each parameter pass makes the clamped current value the rollback target, so a value
        // bound from outside is what bad input reverts to.
        _rollBackValue = ClampDateValue(Value);
    }

    private string GetDisplayValue()
    {
        if (_isTyping)
        {
            return _typingValue;
        }

        // Gives empty text when there is no date or HasValidFormat is false, so ToString never
        // runs with a format that isn't valid.
        return Value.HasValue && HasValidFormat ? Value?.ToString(Format) : "";
    }

    internal override RenderFragment GetHeaderFragment()
    {
        return builder =>
        {
            // Read at render time, so typed text survives re-renders until StopTyping clears the
            // typing state.
            var displayValue = GetDisplayValue();

            builder.OpenComponent<DateTimeTextBox>(1);
            var textBoxStyle = new Core.C1Style
            {
                BorderWidth = 0,
                ["outline"] = "none"
            };

            if (!IsEnabled)
            {
                textBoxStyle.Merge(new Core.C1Style
                {
                    BackgroundColor = Core.ThemeEx.ApplicationTheme.DisabledBackgroundBrush
                });
            }

            builder.AddAttribute(2, nameof(DateTimeTextBox.Style), textBoxStyle);
            builder.AddAttribute(3, nameof(DateTimeTextBox.Text), displayValue);
            // Each keystroke only marks typing and stores the text; parsing waits for
            // FinishedTextChange.
            builder.AddAttribute(4, nameof(DateTimeTextBox.TextChanged), EventCallback.Factory.Create<string>(this, value =>
            {
                StartTypingIfNeeded();
                _typingValue = value;
            }));
            builder.AddAttribute(5, nameof(DateTimeTextBox.FinishedTextChange), EventCallback.Factory.Create<string>(this, ProcessInput));
            builder.AddAttribute(6, nameof(DateTimeTextBox.StopOnClickPropagation), StopOnClickPropagation);
            builder.AddAttribute(9, nameof(DateTimeTextBox.Placeholder), Placeholder);
            builder.AddAttribute(10, nameof(DateTimeTextBox.IsEnabled), IsEnabled);
            builder.AddAttribute(11, nameof(DateTimeTextBox.IsReadOnly), IsReadOnly);

            // C1TextBox is what DiscardChange uses to blank the text when there is no rollback
            // value.
            builder.AddComponentReferenceCapture(12, obj =>
            {
                if (obj is DateTimeTextBox dateTimeTextBox)
                {
                    C1TextBox = dateTimeTextBox;
                }
            });
            builder.CloseComponent();
        };
    }

    /// <summary>
    /// Convert the user text input into date string according to format.
    /// </summary>
    protected void ProcessInput(string value)
    {
        // Empty text is a deliberate clear: it submits null rather than reverting to the previous
        // date.
        if (string.IsNullOrEmpty(value))
        {
            SubmitChange(null);
            return;
        }

        // tryAdapt lets TryParseDate accept looser input; text that still fails restores
        // _rollBackValue through DiscardChange.
        if (TryParseDate(value, out var result, tryAdapt: true))
        {
            SubmitChange(result);
        }
        else
        {
            DiscardChange();
        }
    }

    internal override RenderFragment GetContentFragment()
    {
        return builder =>
        {
            builder.OpenComponent<C1Calendar>(1);
            builder.AddAttribute(2, nameof(C1Calendar.SelectedDateChanged), EventCallback.Factory.Create<DateTime>(this, value =>
            {
                // The date is submitted only once the calendar reference has been captured, but
                // the drop-down closes either way.
                if (C1Calendar != null)
                {
                    SubmitChange(value);
                }

                IsDropDownOpen = false;
            }));

            // The calendar highlights the current Value, or nothing when Value is null.
            builder.AddAttribute(4, nameof(C1Calendar.SelectedDate), Value);
            builder.AddAttribute(5, nameof(C1Calendar.NextIconTemplate), NextIconTemplate);
            builder.AddAttribute(6, nameof(C1Calendar.PrevIconTemplate), PrevIconTemplate);
            builder.AddAttribute(7, nameof(C1Calendar.TodayIconTemplate), TodayIconTemplate);
            builder.AddAttribute(8, nameof(C1Calendar.ExpandViewIconTemplate), ExpandViewIconTemplate);
            builder.AddAttribute(9, nameof(C1Calendar.CollapseViewIconTemplate), CollapseViewIconTemplate);
            builder.AddAttribute(10, nameof(C1Calendar.HeaderStyle), HeaderStyle);
            builder.AddAttribute(11, nameof(C1Calendar.DayOfWeekStyle), DayOfWeekStyle);
            builder.AddAttribute(12, nameof(C1Calendar.DayStyle), DayStyle);
            builder.AddAttribute(13, nameof(C1Calendar.SelectedDateStyle), SelectedDateStyle);
            builder.AddAttribute(14, nameof(C1Calendar.TodayStyle), TodayStyle);
            builder.AddAttribute(15, nameof(C1Calendar.AdjacentDayStyle), AdjacentDayStyle);
            builder.AddAttribute(16, nameof(C1Calendar.MonthCount), MonthCount);
            builder.AddAttribute(17, nameof(C1Calendar.Style), CalendarStyle);
            builder.AddAttribute(18, nameof(C1Calendar.MaxDate), MaxDate);
            builder.AddAttribute(19, nameof(C1Calendar.MinDate), MinDate);
            builder.AddAttribute(20, nameof(C1Calendar.ShowAdjacentDay), ShowAdjacentDay);
            builder.AddAttribute(21, nameof(C1Calendar.IsFullScreen), IsFullScreen);
            builder.AddAttribute(22, nameof(C1Calendar.Orientation), CalendarOrientation);
            builder.AddAttribute(23, nameof(C1Calendar.DayOfWeekFormat), DayOfWeekFormat);
            builder.AddAttribute(24, nameof(C1Calendar.HeaderMonthFormat), HeaderMonthFormat);

            ///Capture the reference of C1Calendar in order to access the method and properties
            builder.AddComponentReferenceCapture(20, (obj) =>
            {
                // Keeps the calendar for Select and Refresh calls, and resizes the popup whenever
                // its view mode changes, since that changes its layout.
                if (obj is C1Calendar c1calendar)
                {
                    C1Calendar = c1calendar;

                    C1Calendar.ViewModeChangedHandler = (sender, args) =>
                    {
                        FixSize(); // C1Calendar adjust view after change view mode
                    };
                }
            });

            builder.CloseComponent();
        };
    }

    /// <inheritdoc />
    protected override void OnAfterRender(bool firstRender)
    {
        // Resizing after every render while open uses the calendar's style as actually rendered.
        if (IsDropDownOpen && C1Calendar != null)
        {
            // FixSize after render drop down, to get the accurate value of C1Calendar Style
            FixSize();
        }

        base.OnAfterRender(firstRender);
    }

    private void FixSize()
    {
        var leftMargin = C1Calendar?.Style?.Margin?.Left ?? 0d;
        var rightMargin = C1Calendar?.Style?.Margin?.Right ?? 0d;
        var totalMargin = leftMargin + rightMargin;

        // Uses the calendar's style width, or PanelMinWidth when none is set, plus both margins.
        // For example, width 300 with margins 5 and 5 gives 310 for SetPopupWidth.
        var calendarWidth = (C1Calendar?.Style?.Width?.Value ?? C1Calendar.PanelMinWidth) + totalMargin;

        SetPopupWidth(C1CalendarLayoutEx.DoubleValueToPixel(calendarWidth));
    }

    private void SubmitChange(DateTime? dateValue)
    {
        // Typing ends first so the header shows the formatted Value again rather than stale text.
        StopTyping();

        // The rollback target moves only when ChangeDate accepts the date; a rejected date leaves
        // it as it was.
        if (ChangeDate(dateValue))
        {
            _rollBackValue = dateValue;
        }
    }

    private void DiscardChange()
    {
        StopTyping();

        // A non-null rollback is re-applied through ChangeDate, which also resyncs the calendar.
        if (_rollBackValue != null)
        {
            ChangeDate(_rollBackValue);
        }
        else
        {
            C1TextBox.SetText("");
        }
    }

    private bool ChangeDate(DateTime? dateValue)
    {
        if (dateValue != null)
        {
            // A date outside MinDate or MaxDate is reverted by DiscardChange and reported as
            // false, so Value is not set to it.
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

            C1Calendar?.Select(dateValue.Value);
        }
        else
        {
            // Clearing the date moves the calendar back to today's month and removes its
            // selection.
            C1Calendar?.SelectDisplayDate(DateTime.Today);
            C1Calendar?.SetSelectedDates(null);
        }

        // Value is set only after the calendar is synced, and its setter clamps the date.
        Value = dateValue;
        return true;
    }

    private void TriggerChangeEvents()
    {
        // Both the plain event and the EventCallback receive the same current Value; InvokeAsync
        // is not awaited.
        OnValueChanged?.Invoke(this,
            new DateTimeValueChangedEventArgs
            {
                Value = Value
            });

        if (ValueChanged.HasDelegate)
        {
            ValueChanged.InvokeAsync(Value);
        }
    }

    private void StartTypingIfNeeded()
    {
        if (!_isTyping)
        {
            _isTyping = true;
        }
    }

    private void StopTyping()
    {
        // Clearing the buffer together with the flag means the next keystroke starts from fresh
        // text.
        _typingValue = string.Empty;
        _isTyping = false;
    }

    /// <inheritdoc /> 
    public override void Refresh()
    {
        // The calendar refreshes before this picker invalidates and before the base refresh runs.
        C1Calendar?.Refresh();
        Invalidate();
        base.Refresh();
    }

    internal override void NotifyChange()
    {
        // This is the only path in this class that raises OnValueChanged and ValueChanged.
        TriggerChangeEvents();
    }    
}
