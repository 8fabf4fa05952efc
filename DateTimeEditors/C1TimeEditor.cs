using System;
using System.Globalization;
using C1.Blazor.Calendar;
using C1.Blazor.Core;
using C1.Blazor.DateTimeEditors.EventArgs;
using C1.Blazor.DateTimeEditors.Views;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DateTimeEditors
{
    /// <summary>
    /// The <see cref="C1TimeEditor"/> component lets users type a time or pick it (hour, minute and, on a 12-hour clock, AM/PM)
    /// in a drop-down, within <see cref="Min"/> and <see cref="Max"/>.
    /// </summary>
    public class C1TimeEditor : C1DateTimeBase<DateTime?>
    {
        private const double TimePanelWidth = 210;
        private string _typingValue = "";
        private bool _isTyping;
        private DateTime? _rollBackValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TimeEditor"/> class.
        /// </summary>
        public C1TimeEditor()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// The standard or custom format of the time. Default value: "t" standard format.
        /// </summary>
        [Parameter]
        public override string Format
        {
            get
            {
                var value = (string)GetValue(FormatProperty);
                // A blank or whitespace format falls back to the standard short time pattern "t".
                return string.IsNullOrWhiteSpace(value) ? "t" : value;
            }
            set => SetValue(FormatProperty, value);
        }

        /// <summary>
        /// The current value; its time of day is the edited time.
        /// </summary>
        [Parameter]
        public sealed override DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            // Clamped before storing, including values set by the parent.
            set => SetValue(ValueProperty, ClampDateValue(value));
        }

        /// <summary>
        /// The earliest time the user can pick or type (same as <see cref="C1DateTimeBase{T}.MinDate"/>).
        /// </summary>
        [Parameter]
        public DateTime? Min
        {
            // Min and Max share storage with MinDate and MaxDate, so setting either name sets
            // both.
            get => MinDate;
            set => MinDate = value;
        }

        /// <summary>
        /// The latest time the user can pick or type (same as <see cref="C1DateTimeBase{T}.MaxDate"/>).
        /// </summary>
        [Parameter]
        public DateTime? Max
        {
            get => MaxDate;
            set => MaxDate = value;
        }

        /// <summary>
        /// Event invoked when the value has changed.
        /// </summary>
        [Parameter]
        public EventHandler<DateTimeValueChangedEventArgs> OnValueChanged { get; set; }

        /// <summary>
        /// Event invoked when the value has changed.
        /// </summary>
        [Parameter]
        public EventCallback<DateTime?> ValueChanged { get; set; }

        /// <summary>
        /// Gets whether the format shows a 12-hour clock.
        /// </summary>
        private ClockType ClockType
        {
            get
            {
                // A one-character format is a standard specifier and is expanded to the culture's
                // first pattern for it; an 'h' or 't' then means 12-hour. For example, "t" in
                // en-US gives "h:mm tt" and so Type12, while "HH:mm" gives Type24.
                string pattern = Format.Length == 1 ? CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(Format[0])[0] : Format;
                return pattern.Contains('h') || pattern.Contains('t') ? ClockType.Type12 : ClockType.Type24;
            }
        }

        internal override void OnButtonCheckedChanged()
        {
            if (!IsEnabled || IsReadOnly)
            {
                return;
            }
            base.OnButtonCheckedChanged();
        }

        internal override C1Style GetStyle()
        {
            var style = new C1Style(Style);
            if (!IsEnabled)
            {
                style.Merge(new C1Style { BackgroundColor = ThemeEx.ApplicationTheme.DisabledBackgroundBrush });
            }
            return style;
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // Only a non-null value becomes the restore point; a null one keeps the previous time.
            if (Value.HasValue)
            {
                _rollBackValue = Value;
            }
        }

        internal override RenderFragment GetHeaderFragment()
        {
            return builder =>
            {
                var style = new C1Style { BorderWidth = 0, ["outline"] = "none" };
                if (!IsEnabled)
                {
                    style.Merge(new C1Style { BackgroundColor = ThemeEx.ApplicationTheme.DisabledBackgroundBrush });
                }
                builder.OpenComponent<DateTimeTextBox>(1);
                builder.AddAttribute(2, nameof(DateTimeTextBox.Style), style);
                // While typing, the buffered text is shown instead of the formatted value.
                builder.AddAttribute(3, nameof(DateTimeTextBox.Text), _isTyping ? _typingValue : Value.HasValue && HasValidFormat ? Value.Value.ToString(Format, CultureInfo.CurrentCulture) : "");
                builder.AddAttribute(4, nameof(DateTimeTextBox.TextChanged), EventCallback.Factory.Create<string>(this, value =>
                {
                    _isTyping = true;
                    _typingValue = value;
                }));
                builder.AddAttribute(5, nameof(DateTimeTextBox.FinishedTextChange), EventCallback.Factory.Create<string>(this, ProcessInput));
                builder.AddAttribute(6, nameof(DateTimeTextBox.StopOnClickPropagation), StopOnClickPropagation);
                builder.AddAttribute(7, nameof(DateTimeTextBox.Placeholder), Placeholder);
                builder.AddAttribute(8, nameof(DateTimeTextBox.IsEnabled), IsEnabled);
                builder.AddAttribute(9, nameof(DateTimeTextBox.IsReadOnly), IsReadOnly);
                builder.AddComponentReferenceCapture(10, obj => C1TextBox = obj as DateTimeTextBox);
                builder.CloseComponent();
            };
        }

        internal override RenderFragment GetContentFragment()
        {
            return builder =>
            {
                builder.OpenComponent<TimeSelectionPanel>(1);
                builder.AddAttribute(2, nameof(TimeSelectionPanel.Value), Value);
                builder.AddAttribute(3, nameof(TimeSelectionPanel.Style), new C1Style { BackgroundColor = C1Color.White, Padding = 12 });
                builder.AddAttribute(4, nameof(TimeSelectionPanel.ClockType), ClockType);
                builder.AddAttribute(5, nameof(TimeSelectionPanel.Min), MinDate);
                builder.AddAttribute(6, nameof(TimeSelectionPanel.Max), MaxDate);
                builder.AddAttribute(7, nameof(TimeSelectionPanel.ColumnStyle), new C1Style { MaxHeight = 270 });
                builder.AddAttribute(8, nameof(TimeSelectionPanel.ValueChanged), EventCallback.Factory.Create<DateTime>(this, value => SubmitChange(value)));
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            // The popup holds only the time panel, so its width is always TimePanelWidth.
            if (IsDropDownOpen)
            {
                SetPopupWidth(TimePanelWidth.DoubleValueToPixel());
            }
            base.OnAfterRender(firstRender);
        }

        /// <summary>
        /// Converts the typed text into a time: an empty text clears the value, an invalid or out-of-range one restores the last value.
        /// </summary>
        protected void ProcessInput(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                SubmitChange(null);
            }
            else if (TryParseDate(value, out var time, tryAdapt: true))
            {
                // Only the time of day is taken from the text; the date comes from Value, else
                // Min, else today. For example, Value 3 Jan 08:00 and "17:45" give 3 Jan 17:45.
                SubmitChange((Value ?? Min ?? DateTime.Today).Date + time.TimeOfDay);
            }
            else
            {
                // Resubmitting the restore point puts the last value back in the box, or clears it
                // when there is none.
                SubmitChange(_rollBackValue);
            }
        }

        private void SubmitChange(DateTime? value)
        {
            _isTyping = false;
            _typingValue = "";
            // Whole date-times are compared, so the date part counts. An out-of-range value is
            // replaced by the restore point, which may be null.
            if (value != null && ((MinDate != null && value < MinDate) || (MaxDate != null && value > MaxDate)))
            {
                value = _rollBackValue;
            }
            Value = value;
            // A null value clears the box but keeps the restore point.
            if (value != null)
            {
                _rollBackValue = value;
            }
            else
            {
                C1TextBox?.SetText("");
            }
            // Re-renders so the box shows the committed value instead of the typed text.
            Invalidate();
        }

        internal override void NotifyChange()
        {
            OnValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs { Value = Value });
            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(Value);
            }
        }
    }
}
