using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.ListView
{
    /// <summary>
    /// Renders one item (or group header) of a <see cref="C1ListView{T}"/>: a container element with the item's style and content
    /// that reports clicks and double clicks.
    /// </summary>
    public class ListViewItemContainer : ComponentBase
    {
        /// <summary>
        /// Gets or sets the index of the item in the list.
        /// </summary>
        [Parameter]
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the style of the container.
        /// </summary>
        [Parameter]
        public C1Style Style { get; set; }

        /// <summary>
        /// Gets or sets the content of the item.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the item is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> Tapped { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the item is double-clicked.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> DoubleTapped { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each container renders exactly one element, so the element's index in the panel's
            // DOM does not have to match Index; item-index carries it instead.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-list-view-item");
            builder.AddAttribute(2, "item-index", Index);
            // When Style is null the attribute value is null, and Blazor leaves out null-valued
            // attributes, so no empty style is written.
            builder.AddAttribute(3, "style", Style?.ToString());
            // A default EventCallback has no delegate, so an unset Tapped or DoubleTapped makes
            // the click a no-op.
            builder.AddAttribute(4, "onclick", Tapped);
            builder.AddAttribute(5, "ondblclick", DoubleTapped);
            builder.AddContent(6, ChildContent);
            builder.CloseElement();
        }
    }
}
