using System.Threading.Tasks;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A check box with a checked, an unchecked and (when <see cref="IsThreeState"/>) an indeterminate state.
    /// </summary>
    /// <remarks>
    /// A click, or Space when it has the focus, moves unchecked to checked, checked to indeterminate (three-state) or unchecked,
    /// and indeterminate to unchecked, then raises <see cref="IsCheckedChanged"/>. A read-only check box keeps its state.
    /// </remarks>
    [C1Control]
    public class C1CheckBox : C1View
    {
        /// <summary>
        /// A tick in the 16 x 16 viewBox: from (3.5, 8.5) down to (6.5, 11.5), then up to (12.5,
        /// 4.5).
        /// </summary>
        private const string CheckPath = "M3.5 8.5l3 3 6-7";
        /// <summary>
        /// A horizontal bar across the middle, from (4, 8) to (12, 8).
        /// </summary>
        private const string IndeterminatePath = "M4 8h8";
        /// <summary>
        /// Captured on render and needed for focusing, so it holds nothing before the first render.
        /// </summary>
        private ElementReference _element;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1CheckBox"/> class.
        /// </summary>
        public C1CheckBox()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the state: <c>true</c> checked, <c>false</c> unchecked, <c>null</c> indeterminate.
        /// </summary>
        [Parameter]
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user can move the check box to the indeterminate state.
        /// </summary>
        [Parameter]
        public bool IsThreeState
        {
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }

        /// <summary>
        /// Raised when the user changes <see cref="IsChecked"/>.
        /// </summary>
        [Parameter]
        public EventCallback<bool?> IsCheckedChanged { get; set; }

        /// <summary>
        /// Gets or sets whether the user is prevented from changing the state.
        /// </summary>
        [Parameter]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets an object the owner of the check box keeps with it.
        /// </summary>
        [Parameter]
        public object Tag { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // True for checked and for indeterminate (null), so both draw the filled box and only
            // the glyph differs.
            bool isOn = IsChecked != false;
            var style = new C1Style
            {
                Display = C1StyleDisplay.InlineFlex,
                AlignItems = C1StyleAlignItems.Center,
                JustifyContent = C1StyleJustifyContent.Center,
                VerticalAlign = C1StyleVerticalAlign.Middle,
                Width = 18,
                Height = 18,
                BorderWidth = 1,
                BorderStyle = C1StyleBorderStyle.Solid,
                BorderColor = isOn ? C1Color.Parse("#0067c0") : C1Color.Parse("#767676"),
                BorderRadius = 3,
                BackgroundColor = isOn ? C1Color.Parse("#0067c0") : C1Color.White,
                Color = C1Color.White,
            };
            // Keeps the 1 px border inside the 18 x 18 box rather than growing it to 20 x 20.
            style["box-sizing"] = "border-box";
            style["cursor"] = IsReadOnly ? "default" : "pointer";
            style.Merge(Style);

            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-checkbox" : "c1-checkbox " + Class);
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, "role", "checkbox");
            // null maps to the ARIA mixed state.
            builder.AddAttribute(4, "aria-checked", IsChecked == null ? "mixed" : IsChecked.Value ? "true" : "false");
            if (IsReadOnly)
            {
                builder.AddAttribute(5, "aria-readonly", "true");
            }
            // Defaults to 0 so the span can take focus; without focus it would never receive the
            // Space key.
            builder.AddAttribute(6, "tabindex", (TabIndex ?? 0).ToString());
            // Created with this component as receiver, so it re-renders after the toggle.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.AddAttribute(8, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync));
            builder.AddElementReferenceCapture(9, e => _element = e);
            if (isOn)
            {
                builder.OpenElement(10, "svg");
                builder.AddAttribute(11, "viewBox", "0 0 16 16");
                builder.AddAttribute(12, "width", "14");
                builder.AddAttribute(13, "height", "14");
                builder.AddAttribute(14, "fill", "none");
                builder.AddAttribute(15, "stroke", "currentColor");
                builder.AddAttribute(16, "stroke-width", "2");
                builder.AddAttribute(17, "stroke-linecap", "round");
                builder.OpenElement(18, "path");
                // isOn excludes false, so here null means the bar.
                builder.AddAttribute(19, "d", IsChecked == true ? CheckPath : IndeterminatePath);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <inheritdoc />
        public override async Task<bool> FocusAsync()
        {
            // Waits for initialization first; the element reference is set only once the span has
            // rendered.
            await AwaitInitialized();
            return await FocusAsync(Js, _element, true);
        }

        /// <summary>
        /// Gets the state a click moves the check box to.
        /// </summary>
        internal bool? GetNextState()
        {
            // Transitions are false to true, true to null with IsThreeState or else to false, and
            // null to false.
            if (IsChecked == true)
            {
                return IsThreeState ? null : false;
            }
            // For null this comparison yields false, so the indeterminate state always leads to
            // unchecked.
            return IsChecked == false;
        }

        private Task OnKeyDownAsync(KeyboardEventArgs e)
        {
            // KeyboardEvent.key is a single space for the Space bar; other keys do nothing.
            return e.Key == " " ? ToggleAsync() : Task.CompletedTask;
        }

        private Task ToggleAsync()
        {
            // Read-only means no state change and no IsCheckedChanged.
            if (IsReadOnly)
            {
                return Task.CompletedTask;
            }
            // Set before the callback so the handler also sees the new state in IsChecked.
            IsChecked = GetNextState();
            return IsCheckedChanged.InvokeAsync(IsChecked);
        }

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        /// <summary>
        /// Identifies the <see cref="IsChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyPropertyEx.Register<C1CheckBox, bool?>(nameof(IsChecked), false,
            null,
            delegate (C1CheckBox c, bool? o, bool? n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsThreeState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty =
            DependencyPropertyEx.Register<C1CheckBox, bool>(nameof(IsThreeState), false,
            null,
            delegate (C1CheckBox c, bool o, bool n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyPropertyEx.Register<C1CheckBox, bool>(nameof(IsReadOnly), false,
            null,
            delegate (C1CheckBox c, bool o, bool n) { },
            null, false);
    }
}
