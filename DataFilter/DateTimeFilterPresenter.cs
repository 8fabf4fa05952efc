/*
 * Edits the value of a DateTime filter condition through a C1DateTimePicker. The picker works in
 * DateTime? values, so the filter's Minimum, Maximum and condition value pass to it without
 * conversion. Picker changes go straight to SetValue. After the first render the presenter
 * subscribes to the filter's PropertyChanged event so it re-renders whenever a filter property
 * changes. Dispose removes that handler only if the first render added it.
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
    /// Represents a control that enables to edit properties of <see cref="DateTimeFilter"/>.
    /// </summary>
    [C1Control]
    public class DateTimeFilterPresenter : ConditionalFilterItemPresenter<DateTimeFilter>
    {
        /// <summary>
        /// Set when the first render subscribes to Filter.PropertyChanged. Dispose checks it so a
        /// presenter that never rendered does not try to unsubscribe.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeFilterPresenter"/> control.
        /// </summary>
        public DateTimeFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Overrides <see cref="ComponentBase.OnAfterRender(bool)"/>.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // True only on an instance's first render, so the handler is attached at most once.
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
                // Clearing the flag after unsubscribing means a repeated Dispose call does not
                // remove the handler again.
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
            Filter.PropertyChanged += FilterOnPropertyChanged;
        }

        private void FinalizeUI()
        {
            Filter.PropertyChanged -= FilterOnPropertyChanged;
        }

        private void FilterOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Re-renders so that new Format, Placeholder, Minimum or Maximum values reach the
            // picker.
            Invalidate();
        }

        /// <inheritdoc />
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                // Sequence numbers 1 to 7 are fixed literals that Blazor uses to match attributes
                // between renders, so they must not be computed or reused.
                builder.OpenComponent<C1DateTimePicker>(1);
                    builder.AddAttribute(2, "MaxDate", Filter.Maximum);
                    builder.AddAttribute(3, "MinDate", Filter.Minimum);
                    // Re-read from the filter on every render, so the picker follows the
                    // condition's current value.
                    builder.AddAttribute(4,"Value", GetInitialValue());
                    builder.AddAttribute(5,"ValueChanged", EventCallback.Factory.Create<DateTime?>(this, async date => await SetValue(date)));
                    builder.AddAttribute(6,"Format", Filter.Format);
                    builder.AddAttribute(7,"Placeholder", Filter.Placeholder);
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            return ConditionalFiltersMenuOptions.GetTemporalFilterMenuOptions(Filter.InitialFilterOperation);
        }

        private DateTime? GetInitialValue()
        {
            // Reads the untyped Value of the operation expression the filter returns for this
            // presenter's Expression, then converts it to DateTime?.
            object? value = Filter.FindOrCreateOperationExpression(Expression).Value;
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
