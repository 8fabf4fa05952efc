using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Renders the <see cref="C1MenuSeparator"/> component.
    /// </summary>
    public class MenuSeparatorView : C1View
    {
        /// <summary>
        /// The default 1px grey line is merged first, then one separator style. The item's own
        /// SeparatorStyle takes the place of the menu's rather than being added to it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = new C1Style(Style);
            var newStyle = Orientation == Orientation.Vertical ?
                new C1Style { Width = "1px", Height = "100%" }
                : new C1Style { Width = "100%", Height = "1px" };
            newStyle.BackgroundColor = "#d5d5d5";
            style.Merge(newStyle);
            var separatorStyle = Data.SeparatorStyle ?? MenuList.SeparatorStyle;
            style.Merge(separatorStyle);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", $"menu-separator {Data.Class}");
            builder.AddAttribute(7, "style", style);
            builder.CloseElement();
        }

        /// <summary>
        /// Gets or sets the orientation of the <see cref="MenuSeparatorView"/> component to horizontal or vertical.
        /// </summary>
        [Parameter] public Orientation Orientation { get; set; }
        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        [Parameter] public C1MenuItem Data { get; set; }
        /// <summary>
        /// This is not a parameter; the panel that renders the separator assigns it through a
        /// reference capture.
        /// </summary>
        internal C1MenuList MenuList { get; set; }
    }
}
