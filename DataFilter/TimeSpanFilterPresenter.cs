/*
 * Edits the value of a TimeSpan filter condition as plain text in a DateTimeTextBox. On each
 * render the condition value is converted to TimeSpan? and shown through its ToString form. When
 * the box reports that editing has finished, the text is parsed back into a TimeSpan, and empty
 * text clears the value. After the first render the presenter subscribes to the filter's
 * PropertyChanged event so filter changes re-render it, and Dispose removes the handler only if it
 * was added.
 */
using C1.Blazor.Core;
using C1.Blazor.DateTimeEditors.Views;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.ComponentModel;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that enables to edit properties of <see cref="TimeSpanFilter"/>.
    /// </summary>
    [C1Control]
    public class TimeSpanFilterPresenter : ConditionalFilterItemPresenter<TimeSpanFilter>
    {
        /// <summary>
        /// Set when the first render subscribes to Filter.PropertyChanged. Dispose checks it before
        /// unsubscribing.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanFilterPresenter"/> control.
        /// </summary>
        public TimeSpanFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Overrides <see cref="ComponentBase.OnAfterRender(bool)"/>.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // True only on an instance's first render, so the handler is attached once.
            if (firstRender)
            {
                IsUIInitialized = true;
                InitializeUI();
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // A presenter disposed before rendering never subscribed, so nothing is removed.
                // Clearing the flag prevents a second removal.
                if (disposing && IsUIInitialized)
                {
                    FinalizeUI();

                    IsUIInitialized = false;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeUI()
        {
            Filter.PropertyChanged += OnFilterPropertyChanged;
        }

        private void FinalizeUI()
        {
            Filter.PropertyChanged -= OnFilterPropertyChanged;
        }

        private void OnFilterPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }

        private TimeSpan? GetInitialValue()
        {
            object? value = Filter.FindOrCreateOperationExpression(Expression).Value;
            // The untyped condition value is converted to TimeSpan? before it is turned into text.
            return ValueConverter.ToTimeSpan(value);
        }

        /// <inheritdoc />
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                builder.OpenComponent<DateTimeTextBox>(0);
                    // Only finished edits are handled, so text is parsed when editing ends rather
                    // than on each keystroke.
                    builder.AddAttribute(1, "FinishedTextChange", EventCallback.Factory.Create<string>(this, async text =>
                    {
                        // Empty or whitespace-only text clears the condition value. Text that
                        // TimeSpan.TryParse rejects, such as "abc", is ignored and the previous
                        // value stays.
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            await SetValue<TimeSpan>(null);
                        }
                        else if (TimeSpan.TryParse(text, out TimeSpan value))
                        {
                            // Parsed text is stored as a TimeSpan. For example, "1:30" parses to
                            // one hour thirty minutes.
                            await SetValue<TimeSpan>(value);
                        }
                    }));
                    builder.AddAttribute(2, "Style", new C1Style() { Width = 135 });
                    // A null value gives null text, so the box shows nothing. Otherwise the
                    // TimeSpan's default format is used, so one hour thirty minutes appears as
                    // "01:30:00".
                    builder.AddAttribute(3, "Text", GetInitialValue()?.ToString());
                    builder.AddAttribute(4, "TabIndex", 0);
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            return ConditionalFiltersMenuOptions.GetTemporalFilterMenuOptions(Filter.InitialFilterOperation);
        }

        private void SetValue(DependencyProperty dp, object? value)
        {
            dp.SetValue(this, value, affectsUI: true);
        }

        private object? GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }

    }
}
