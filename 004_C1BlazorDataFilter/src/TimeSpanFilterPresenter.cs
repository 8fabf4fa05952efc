using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.Blazor.Internal;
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
            return ValueConverter.ToTimeSpan(value);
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
