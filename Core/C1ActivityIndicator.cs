using C1.CodeGeneration;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A busy indicator: a spinning arc sized by <see cref="C1View.Style"/> (24 x 24 pixels by default) in the text colour.
    /// </summary>
    [C1Control]
    public class C1ActivityIndicator : C1View
    {
        /// <summary>
        /// Scales to the span through the 24-unit viewBox at 100% size. A faint full ring lies
        /// under a quarter arc from (12,3) to (21,12), which turns about the centre (12,12) every
        /// 0.8 s in currentColor.
        /// </summary>
        private const string Spinner =
            "<svg viewBox=\"0 0 24 24\" width=\"100%\" height=\"100%\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"3\">" +
            "<circle cx=\"12\" cy=\"12\" r=\"9\" stroke-opacity=\"0.25\"/>" +
            "<path d=\"M12 3a9 9 0 0 1 9 9\" stroke-linecap=\"round\">" +
            "<animateTransform attributeName=\"transform\" type=\"rotate\" from=\"0 12 12\" to=\"360 12 12\" dur=\"0.8s\" repeatCount=\"indefinite\"/>" +
            "</path></svg>";

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ActivityIndicator"/> class.
        /// </summary>
        public C1ActivityIndicator()
        {
            LicenseManager.Validate();
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The defaults are set before Style is merged in, so a size given in Style replaces
            // the 24 x 24.
            var style = new C1Style { Display = C1StyleDisplay.InlineBlock, Width = 24, Height = 24 };
            style.Merge(Style);

            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-activity-indicator" : "c1-activity-indicator " + Class);
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, "role", "progressbar");
            builder.AddAttribute(4, "aria-busy", "true");
            builder.AddMarkupContent(5, Spinner);
            builder.CloseElement();
        }
    }
}
