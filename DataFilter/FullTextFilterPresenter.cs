/*
 * Shows a text box bound to the Value of a FullTextFilter. Typing writes the text into the filter,
 * and after the first render the control listens to the filter's PropertyChanged to redraw itself.
 * IsUIInitialized records whether that subscription exists, so disposal or an owner's FinalizeUI
 * call removes it only once.
 */
using System.ComponentModel;
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that edits the search text of a <see cref="FullTextFilter"/>.
    /// </summary>
    [C1Control]
    public class FullTextFilterPresenter : C1View, IFilterPresenter
    {
        /// <summary>
        /// True only between the first render's subscription and FinalizeUI. Dispose checks it so
        /// the handler is not removed a second time.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullTextFilterPresenter"/> control.
        /// </summary>
        public FullTextFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the edited filter.
        /// </summary>
        [Parameter]
        public FullTextFilter Filter
        {
            get { return (FullTextFilter)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<FullTextFilterPresenter, FullTextFilter>(nameof(Filter), null, null, delegate (FullTextFilterPresenter c, FullTextFilter o, FullTextFilter n)
        {
        }, null, false);

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-filter-presenter c1-full-text-filter-presenter");
            // The caller's Style comes after the default padding, so its declarations win. A null
            // Style adds nothing.
            builder.AddAttribute(2, "style", "padding: 4px 8px; " + Style?.ToString());
            builder.OpenComponent<C1TextBox>(3);
            builder.AddAttribute(4, nameof(C1TextBox.Text), Filter.Value);
            // Each edit goes straight into Filter.Value. The filter's PropertyChanged then redraws
            // this control through FilterOnPropertyChanged.
            builder.AddAttribute(5, nameof(C1TextBox.TextChanged), EventCallback.Factory.Create<string>(this, text => Filter.Value = text));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
                // Filter has been set from the parameters by the first render, so it is safe to
                // subscribe to it here rather than in the constructor.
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
        /// Lets an owner release the subscription before the control is disposed. The cleared flag
        /// then keeps Dispose from doing it again.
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
            // Any change of the filter redraws the control, not only a change of Value.
            Invalidate();
        }
    }
}
