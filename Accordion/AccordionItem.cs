using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Accordion
{
    /// <summary>
    /// An expander inside a <see cref="C1Accordion"/>: the accordion's <see cref="C1Accordion.ExpandMode"/> rules its expansion
    /// and the accordion's <see cref="C1Accordion.ExpandIconStyle"/> styles its icon unless it has its own.
    /// </summary>
    [C1Control]
    public class AccordionItem : C1Expander
    {
        private bool _hasOwnExpandIconStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccordionItem"/> class.
        /// </summary>
        public AccordionItem() : base()
        {
            LicenseManager.Validate();
            Style["border-bottom"] = "1px solid #e0e0e0";
        }

        /// <summary>
        /// Gets or sets the accordion holding the item.
        /// </summary>
        [CascadingParameter]
        internal C1Accordion Accordion { get; set; }

        /// <inheritdoc />
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Read on every parameter pass, before the base applies them. TryGetValue only sees
            // parameters supplied in this pass, so the flag follows whether the parent currently
            // passes ExpandIconStyle.
            _hasOwnExpandIconStyle = parameters.TryGetValue<C1Style>(nameof(ExpandIconStyle), out _);
            return base.SetParametersAsync(parameters);
        }

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            base.OnInitialized();
            Accordion?.Register(this);
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            if (!_hasOwnExpandIconStyle && Accordion?.ExpandIconStyle != null)
            {
                ExpandIconStyle = Accordion.ExpandIconStyle;
            }
        }

        private protected override void OnIsExpandedChanged(bool oldValue, bool newValue)
        {
            if (Accordion != null && !Accordion.OnItemExpandedChanged(this, newValue))
            {
                // Restoring the old value re-enters this method with the values swapped. The
                // accordion accepts that re-expansion and the base update runs on that pass, so it
                // is skipped here.
                IsExpanded = oldValue;
                return;
            }
            base.OnIsExpandedChanged(oldValue, newValue);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                Accordion?.Unregister(this);
            }
            base.Dispose(disposing);
        }
    }
}
