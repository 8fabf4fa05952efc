/*
 * Renders a single div whose inline style is built from the background, foreground, padding,
 * border thickness, brush and corner radius, with the component's own Style merged in after these
 * values. The class attribute and child content are added to the same div. The three border
 * properties keep their values in dependency properties through the private GetValue and SetValue
 * helpers. The static registrations attach empty change callbacks, so setting a value does nothing
 * beyond storing it. Disposal resets the render flag and finalizes the model only once, and only
 * when disposing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Core
{
    [C1.CodeGeneration.C1Control(CheckLicense = false)]
    public class C1Border : C1View, IDependencyObject
    {
        /// <summary>
        /// Gets or sets the content drawn inside the border.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the colour of the border.
        /// </summary>
        [Parameter]
        public C1Color BorderBrush
        {
            // The stored object is cast back to C1Color; a null result is handled at render time
            // by falling back to black.
            get { return (C1Color)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of each side of the border, in pixels.
        /// </summary>
        [Parameter]
        public C1Thickness BorderThickness
        {
            // Unlike the brush and radius, the thickness is cast to a non-nullable struct type.
            get { return (C1Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the radius of the corners.
        /// </summary>
        [Parameter]
        public C1CornerRadius? CornerRadius
        {
            get { return (C1CornerRadius?)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        protected virtual void OnBorderAlignmentChanged()
        {
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = new C1Style();
            style.SetBackground(Background);
            style.SetForeground(Foreground);
            // Padding is written to the style only when it is non-zero, so a zero padding leaves
            // the padding rule out entirely.
            if (!Padding.IsZero())
            {
                style.SetPadding(Padding);
            }
            // A border is drawn only for a non-zero thickness. In that case the style is set to
            // solid and the brush falls back to black when none was set, so setting a thickness
            // alone still draws a visible black border.
            if (!BorderThickness.IsZero())
            {
                style.BorderStyle = C1StyleBorderStyle.Solid;
                style.SetBorderThickness(BorderThickness);
                style.SetBorderBrush(BorderBrush ?? C1Color.Black);
            }
            // The radius is always assigned, including null, whether or not a border is drawn.
            style.BorderRadius = CornerRadius;
            style.Merge(Style);

            // The fixed sequence numbers 0 to 3 let the Blazor diff match each attribute and the
            // content across renders, even when the optional attributes are skipped.
            builder.OpenElement(0, "div");
            if (!string.IsNullOrWhiteSpace(Class))
            {
                builder.AddAttribute(1, "class", Class);
            }
            // If nothing set a style rule, the style attribute is left off the div.
            if (!style.IsEmpty)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
        #region IDependencyObject
        /// <summary>
        /// This is set to true after the first render and set back to false on dispose.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        public C1Border()
        {
            InitializeModel();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard keeps a second Dispose call from finalizing again, while
            // base.Dispose still runs every time.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                    {
                        IsUIInitialized = false;
                    }

                    FinalizeModel();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeModel()
        {
        }

        private void FinalizeModel()
        {
        }

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }
        #endregion

        /// <summary>
        /// Identifies the <see cref="BorderBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyPropertyEx.Register<C1Border, C1Color>(nameof(BorderBrush), null,
            null,
            delegate (C1Border c, C1Color o, C1Color n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="BorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyPropertyEx.Register<C1Border, C1Thickness>(nameof(BorderThickness), default(C1Thickness),
            null,
            delegate (C1Border c, C1Thickness o, C1Thickness n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyPropertyEx.Register<C1Border, C1CornerRadius?>(nameof(CornerRadius), null,
            null,
            delegate (C1Border c, C1CornerRadius? o, C1CornerRadius? n) { },
            null, false);
    }
}
