/*
 * Edits the nullable Value of a ThreeStateFilter with a three-state check box and a label that
 * names the current state using the Resources texts. Each click advances the filter's Value
 * through a fixed cycle. After the first render, a PropertyChanged subscription redraws the
 * control on every filter change. IsUIInitialized marks that subscription, so whichever of Dispose
 * or the owner's FinalizeUI runs first removes it, and the other skips it.
 */
using System.ComponentModel;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that edits a <see cref="ThreeStateFilter"/> with a three-state check box.
    /// </summary>
    [C1Control]
    public class ThreeStateFilterPresenter : C1View, IFilterPresenter
    {
        /// <summary>
        /// Set by the first render and cleared by FinalizeUI.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreeStateFilterPresenter"/> control.
        /// </summary>
        public ThreeStateFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the edited filter.
        /// </summary>
        [Parameter]
        public ThreeStateFilter Filter
        {
            get { return (ThreeStateFilter)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<ThreeStateFilterPresenter, ThreeStateFilter>(nameof(Filter), null, null, delegate (ThreeStateFilterPresenter c, ThreeStateFilter o, ThreeStateFilter n)
        {
        }, null, false);

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-filter-presenter c1-three-state-filter-presenter");
            // The caller's Style follows the default layout, so its declarations override the
            // defaults.
            builder.AddAttribute(2, "style", "display: flex; align-items: center; gap: 8px; padding: 4px 8px; " + Style?.ToString());
            builder.OpenComponent<C1CheckBox>(3);
            builder.AddAttribute(4, nameof(C1CheckBox.IsThreeState), true);
            builder.AddAttribute(5, nameof(C1CheckBox.IsChecked), Filter.Value);
            // The value v reported by the check box is not used. The next state is computed from
            // Filter.Value alone, so the cycle depends only on the filter.
            builder.AddAttribute(6, nameof(C1CheckBox.IsCheckedChanged), EventCallback.Factory.Create<bool?>(this, v =>
            {
                // Indeterminate (every item), then true, then false.
                Filter.Value = Filter.Value == null ? true : Filter.Value == true ? false : (bool?)null;
            }));
            builder.CloseComponent();
            builder.OpenElement(7, "span");
            // null shows the (Any) text, while true and false show their own texts, matching the
            // cycle above.
            builder.AddContent(8, Filter.Value == null ? Resources.Resources.Any : Filter.Value == true ? Resources.Resources.True : Resources.Resources.False);
            builder.CloseElement();
            builder.CloseElement();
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

        /// <summary>
        /// Lets an owner drop the subscription before disposal. With the flag cleared, Dispose then
        /// leaves the handler alone.
        /// </summary>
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
            // Redraws after any filter property change, including the Value just set by a click.
            Invalidate();
        }
    }
}
