using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A plain HTML button: renders <see cref="ChildContent"/> and raises <see cref="Click"/> when it is clicked.
    /// </summary>
    [C1Control]
    public class C1Button : C1View
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1Button"/> class.
        /// </summary>
        public C1Button()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the content of the button.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Raised when the user clicks the button.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> Click { get; set; }

        /// <summary>
        /// Gets or sets whether the button is disabled.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets an object the owner of the button keeps with it.
        /// </summary>
        [Parameter]
        public object Tag { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            // HTML buttons default to submit; type button keeps a click inside a form from
            // submitting it.
            builder.AddAttribute(1, "type", "button");
            if (!string.IsNullOrWhiteSpace(Class))
            {
                builder.AddAttribute(2, "class", Class);
            }
            // A null or empty Style renders no style attribute.
            if (Style != null && !Style.IsEmpty)
            {
                builder.AddAttribute(3, "style", Style);
            }
            if (TabIndex.HasValue)
            {
                // Left out when unset, so the browser's own tab order applies.
                builder.AddAttribute(4, "tabindex", TabIndex.Value.ToString());
            }
            // Blazor renders a true boolean as a bare attribute and leaves false out; browsers
            // fire no click on a disabled button, so Click is not raised.
            builder.AddAttribute(5, "disabled", Disabled);
            builder.AddAttribute(6, "onclick", Click);
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
        }
    }
}
