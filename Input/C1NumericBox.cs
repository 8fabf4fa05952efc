using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Input
{
    /// <summary>
    /// A numeric input: shows <see cref="Value"/> with <see cref="Format"/>, parses what the user types when one of the
    /// <see cref="FinishEditingKeys"/> or leaving the box commits it, keeps it within <see cref="Min"/> and <see cref="Max"/>, and steps it by
    /// <see cref="Step"/> with the up and down arrow keys.
    /// </summary>
    /// <typeparam name="T">The numeric type of the value, nullable or not (for example <c>double?</c>).</typeparam>
    public class C1NumericBox<T> : C1TextBox
    {
        /// <summary>
        /// Convert.ChangeType cannot target Nullable&lt;T&gt;, so conversions use the underlying
        /// type; for example, double? gives double.
        /// </summary>
        private static readonly Type NumericType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        private T _min;
        private T _max;
        /// <summary>
        /// These flags record whether Min or Max was ever assigned. For a non-nullable T, an unset
        /// bound and a bound of zero both hold default(T), so the field alone cannot tell them
        /// apart.
        /// </summary>
        private bool _hasMin;
        private bool _hasMax;

        #region Parameters

        /// <summary>
        /// Gets or sets the value. Committing the typed text or stepping changes it and raises <see cref="ValueChanged"/>.
        /// </summary>
        [Parameter]
        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Raised with the new value when the user changed <see cref="Value"/>.
        /// </summary>
        [Parameter]
        public EventCallback<T> ValueChanged { get; set; }

        /// <summary>
        /// Gets or sets the .NET numeric format of the shown value (for example <c>"N2"</c>).
        /// </summary>
        [Parameter]
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount the arrow keys add to or subtract from the value.
        /// </summary>
        [Parameter]
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the smallest value; no bound while it is not set (or null).
        /// </summary>
        [Parameter]
        public T Min
        {
            get { return _min; }
            set { _min = value; _hasMin = true; }
        }

        /// <summary>
        /// Gets or sets the largest value; no bound while it is not set (or null).
        /// </summary>
        [Parameter]
        public T Max
        {
            get { return _max; }
            set { _max = value; _hasMax = true; }
        }

        /// <summary>
        /// Gets or sets the keys that commit the typed text (all of them when null); leaving the box always commits it.
        /// </summary>
        [Parameter]
        public NumericBoxFinishEditingKey[] FinishEditingKeys { get; set; }

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyPropertyEx.Register<C1NumericBox<T>, T>(nameof(Value), default(T),
            null,
            delegate (C1NumericBox<T> c, T o, T n) { c.SetText(c.FormatValue(n)); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="Format"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyPropertyEx.Register<C1NumericBox<T>, string>(nameof(Format), null,
            null,
            delegate (C1NumericBox<T> c, string o, string n) { c.SetText(c.FormatValue(c.Value)); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="Step"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyPropertyEx.Register<C1NumericBox<T>, double>(nameof(Step), 1d,
            null,
            delegate (C1NumericBox<T> c, double o, double n) { },
            null, false);

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The text is built from Value only when the caller supplied no Text of its own.
            if (Text == null)
            {
                SetText(FormatValue(Value));
            }
        }

        /// <summary>
        /// Commits the typed text: an empty text gives null (for a nullable type), a number is kept within
        /// <see cref="Min"/> and <see cref="Max"/>, anything else restores the shown value.
        /// </summary>
        /// <returns>A task completing when <see cref="ValueChanged"/> was raised.</returns>
        public Task CommitAsync()
        {
            string text = Text?.Trim();
            // Empty text becomes null only for a nullable T. For a non-nullable T it falls through
            // to TryParse, which fails on empty text, so the shown value is restored.
            if (string.IsNullOrEmpty(text) && Nullable.GetUnderlyingType(typeof(T)) != null)
            {
                return ChangeValueAsync(default(T));
            }
            if (TryParse(text, out double number))
            {
                return ChangeValueAsync(FromDouble(Clamp(number)));
            }
            // Unparsable text is replaced by the formatted current value, and ValueChanged is not
            // raised.
            SetText(FormatValue(Value));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds <paramref name="steps"/> times <see cref="Step"/> to the value (starting from the typed number, else from the value, else from zero)
        /// and keeps it within <see cref="Min"/> and <see cref="Max"/>.
        /// </summary>
        /// <param name="steps">The number of steps, negative to decrease.</param>
        /// <returns>A task completing when <see cref="ValueChanged"/> was raised.</returns>
        public Task StepAsync(int steps)
        {
            // Stepping starts from the typed text so that uncommitted input is stepped, not the
            // last committed value.
            if (!TryParse(Text, out double number))
            {
                number = Value == null ? 0d : Convert.ToDouble(Value, CultureInfo.InvariantCulture);
            }
            // Example: Step 0.5, steps -1, typed "3" gives 2.5. It is clamped first, then
            // FromDouble rounds it for integer types (int gives 2, since Math.Round rounds ties to
            // even).
            return ChangeValueAsync(FromDouble(Clamp(number + steps * Step)));
        }

        private async Task ChangeValueAsync(T value)
        {
            // Compare before assigning, because the assignment overwrites Value.
            bool changed = !Equals(value, Value);
            Value = value;
            // The text is reformatted even when the value is equal, so typed text such as "3.0" is
            // replaced by the formatted form.
            SetText(FormatValue(value));
            if (changed)
            {
                await ValueChanged.InvokeAsync(value);
            }
        }

        private bool IsFinishKey(NumericBoxFinishEditingKey key)
        {
            // Null means every key commits. An empty array means no key commits, and only leaving
            // the box does.
            return FinishEditingKeys == null || FinishEditingKeys.Contains(key);
        }

        /// <summary>
        /// Commits on Enter or Tab (when they are finish keys) and steps the value with the up and down arrow keys.
        /// </summary>
        protected override async Task OnKeyDownAsync(KeyboardEventArgs e)
        {
            if (!IsReadOnly)
            {
                switch (e.Key)
                {
                    case "Enter":
                        if (IsFinishKey(NumericBoxFinishEditingKey.Enter))
                        {
                            await CommitAsync();
                        }
                        break;
                    case "Tab":
                        if (IsFinishKey(NumericBoxFinishEditingKey.Tab))
                        {
                            await CommitAsync();
                        }
                        break;
                    case "ArrowUp":
                        await StepAsync(1);
                        break;
                    case "ArrowDown":
                        await StepAsync(-1);
                        break;
                }
            }
            // The base handler runs after the commit or step, so KeyDown handlers see the updated
            // value.
            await base.OnKeyDownAsync(e);
        }

        /// <summary>
        /// Commits the typed text when the box loses the focus.
        /// </summary>
        protected override async Task OnLostFocusAsync(FocusEventArgs e)
        {
            if (!IsReadOnly)
            {
                await CommitAsync();
            }
            await base.OnLostFocusAsync(e);
        }

        private string FormatValue(T value)
        {
            if (value == null)
            {
                return "";
            }
            // The value is formatted with the current culture, the same culture TryParse reads, so
            // the shown text parses back.
            return value is IFormattable f ? f.ToString(Format, CultureInfo.CurrentCulture) : value.ToString();
        }

        private bool TryParse(string text, out double number)
        {
            number = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var format = CultureInfo.CurrentCulture.NumberFormat;
            // The percent is divided out only when Format is a P format. "50%" with Format "P0"
            // gives 0.5; with any other format the symbol is stripped and 50 is kept.
            bool percent = text.Contains(format.PercentSymbol) && (Format?.StartsWith("P", StringComparison.OrdinalIgnoreCase) ?? false);
            // NumberStyles.Any also accepts currency symbols, group separators, parentheses and
            // exponents.
            if (!double.TryParse(text.Replace(format.PercentSymbol, "").Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                return false;
            }
            if (percent)
            {
                number /= 100;
            }
            return true;
        }

        private double Clamp(double number)
        {
            // A bound set to null (for a nullable T) means no bound on that side.
            if (_hasMin && _min != null)
            {
                number = Math.Max(number, Convert.ToDouble(_min, CultureInfo.InvariantCulture));
            }
            if (_hasMax && _max != null)
            {
                number = Math.Min(number, Convert.ToDouble(_max, CultureInfo.InvariantCulture));
            }
            return number;
        }

        private T FromDouble(double number)
        {
            // Integer types are rounded to the nearest whole number before conversion, with ties
            // to even.
            if (NumericType != typeof(double) && NumericType != typeof(float) && NumericType != typeof(decimal))
            {
                number = Math.Round(number);
            }
            try
            {
                return (T)Convert.ChangeType(number, NumericType, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                // A number outside the range of T, for example 300 for a byte with no Max, keeps
                // the current Value.
                return Value;
            }
        }

        #endregion
    }
}
