using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// One cell of a calendar panel (a day, a day of the week, a month, a year or a title): a <c>div</c> with
    /// the view's <see cref="C1View.Class"/> and <see cref="C1View.Style"/> around <see cref="Content"/>.
    /// </summary>
    internal class Slot : C1View
    {
        /// <summary>
        /// Gets or sets the content of the slot.
        /// </summary>
        [Parameter]
        public RenderFragment Content { get; set; }

        /// <summary>
        /// Gets or sets the handler of a click on the slot; a slot without one cannot be clicked.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnClick { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site, as the Blazor diff expects, and stay the
            // same when an attribute is skipped.
            builder.OpenElement(0, "div");
            if (!string.IsNullOrWhiteSpace(Class))
            {
                builder.AddAttribute(1, "class", Class);
            }
            builder.AddAttribute(2, "style", Style);
            // Without a delegate no listener is rendered, so a slot with no handler does nothing
            // when clicked.
            if (OnClick.HasDelegate)
            {
                builder.AddAttribute(3, "onclick", OnClick);
            }
            builder.AddContent(4, Content);
            builder.CloseElement();
        }
    }
}
