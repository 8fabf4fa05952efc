/*
 * Edits the value of a numeric filter condition through a C1NumericBox of double?. On each render
 * the condition value is read as a double and passed to the box, together with the filter's
 * Format, Increment, Minimum and Maximum. Edits in the box go to SetValue. After the first render
 * the presenter subscribes to the filter's PropertyChanged event so any filter property change
 * re-renders the box. Dispose removes that handler only if it was added.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.Blazor.Menu;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using System;
using System.ComponentModel;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that enables to edit properties of <see cref="NumericFilter"/>.
    /// </summary>
    [C1Control]
    public class NumericFilterPresenter : ConditionalFilterItemPresenter<NumericFilter>
    {
        /// <summary>
        /// Set when the first render subscribes to Filter.PropertyChanged. Dispose checks it before
        /// unsubscribing.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericFilterPresenter"/> control.
        /// </summary>
        public NumericFilterPresenter()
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
            Filter.PropertyChanged += NumericFilterOnPropertyChanged;
        }

        private void FinalizeUI()
        {
            Filter.PropertyChanged -= NumericFilterOnPropertyChanged;
        }

        private void NumericFilterOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Re-renders so that new Format, Increment, Minimum or Maximum values reach the
            // numeric box.
            Invalidate();
        }

        private double GetInitialValue()
        {
            // Converts the untyped condition value to a plain double. A NaN result is treated by
            // GetValueFragment as having no value.
            return ValueConverter.ToDouble(Filter.FindOrCreateOperationExpression(Expression).Value);
        }
        /// <inheritdoc />
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                // The component is opened at sequence 0 and its attributes use 11 to 18. These
                // fixed numbers let Blazor match attributes between renders, including the Value
                // attribute that is added only some of the time.
                builder.OpenComponent<C1.Blazor.Input.C1NumericBox<double?>>(0);
                    double initialValue = GetInitialValue();
                    // When the value is NaN, the Value parameter is left out entirely, so NaN is
                    // never handed to the box.
                    if (!double.IsNaN(initialValue))
                    {
                        builder.AddAttribute(11, "Value", initialValue);
                    }
                    builder.AddAttribute(12, "Format", Filter.Format);
                    // The filter's Increment becomes the box's Step, which is the amount each step
                    // changes the value.
                    builder.AddAttribute(13, "Step", Filter.Increment);
                    builder.AddAttribute(14, "Max", Filter.Maximum);
                    builder.AddAttribute(15, "Min", Filter.Minimum);
                    // The box reports double?, so a cleared box passes null to SetValue.
                    builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<double?>(this, async value => await SetValue(value)));
                    // A one-element array holding the enum's default value is passed as the box's
                    // finish-editing keys.
                    builder.AddAttribute(17, "FinishEditingKeys", new NumericBoxFinishEditingKey[1]);
                    builder.AddAttribute(18, "TabIndex", 0);
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            // Builds the numeric set of condition operations, seeded with the filter's
            // InitialFilterOperation.
            return ConditionalFiltersMenuOptions.GetNumericFilterMenuOptions(Filter.InitialFilterOperation);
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
