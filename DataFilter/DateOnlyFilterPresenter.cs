/*
 * Edits the value of a DateOnly filter condition through a C1DatePicker, which works in DateTime?
 * values rather than DateOnly?. On each render it reads the current condition value and the
 * filter's Minimum and Maximum, converts them to DateTime? and passes them to the picker. When the
 * picker reports a change, the value is converted back to DateOnly? and handed to SetValue. After
 * the first render the presenter subscribes to the filter's PropertyChanged event, so any filter
 * property change re-renders it, and Dispose removes that handler only if it was added.
 */
using C1.Blazor.Core;
using C1.Blazor.DateTimeEditors;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.ComponentModel;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that enables to edit properties of <see cref="DateOnlyFilter"/>.
    /// </summary>
    [C1Control]
    public class DateOnlyFilterPresenter : ConditionalFilterItemPresenter<DateOnlyFilter>
    {
        /// <summary>
        /// Set when the first render subscribes to Filter.PropertyChanged. Dispose checks it so the
        /// handler is removed only if it was actually attached.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateOnlyFilterPresenter"/> control.
        /// </summary>
        public DateOnlyFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Overrides <see cref="ComponentBase.OnAfterRender(bool)"/>.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // Blazor passes true only on the first render of an instance, so the subscription
            // happens at most once per presenter.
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
                // A presenter disposed before its first render never subscribed, so the flag skips
                // the unsubscribe. Clearing the flag afterwards stops a later call from removing
                // the handler a second time.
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
            // A change to any filter property, such as Format, Minimum or Maximum, re-renders the
            // presenter so the picker receives the new values.
            Invalidate();
        }

        /// <inheritdoc />
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                // Sequence numbers 40 to 47 are fixed literals. Blazor matches attributes between
                // renders by these numbers, so each one must stay tied to its own attribute.
                builder.OpenComponent<C1DatePicker>(40);
                    builder.AddAttribute(41, "style", new C1Style() { Width = 150 });
                    builder.AddAttribute(42, "Format", Filter.Format);
                    builder.AddAttribute(43, "Placeholder", Filter.Placeholder);
                    builder.AddAttribute(44, "MaxDate", ConvertToPickerValue(Filter.Maximum));
                    builder.AddAttribute(45, "MinDate", ConvertToPickerValue(Filter.Minimum));
                    // The value is read from the filter again on every render, so the picker
                    // always shows what the condition currently holds.
                    builder.AddAttribute(46, "Value", ConvertToPickerValue(GetInitialValue()));
                    // The picker reports DateTime?, which is converted to DateOnly? before
                    // SetValue stores it in the condition.
                    builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, async value => await SetValue(ConvertFromPickerValue(value))));
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            return ConditionalFiltersMenuOptions.GetTemporalFilterMenuOptions(Filter.InitialFilterOperation);
        }

        private DateOnly? GetInitialValue()
        {
            // The expression's Value is stored untyped, so it is converted to DateOnly? before
            // use.
            object? value = Filter.FindOrCreateOperationExpression(Expression).Value;
            return ValueConverter.ToDateOnly(value);
        }

        /// <summary>
        /// The two converters are private protected, so only derived types in the same assembly can
        /// reuse them. They map between the filter's DateOnly? and the picker's DateTime?.
        /// </summary>
        private protected DateOnly? ConvertFromPickerValue(DateTime? value)
        {
            return ValueConverter.ToDateOnly(value);
        }
        
        private protected DateTime? ConvertToPickerValue(DateOnly? value)
        {
            return ValueConverter.ToDateTime(value);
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
