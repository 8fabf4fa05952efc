using System.Threading.Tasks;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A button that switches between a checked and an unchecked state and shows the content of the current state.
    /// </summary>
    /// <remarks>
    /// A click, or Enter or Space when it has the focus, flips <see cref="IsChecked"/> and raises <see cref="IsCheckedChanged"/>.
    /// </remarks>
    [C1Control]
    public class C1ToggleButton : C1View
    {
        /// <summary>
        /// Kept in a field rather than a parameter, so a parent's re-render does not reset it;
        /// change it only through SetEnable.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToggleButton"/> class.
        /// </summary>
        public C1ToggleButton()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets whether the button is checked.
        /// </summary>
        [Parameter]
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Raised when the user changes <see cref="IsChecked"/>.
        /// </summary>
        [Parameter]
        public EventCallback<bool?> IsCheckedChanged { get; set; }

        /// <summary>
        /// Gets or sets the content shown while the button is checked.
        /// </summary>
        [Parameter]
        public RenderFragment CheckedContent { get; set; }

        /// <summary>
        /// Gets or sets the content shown while the button is not checked.
        /// </summary>
        [Parameter]
        public RenderFragment UncheckedContent { get; set; }

        /// <summary>
        /// Gets or sets whether the button takes part in the tab order (with <see cref="C1View.TabIndex"/>, 0 by default).
        /// </summary>
        [Parameter]
        public bool IsFocusable
        {
            get { return (bool)GetValue(IsFocusableProperty); }
            set { SetValue(IsFocusableProperty, value); }
        }

        /// <summary>
        /// Enables or disables the button; a disabled button ignores clicks and keys.
        /// </summary>
        /// <param name="isEnabled"><c>true</c> to let the user toggle the button.</param>
        public void SetEnable(bool isEnabled)
        {
            // Only an actual change triggers a render.
            if (_isEnabled != isEnabled)
            {
                _isEnabled = isEnabled;
                Invalidate();
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = new C1Style { Display = C1StyleDisplay.Flex, AlignItems = C1StyleAlignItems.Center };
            // The defaults are set first, and the component's own Style is merged after them.
            style["cursor"] = _isEnabled ? "pointer" : "default";
            style["user-select"] = "none";
            style.Merge(Style);

            // Each attribute has a fixed sequence number, the conditional ones included, so
            // Blazor's diff matches attributes across renders whether or not aria-disabled and
            // tabindex are present.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-toggle-button" : "c1-toggle-button " + Class);
            builder.AddAttribute(2, "style", style);
            builder.AddAttribute(3, "role", "button");
            // A null IsChecked is reported as the third, "mixed" state.
            builder.AddAttribute(4, "aria-pressed", IsChecked == null ? "mixed" : IsChecked.Value ? "true" : "false");
            if (!_isEnabled)
            {
                builder.AddAttribute(5, "aria-disabled", "true");
            }
            if (IsFocusable)
            {
                // A focusable button with no TabIndex gets tabindex 0, its place in document
                // order.
                builder.AddAttribute(6, "tabindex", (TabIndex ?? 0).ToString());
            }
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.AddAttribute(8, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync));
            // Only true shows CheckedContent; false and null both show UncheckedContent.
            builder.AddContent(9, IsChecked == true ? CheckedContent : UncheckedContent);
            builder.CloseElement();
        }

        private Task OnKeyDownAsync(KeyboardEventArgs e)
        {
            // The Space bar reports its key as " ".
            if (e.Key == "Enter" || e.Key == " ")
            {
                return ToggleAsync();
            }
            return Task.CompletedTask;
        }

        private Task ToggleAsync()
        {
            // A disabled button neither changes nor raises IsCheckedChanged.
            if (!_isEnabled)
            {
                return Task.CompletedTask;
            }
            // null and false both become true and true becomes false, so a click never enters the
            // mixed state. The setter stores through the dependency property, which invalidates
            // the button.
            IsChecked = IsChecked != true;
            // The callback receives the value after the flip.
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
            DependencyPropertyEx.Register<C1ToggleButton, bool?>(nameof(IsChecked), false,
            null,
            delegate (C1ToggleButton c, bool? o, bool? n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsFocusable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFocusableProperty =
            DependencyPropertyEx.Register<C1ToggleButton, bool>(nameof(IsFocusable), false,
            null,
            delegate (C1ToggleButton c, bool o, bool n) { },
            null, false);
    }
}
