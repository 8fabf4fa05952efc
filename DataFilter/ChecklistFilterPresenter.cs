/*
 * Shows a checklist filter as a vertical list of check boxes: a "select all" box, then one box and
 * label per item of Filter.Items. Every render reads the items' IsChecked state to build the
 * boxes. Clicks go back to the filter through SetAllChecked or SetItemChecked rather than changing
 * the boxes directly. After the first render the control subscribes to the filter's
 * PropertyChanged and calls Invalidate on each change. The subscription is removed once, through
 * FinalizeUI, either when the owner calls it through IFilterPresenter or when the control is
 * disposed.
 */
using System.ComponentModel;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a control that lists the values of a <see cref="ChecklistFilter"/> with a check box each.
    /// </summary>
    [C1Control]
    public class ChecklistFilterPresenter : C1View, IFilterPresenter
    {
        /// <summary>
        /// True only between the subscription made on first render and FinalizeUI, so the handler
        /// is never removed twice.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistFilterPresenter"/> control.
        /// </summary>
        public ChecklistFilterPresenter()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the edited filter.
        /// </summary>
        [Parameter]
        public ChecklistFilter Filter
        {
            get { return (ChecklistFilter)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<ChecklistFilterPresenter, ChecklistFilter>(nameof(Filter), null, null, delegate (ChecklistFilterPresenter c, ChecklistFilter o, ChecklistFilter n)
        {
        }, null, false);

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Both flags start true, so an empty item list gives allChecked true and the
            // select-all box shows checked.
            bool allChecked = true;
            bool noneChecked = true;
            foreach (var item in Filter.Items)
            {
                allChecked &= item.IsChecked;
                noneChecked &= !item.IsChecked;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-filter-presenter c1-checklist-filter-presenter");
            builder.AddAttribute(2, "style", "display: flex; flex-direction: column; gap: 4px; padding: 4px 8px; max-height: 240px; overflow-y: auto; " + Style?.ToString());
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "c1-checklist-all");
            builder.AddAttribute(12, "style", "display: flex; align-items: center; gap: 8px;");
            builder.OpenComponent<C1CheckBox>(13);
            // Three states: all items checked shows true, none checked shows false, and a mix
            // shows null (indeterminate).
            builder.AddAttribute(14, nameof(C1CheckBox.IsChecked), allChecked ? true : noneChecked ? false : (bool?)null);
            // The new box value v is ignored. From a mixed or all-unchecked list, a click checks
            // every item. From an all-checked list, a click unchecks every item.
            builder.AddAttribute(15, nameof(C1CheckBox.IsCheckedChanged), EventCallback.Factory.Create<bool?>(this, v => Filter.SetAllChecked(!allChecked)));
            builder.CloseComponent();
            builder.AddMarkupContent(16, "<span>" + System.Net.WebUtility.HtmlEncode(Resources.Resources.SelectAll) + "</span>");
            builder.CloseElement();
            foreach (var item in Filter.Items)
            {
                builder.OpenElement(20, "div");
                // Keying by the item keeps each check box matched to its item when items are
                // added, removed or reordered between renders.
                builder.SetKey(item);
                builder.AddAttribute(21, "class", "c1-checklist-item");
                builder.AddAttribute(22, "style", "display: flex; align-items: center; gap: 8px;");
                builder.OpenComponent<C1CheckBox>(23);
                builder.AddAttribute(24, nameof(C1CheckBox.IsChecked), (bool?)item.IsChecked);
                // Toggles the item from its own current state, whatever value the check box
                // reports.
                builder.AddAttribute(25, nameof(C1CheckBox.IsCheckedChanged), EventCallback.Factory.Create<bool?>(this, v => Filter.SetItemChecked(item, !item.IsChecked)));
                builder.CloseComponent();
                builder.OpenElement(26, "span");
                builder.AddContent(27, item.DisplayValue);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
                // Subscribing after the first render ensures the handler exists only once the UI
                // has been built; IsUIInitialized records that it must later be removed.
                Filter.PropertyChanged += FilterOnPropertyChanged;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Skips the unsubscribe when FinalizeUI already ran or the control never rendered.
            if (!IsDisposed && disposing && IsUIInitialized)
            {
                FinalizeUI();
            }
            base.Dispose(disposing);
        }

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
            // Any change to the filter, such as an item's check state, asks the control to redraw
            // through Invalidate.
            Invalidate();
        }
    }
}
