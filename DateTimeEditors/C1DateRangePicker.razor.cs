using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Calendar;
using C1.Blazor.DateTimeEditors.EventArgs;
using C1.Blazor.DateTimeEditors.Views;
using std = System;
using p = C1.Blazor.Core.DependencyPropertyEx;
namespace C1.Blazor.DateTimeEditors
{
	/// <summary>
	/// The <see cref="C1DateRangePicker"/> component let users select or type in a date range.
	/// </summary>
	public class C1DateRangePicker : C1DateTimeBase<DateRange>
	{
		internal readonly string DefaultDateFormat = "d";
		private string _typingValue = "";
		private bool _isTyping = false;
		/// <summary>
		/// Snapshot taken at the first keystroke, compared when typing ends to decide whether
		/// change events are raised.
		/// </summary>
		private DateRange? _typingInitialDateRangeValue = null;
		/// <summary>
		/// The range as it was before the first day was picked. It is put back if the drop-down
		/// closes before the range is complete.
		/// </summary>
		private DateRange? _pickingInitialDateRangeValue = null;

		/// <summary>
		/// Gets or sets the <see cref="DateRange"/> value, containing a selection of <see cref="DateTime"/> values.
		/// </summary>
		[Parameter]
		public sealed override DateRange Value
		{
			get => (DateRange)GetValue(ValueProperty);
			set
			{
				// A range not yet attached to a picker is attached to this one before Restrict is
				// applied.
				if (!value.HasPicker())
				{
					value.SetPicker(this);
				}

				value.Restrict();

				SetValue(ValueProperty, value);
			}
		}

		/// <summary>
		/// A character that separates the start and end dates of the selection. Default value: "-".
		/// </summary>
		[Parameter]
		public string Separator
		{
			get
			{
				var value = (string)GetValue(SeparatorProperty);
				// The separator is trimmed and padded with one space on each side. For example,
				// "/" or " / " both give " / ", and null or empty gives " - ".
				return string.IsNullOrEmpty(value) ? " - " : " " + value.Trim() + " ";
			}
			set => SetValue(SeparatorProperty, value);
		}
		private static readonly Core.DependencyProperty SeparatorProperty = p.Register<C1DateRangePicker, string>(nameof(Separator), "-", null, HandlePropertyChanged<string>);

		/// <summary>
		/// The standard or custom format for the date presentation. Default value: "d" standard format.
		/// </summary>
		[Parameter]
		public override string Format
		{
			get
			{
				var value = (string)GetValue(FormatProperty);
				return string.IsNullOrWhiteSpace(value) ? DefaultDateFormat : value;
			}
			set => SetValue(FormatProperty, value);
		}

		internal override void NotifyChange()
		{
			TriggerChangeEvents();
		}

		/// <summary>
		/// Event invoked when the <see cref="C1DateRangePicker"/> value has changed.
		/// </summary>
		[Parameter]
		public std.EventHandler<DateTimeRangeValueChangedEventArgs> OnValueChanged { get; set; }

		/// <summary>
		/// Event invoked when the <see cref="C1DateRangePicker"/> value has changed.
		/// </summary>
		[Parameter]
		public EventCallback<DateRange> ValueChanged { get; set; }

		/// <inheritdoc />
		public C1DateRangePicker()
		{
			// Value starts as an empty range attached to this picker, so Value.Start and Value.End
			// can be read at once.
			Value = new DateRange(this);
		}

		internal override void OnButtonCheckedChanged()
		{
			if(!IsEnabled)
			{
				return;
			}
			if(IsReadOnly)
			{
				return;
			}

			base.OnButtonCheckedChanged();
		}

		internal override Core.C1Style GetStyle()
		{
			var style = new Core.C1Style(Style);

			if(!IsEnabled)
			{
				style.Merge(new Core.C1Style
				{
					BackgroundColor = Core.ThemeEx.ApplicationTheme.DisabledBackgroundBrush
				});
			}
			return style;
		}

		internal override RenderFragment GetHeaderFragment()
		{
			return builder =>
			{
				var displayValue = GetDisplayValue();

				builder.OpenComponent<DateTimeTextBox>(0);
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
				builder.AddAttribute(4, nameof(DateTimeTextBox.TextChanged), EventCallback.Factory.Create<string>(this, value =>
				{
					if (!_isTyping)
					{
						_isTyping = true;
						// The snapshot is a clone taken only once, because ProcessInput changes
						// Value in place on every keystroke.
						_typingInitialDateRangeValue = (DateRange)Value.Clone();
					}

					_typingValue = value;
					// Unlike the date picker, input is parsed on every keystroke so the calendar
					// follows the typing.
					ProcessInput(value);
				}));
				builder.AddAttribute(5, nameof(DateTimeTextBox.FinishedTextChange), EventCallback.Factory.Create<string>(this, value => {
					if (_isTyping)
					{
						// Change events are raised once, when typing ends, and only if Start or
						// End differs from the snapshot. Typing that returns to the same range
						// raises none.
						var shoudTriggerChangeEvents = 
							_typingInitialDateRangeValue.Start != Value.Start ||
							_typingInitialDateRangeValue.End != Value.End;

						_isTyping = false;
						_typingInitialDateRangeValue = null;

						if(shoudTriggerChangeEvents)
						{
							NotifyChange();
						}
					}
				}));
				builder.AddAttribute(6, nameof(DateTimeTextBox.StopOnClickPropagation), false);
				builder.AddAttribute(9, nameof(DateTimeTextBox.Placeholder), Placeholder);
				builder.AddAttribute(10, nameof(DateTimeTextBox.IsEnabled), IsEnabled);
				builder.AddAttribute(11, nameof(DateTimeTextBox.IsReadOnly), IsReadOnly);

				builder.AddComponentReferenceCapture(14, obj =>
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
		/// Convert the user text input into date(s) according to format.
		/// </summary>
		protected void ProcessInput(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				// The range is emptied in place and the calendar selection cleared.
				Value.CleanValue();
				C1Calendar?.Select((DateTime?)null);
				return;
			}

			//set the value without trigger the DateRange change event to notify the C1DateRangePicker in the Blur event handler
			if (Value.ReadFromString(value))
			{
				var dates = Value.Dates;
				// The calendar selection changes only when the parsed range yields dates.
				if (dates.Any())
				{
					C1Calendar?.SetSelectedDates(dates);
				}
			}
		}

		private string GetDisplayValue()
		{
			if (_isTyping)
			{
				return _typingValue;
			}

			return Value.ToString();
		}

		internal override RenderFragment GetContentFragment()
		{
			return builder =>
			{
				// The calendar exists only while the drop-down is open, so a new instance and
				// reference are made on each opening.
				if (IsDropDownOpen)
				{
					builder.OpenComponent<C1Calendar>(1);
					builder.AddAttribute(2, nameof(C1Calendar.SelectedDateChanged), EventCallback.Factory.Create<DateTime>(this, value =>
					{
						if (C1Calendar != null)
						{
							SubmitChange(value);
						}
						// The drop-down stays open after the first day and closes only once the
						// range is complete.
						if (Value.HasValue)
						{
							IsDropDownOpen = false;
						}
					}));

					// SelectedDate gets End when set, otherwise Start. The break keeps it to one
					// attribute.
					foreach (var date in new[] { Value.End, Value.Start }.Where(v => v != null))
					{
						builder.AddAttribute(3, nameof(C1Calendar.SelectedDate), date);
						break;
					}

					if (Value.HasValue && Value.Dates.Any())
					{
						builder.AddAttribute(4, nameof(C1Calendar.SelectedDates), Value.Dates);
					}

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
						if (obj is C1Calendar c1calendar)
						{
							C1Calendar = c1calendar;
							// Every new calendar instance needs the range strategy, because the
							// calendar is recreated on each opening.
							C1Calendar.DatesSelectionStrategy = new RangeDatesSelectionStrategy();
							C1Calendar.ViewModeChangedHandler = (sender, args) =>
							{
								FixSize(); // C1Calendar adjust view after change view mode
							};
						}
					});

					builder.CloseComponent();
				}
			};
		}

		/// <inheritdoc />
		protected override void OnAfterRender(bool firstRender)
		{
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
			
			var calendarWidth = (C1Calendar?.Style?.Width?.Value ?? C1Calendar.PanelMinWidth) + totalMargin;

			SetPopupWidth(C1CalendarLayoutEx.DoubleValueToPixel(calendarWidth));
		}

		/// <summary>
		/// The <see cref="C1DateRangePicker"/> is soft push to update the date range start and end date
		/// </summary>
		protected void SubmitChange(DateTime? dateValue)
		{
			// the days are picked on a copy: the bound range changes only when a completed range is reported
			_pickingInitialDateRangeValue ??= Value;
			// Swapped in silently, so SetSequence changes the copy and not the object held in
			// _pickingInitialDateRangeValue.
			SetValueSilently((DateRange)Value.Clone());
			Value.SetSequence(dateValue);
			// Once the range is complete, the snapshot is dropped so closing the drop-down keeps
			// the new range.
			if (Value.HasValue)
			{
				_pickingInitialDateRangeValue = null;
			}
		}

		/// <summary>
		/// Puts back the range there was when the drop-down closes with a new range only started.
		/// </summary>
		protected override std.Threading.Tasks.Task OnIsDropDownOpenChanged()
		{
			// Closing with only a start day picked silently restores the snapshot, raising no
			// change events.
			if (!IsDropDownOpen && _pickingInitialDateRangeValue != null)
			{
				if (!Value.HasValue)
				{
					SetValueSilently(_pickingInitialDateRangeValue);
				}
				_pickingInitialDateRangeValue = null;
			}
			return base.OnIsDropDownOpenChanged();
		}

		private void TriggerChangeEvents()
		{
			// Listeners receive a clone, so later in-place edits to Value do not alter what they
			// were given.
			var value = (DateRange)Value.Clone();

			OnValueChanged?.Invoke(this,
			new DateTimeRangeValueChangedEventArgs
			{
				Value = value
			});

			if (ValueChanged.HasDelegate)
			{
				ValueChanged.InvokeAsync(value);
			}
		}
	}
}
