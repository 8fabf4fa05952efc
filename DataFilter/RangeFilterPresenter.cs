using System;
using System.ComponentModel;
using System.Globalization;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that edits a <see cref="RangeFilterBase{T}"/> with two sliders, for the lower and the upper value.
    /// </summary>
    /// <typeparam name="T">The type of the values.</typeparam>
    [C1Control]
    public class RangeFilterPresenter<T> : C1View, IFilterPresenter where T : struct, IComparable<T>
    {
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeFilterPresenter{T}"/> control.
        /// </summary>
        public RangeFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the edited filter.
        /// </summary>
        [Parameter]
        public RangeFilterBase<T> Filter
        {
            get { return (RangeFilterBase<T>)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<RangeFilterPresenter<T>, RangeFilterBase<T>>(nameof(Filter), null, null, delegate (RangeFilterPresenter<T> c, RangeFilterBase<T> o, RangeFilterBase<T> n)
        {
            // Moves the handler from the old filter to the new one only if the first render has
            // already subscribed. Before that, OnAfterRender subscribes to whatever Filter is set
            // at that point.
            if (c.IsUIInitialized)
            {
                o.PropertyChanged -= c.FilterOnPropertyChanged;
                n.PropertyChanged += c.FilterOnPropertyChanged;
            }
        }, null, false);

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-filter-presenter c1-range-filter-presenter");
            builder.AddAttribute(2, "style", "display: grid; grid-template-columns: auto 1fr; gap: 4px 8px; align-items: center; padding: 4px 8px; " + Style?.ToString());
            // AddSlider uses sequence numbers 0 to 10 for both sliders, so each call sits in its
            // own region to keep the numbers distinct.
            builder.OpenRegion(10);
            // A lower value above the upper one is replaced by the upper one. For example, with
            // UpperValue 50, dragging the lower slider to 80 stores 50.
            AddSlider(builder, "lower", Filter.LowerValue, v => Filter.LowerValue = v.CompareTo(Filter.UpperValue) > 0 ? Filter.UpperValue : v);
            builder.CloseRegion();
            builder.OpenRegion(20);
            // Mirror of the lower slider: a value below LowerValue is stored as LowerValue.
            AddSlider(builder, "upper", Filter.UpperValue, v => Filter.UpperValue = v.CompareTo(Filter.LowerValue) < 0 ? Filter.LowerValue : v);
            builder.CloseRegion();
            builder.CloseElement();
        }

        private void AddSlider(RenderTreeBuilder builder, string name, T value, Action<T> setValue)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "c1-range-" + name + "-text");
            builder.AddContent(2, FormatValue(value));
            builder.CloseElement();
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "range");
            builder.AddAttribute(5, "class", "c1-range-" + name);
            // The round-trip format with the invariant culture keeps full precision and always
            // uses a dot as the decimal separator, which a range input's min, max and value
            // attributes require.
            builder.AddAttribute(6, "min", ToDouble(Filter.Minimum).ToString("R", CultureInfo.InvariantCulture));
            builder.AddAttribute(7, "max", ToDouble(Filter.Maximum).ToString("R", CultureInfo.InvariantCulture));
            builder.AddAttribute(8, "step", "any");
            builder.AddAttribute(9, "value", ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // The change event's value arrives as text. A value that is not a string or does
                // not parse is ignored, and the filter keeps its current value.
                if (double.TryParse(e.Value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                {
                    setValue(FromDouble(d));
                }
            }));
            builder.CloseElement();
        }

        private string FormatValue(T value)
        {
            // Only the listed filter types carry a Format. Any other filter gives null, which
            // falls through to the fallback below.
            string format = Filter switch
            {
                RangeFilter f => f.Format,
                DateTimeRangeFilter f => f.Format,
                DateOnlyRangeFilter f => f.Format,
                DateTimeOffsetRangeFilter f => f.Format,
                TimeOnlyRangeFilter f => f.Format,
                _ => null
            };
            // a dragged number slider gives any double: without a Format show it with two decimals at most
            return value is IFormattable formattable ? formattable.ToString(format ?? (value is double ? "0.##" : null), CultureInfo.CurrentCulture) : value.ToString();
        }

        private static double ToDouble(T value)
        {
            // The scale differs by type. DateTime, TimeOnly and TimeSpan use ticks. DateTimeOffset
            // uses UTC ticks, so values with different offsets lie on one timeline. DateOnly uses
            // day numbers. Any other type maps to 0.
            switch (value)
            {
                case double d:
                    return d;
                case DateTime dt:
                    return dt.Ticks;
                case DateTimeOffset dto:
                    return dto.UtcTicks;
                case DateOnly date:
                    return date.DayNumber;
                case TimeOnly time:
                    return time.Ticks;
                case TimeSpan span:
                    return span.Ticks;
                default:
                    return 0;
            }
        }

        private T FromDouble(double d)
        {
            // The bounds are checked first so the slider's ends give Minimum and Maximum exactly,
            // instead of a value rebuilt from a double. For DateTime, the rebuild below would drop
            // the time of day of Maximum.
            if (d >= ToDouble(Filter.Maximum))
            {
                return Filter.Maximum;
            }
            if (d <= ToDouble(Filter.Minimum))
            {
                return Filter.Minimum;
            }
            object value;
            if (typeof(T) == typeof(DateTime))
            {
                value = new DateTime((long)d).Date; // the day the label shows
            }
            else if (typeof(T) == typeof(DateTimeOffset))
            {
                // The ticks were UTC, so they are rebuilt at offset zero and then shown in the
                // offset of Minimum.
                value = new DateTimeOffset((long)d, TimeSpan.Zero).ToOffset(((DateTimeOffset)(object)Filter.Minimum).Offset);
            }
            else if (typeof(T) == typeof(DateOnly))
            {
                // Day numbers are whole, so a slider position of 738000.6 becomes day 738001.
                value = DateOnly.FromDayNumber((int)Math.Round(d));
            }
            else if (typeof(T) == typeof(TimeOnly))
            {
                value = new TimeOnly((long)d);
            }
            else if (typeof(T) == typeof(TimeSpan))
            {
                value = new TimeSpan((long)d);
            }
            else
            {
                value = d;
            }
            // Each branch boxes a value of exactly the tested type, so this unboxing cast matches
            // T.
            return (T)value;
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
                Filter.PropertyChanged += FilterOnPropertyChanged;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing && IsUIInitialized)
            {
                FinalizeUI();
            }
            base.Dispose(disposing);
        }

        void IFilterPresenter.FinalizeUI()
        {
            FinalizeUI();
        }

        private void FinalizeUI()
        {
            Filter.PropertyChanged -= FilterOnPropertyChanged;
            IsUIInitialized = false;
        }

        private void FilterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }
    }
}
