/*
 * Edits the value of a text filter condition through a C1TextBox. On each render the box's Text is
 * filled from the condition's Value, and each TextChanged event writes the new text into that
 * condition and then applies the filter. Unlike the other presenters, this one does not subscribe
 * to filter events. Its IsUIInitialized flag is only set after the first render and cleared in
 * Dispose.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that enables to edit properties of <see cref="TextFilter"/>.
    /// </summary>
    [C1Control]
    public class TextFilterPresenter : ConditionalFilterItemPresenter<TextFilter>
    {
        /// <summary>
        /// Only tracks whether the first render has happened. No event handler depends on it.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextFilterPresenter"/> control.
        /// </summary>
        public TextFilterPresenter()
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
            }
        }

        /// <summary>
        /// The text is written into the condition before ApplyFilterWithDelay is awaited, so the
        /// filter is applied with the new text.
        /// </summary>
        private async Task SetValue(string text)
        {
            Filter.FindOrCreateOperationExpression(Expression).Value = text;
            await ApplyFilterWithDelay();
        }

        /// <summary>
        /// Gets the content that has to be displayed in the panel that contains value presenters
        /// that specific to filter's value type.
        /// </summary>
        protected override RenderFragment? GetValueFragment()
        {
            return builder =>
            {
                // A Value that is not a string yields null, which leaves the text box empty.
                string? value = Filter.FindOrCreateOperationExpression(Expression).Value as string;
                builder.OpenComponent<C1TextBox>(0);
                    // Every TextChanged event from the box goes through SetValue, so each reported
                    // change updates the condition and applies the filter.
                    builder.AddAttribute(1, "TextChanged", EventCallback.Factory.Create<string>(this, async text => await SetValue(text)));
                    builder.AddAttribute(2, "Style", new C1Style() { Width = 135 });
                    builder.AddAttribute(3,"Text", value);
                    builder.AddAttribute(4,"TabIndex", 0);
                builder.CloseComponent();
            };
        }

        /// <inheritdoc />
        protected override HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            // Builds the text set of condition operations, seeded with the filter's
            // InitialFilterOperation.
            return ConditionalFiltersMenuOptions.GetTextFilterMenuOptions(Filter.InitialFilterOperation);
        }
        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // There is no handler to remove here, so disposing only clears the flag before the
                // base class finishes the work.
                if (disposing && IsUIInitialized)
                {
                    IsUIInitialized = false;
                }
            }
            
            base.Dispose(disposing);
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
