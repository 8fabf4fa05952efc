/*
 * Edits the value of a DateTimeOffset filter condition through a C1DateTimePicker, which only
 * works in DateTime? values. Every value shown in the picker is first shifted to the filter's
 * ActualOffset, and its wall-clock time is what the picker displays. Values coming back from the
 * picker are rebuilt as DateTimeOffset? using that same ActualOffset. After the first render the
 * presenter subscribes to the filter's PropertyChanged event to re-render on changes, and Dispose
 * removes the handler only if it was added.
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
    /// Represents a control that enables to edit properties of <see cref="DateTimeOffsetFilter"/>.
    /// </summary>
    [C1Control]
    public class DateTimeOffsetFilterPresenter : ConditionalFilterItemPresenter<DateTimeOffsetFilter>
    {
        /// <summary>
        /// Set when the first render subscribes to Filter.PropertyChanged. Dispose checks it before
        /// unsubscribing.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeOffsetFilterPresenter"/> control.
        /// </summary>
        public DateTimeOffsetFilterPresenter()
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
                // Skips the unsubscribe when the presenter was disposed before ever rendering.
                // Clearing the flag also prevents a second removal.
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
            // A change to ActualOffset also arrives through this handler, so the picker is redrawn
            // with values shifted to the new offset.
            Invalidate();
        }

        /// <inheritdoc />
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                builder.OpenComponent<C1DateTimePicker>(1);
                    // Minimum and Maximum go through the same offset shift as the value, so the
                    // limits and the value are compared in one time frame.
                    builder.AddAttribute(2,"MaxDate", ConvertToPickerValue(Filter.Maximum));
                    builder.AddAttribute(3,"MinDate", ConvertToPickerValue(Filter.Minimum));
                    builder.AddAttribute(4,"Value", ConvertToPickerValue(GetInitialValue()));
                    // The picker's DateTime? is turned back into a DateTimeOffset? with the
                    // filter's ActualOffset before SetValue stores it.
                    builder.AddAttribute(5,"ValueChanged", EventCallback.Factory.Create<DateTime?>(this, async date => await SetValue(ConvertFromPickerValue(date))));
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

        private DateTimeOffset? GetInitialValue()
        {
            // The untyped condition value is converted to DateTimeOffset? before it is shifted for
            // display.
            object? value = Filter.FindOrCreateOperationExpression(Expression).Value;
            return ValueConverter.ToDateTimeOffset(value);
        }

        /// <summary>
        /// The reverse conversion is given the same ActualOffset that ConvertToPickerValue uses for
        /// display. This keeps a round trip through the picker consistent.
        /// </summary>
        private protected DateTimeOffset? ConvertFromPickerValue(DateTime? value)
        {
            return ValueConverter.ToDateTimeOffset(value, Filter.ActualOffset);
        }
        
        private protected DateTime? ConvertToPickerValue(DateTimeOffset? value)
        {
            // A null value stays null, so the picker shows no value.
            if (value == null) return null;
            DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
            // Shifts the value to ActualOffset and keeps only the local clock reading. For
            // example, 12:00 at offset +00:00 with an ActualOffset of +02:00 becomes 14:00 in the
            // picker.
            dateTimeOffset = dateTimeOffset.ToOffset(Filter.ActualOffset);
            return dateTimeOffset.DateTime;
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
