using System;
using System.Threading.Tasks;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace C1.Blazor.Input
{
    /// <summary>
    /// A header with a drop-down button (its icon shows whether the drop-down is open) that shows
    /// <see cref="ChildContent"/> in a popup, or inside the control with <see cref="DropDownBehavior.ExpandWithinComponent"/>.
    /// </summary>
    public class C1DropDown : C1View
    {
        private ElementReference _rootElement;
        private ElementReference _popupElement;
        private DotNetObjectReference<DropDownReference> _reference;
        /// <summary>
        /// True between the script's open call and its close call. It keeps those calls paired.
        /// </summary>
        private bool _jsOpen;
        private string _positionStrategy = "";
        private string _popupWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1DropDown"/> class.
        /// </summary>
        public C1DropDown()
        {
            // Every instance validates the license when it is constructed.
            LicenseManager.Validate();
        }

        #region Parameters

        /// <summary>
        /// Gets or sets how the header and the content are shown.
        /// </summary>
        [Parameter]
        public DropDownBehavior DropDownBehavior
        {
            get { return (DropDownBehavior)GetValue(DropDownBehaviorProperty); }
            set { SetValue(DropDownBehaviorProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down button is shown.
        /// </summary>
        [Parameter]
        public bool ShowButton
        {
            get { return (bool)GetValue(ShowButtonProperty); }
            set { SetValue(ShowButtonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon of the button while the drop-down is open (default: a chevron up).
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> ExpandedButtonIcon
        {
            get { return (RenderFragment<C1Style>)GetValue(ExpandedButtonIconProperty); }
            set { SetValue(ExpandedButtonIconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon of the button while the drop-down is closed (default: a chevron down).
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> CollapsedButtonIcon
        {
            get { return (RenderFragment<C1Style>)GetValue(CollapsedButtonIconProperty); }
            set { SetValue(CollapsedButtonIconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the drop-down button.
        /// </summary>
        [Parameter]
        public C1Style ButtonStyle
        {
            get { return (C1Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the popup (or of the expanded area).
        /// </summary>
        [Parameter]
        public C1Style DropDownStyle
        {
            get { return (C1Style)GetValue(DropDownStyleProperty); }
            set { SetValue(DropDownStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down is open. The button, an outside click and Escape change it and raise <see cref="IsDropDownOpenChanged"/>.
        /// </summary>
        [Parameter]
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Raised with the new value when <see cref="IsDropDownOpen"/> changes.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsDropDownOpenChanged { get; set; }

        /// <summary>
        /// Gets or sets the content shown while the drop-down is open; it may also be assigned in code.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent
        {
            get { return (RenderFragment)GetValue(ChildContentProperty); }
            set { SetValue(ChildContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user can open the drop-down.
        /// </summary>
        [Parameter]
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownBehavior"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownBehaviorProperty =
            DependencyPropertyEx.Register<C1DropDown, DropDownBehavior>(nameof(DropDownBehavior), DropDownBehavior.DropDown,
            null,
            delegate (C1DropDown c, DropDownBehavior o, DropDownBehavior n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ShowButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowButtonProperty =
            DependencyPropertyEx.Register<C1DropDown, bool>(nameof(ShowButton), true,
            null,
            delegate (C1DropDown c, bool o, bool n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandedButtonIcon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandedButtonIconProperty =
            DependencyPropertyEx.Register<C1DropDown, RenderFragment<C1Style>>(nameof(ExpandedButtonIcon), null,
            null,
            delegate (C1DropDown c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="CollapsedButtonIcon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CollapsedButtonIconProperty =
            DependencyPropertyEx.Register<C1DropDown, RenderFragment<C1Style>>(nameof(CollapsedButtonIcon), null,
            null,
            delegate (C1DropDown c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyPropertyEx.Register<C1DropDown, C1Style>(nameof(ButtonStyle), null,
            null,
            delegate (C1DropDown c, C1Style o, C1Style n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="DropDownStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownStyleProperty =
            DependencyPropertyEx.Register<C1DropDown, C1Style>(nameof(DropDownStyle), null,
            null,
            delegate (C1DropDown c, C1Style o, C1Style n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyPropertyEx.Register<C1DropDown, bool>(nameof(IsDropDownOpen), false,
            null,
            delegate (C1DropDown c, bool o, bool n) { c.IsDropDownOpenChanged.InvokeAsync(n); _ = c.OnIsDropDownOpenChanged(); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ChildContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildContentProperty =
            DependencyPropertyEx.Register<C1DropDown, RenderFragment>(nameof(ChildContent), null,
            null,
            delegate (C1DropDown c, RenderFragment o, RenderFragment n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyPropertyEx.Register<C1DropDown, bool>(nameof(IsEnabled), true,
            null,
            delegate (C1DropDown c, bool o, bool n) { },
            null, false);

        #endregion

        #region Methods

        /// <summary>
        /// Chooses how the popup is placed under the control: <c>"flow"</c> keeps it under the control while any
        /// container of the control scrolls; any other name places it when it opens, when the page scrolls and when the window is resized.
        /// </summary>
        /// <param name="name">The name of the strategy.</param>
        public async Task SetPopupPositionStrategyFactory(string name)
        {
            // A null name is kept as an empty name.
            _positionStrategy = name ?? "";
            // While the drop-down is open, the script side is closed and the flag cleared. The
            // next render then opens it again with the new strategy.
            if (_jsOpen)
            {
                await Js.SafeInvokeVoidAsync("C1.Input.closeDropDown", _rootElement);
                _jsOpen = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the CSS width of the popup (by default it is at least as wide as the control).
        /// </summary>
        /// <param name="cssWidth">The CSS width, for example <c>"280px"</c>.</param>
        internal void SetPopupWidth(string cssWidth)
        {
            // The control re-renders only when the width actually changes.
            if (_popupWidth != cssWidth)
            {
                _popupWidth = cssWidth;
                Invalidate();
            }
        }

        /// <summary>
        /// Called after <see cref="IsDropDownOpen"/> changed.
        /// </summary>
        protected virtual Task OnIsDropDownOpenChanged()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when the user clicks the drop-down button: toggles <see cref="IsDropDownOpen"/>.
        /// </summary>
        internal virtual void OnButtonCheckedChanged()
        {
            // A disabled control ignores the button. Setting the property raises
            // IsDropDownOpenChanged and OnIsDropDownOpenChanged through its change callback.
            if (IsEnabled)
            {
                IsDropDownOpen = !IsDropDownOpen;
            }
        }

        /// <summary>
        /// Gets the fragment shown before the button (none by default).
        /// </summary>
        internal virtual RenderFragment GetHeaderFragment()
        {
            return null;
        }

        /// <summary>
        /// Gets the fragment shown while the drop-down is open (<see cref="ChildContent"/> by default).
        /// </summary>
        internal virtual RenderFragment GetContentFragment()
        {
            return ChildContent;
        }

        /// <summary>
        /// Gets the style of the control (<see cref="C1View.Style"/> by default).
        /// </summary>
        internal virtual C1Style GetStyle()
        {
            return Style;
        }

        private void OnKeyDown(KeyboardEventArgs e)
        {
            // Escape closes only an open drop-down, so pressing Escape while it is closed raises
            // no change.
            if (e.Key == "Escape" && IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
        }

        #endregion

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var header = GetHeaderFragment();
            bool isOpen = IsDropDownOpen;

            C1Style style = "display:inline-grid; align-items:stretch; box-sizing:border-box; border-width:1px; border-style:solid; border-color:#ccc; border-radius:4px;";
            // The grid has two columns only when both a header and a button are shown. Otherwise a
            // single column holds whichever is present.
            style.GridTemplateColumns = header != null && ShowButton ? "minmax(0, 1fr) auto" : "minmax(0, 1fr)";
            // The control's own style is merged last, so it overrides these defaults.
            style.Merge(GetStyle());

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-dropdown" : "c1-dropdown " + Class);
            builder.AddAttribute(2, "style", style.ToString());
            // A tabindex is written only when one is set.
            if (TabIndex.HasValue)
            {
                builder.AddAttribute(3, "tabindex", TabIndex.Value);
            }
            builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

            if (header != null)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "c1-dropdown-header");
                builder.AddAttribute(12, "style", "display:flex; align-items:stretch; min-width:0;");
                builder.AddContent(13, header);
                builder.CloseElement();
            }

            if (ShowButton)
            {
                C1Style buttonStyle = "display:flex; align-items:center; justify-content:center; border:none; background:transparent; padding:0 4px; margin:0; color:inherit; cursor:pointer;";
                buttonStyle.Merge(ButtonStyle);
                // A null icon parameter falls back to a chevron pointing up when open and down
                // when closed.
                var icon = isOpen ? ExpandedButtonIcon ?? C1IconTemplate.ChevronUp : CollapsedButtonIcon ?? C1IconTemplate.ChevronDown;

                builder.OpenElement(20, "button");
                builder.AddAttribute(21, "type", "button");
                builder.AddAttribute(22, "class", "c1-dropdown-button");
                builder.AddAttribute(23, "style", buttonStyle.ToString());
                builder.AddAttribute(24, "aria-expanded", isOpen ? "true" : "false");
                builder.AddAttribute(25, "disabled", !IsEnabled);
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonCheckedChanged));
                // A null icon leaves the button empty. Icons are rendered at 12 by 12.
                builder.AddContent(27, icon?.Invoke(new C1Style { Width = 12, Height = 12 }));
                builder.CloseElement();
            }

            if (isOpen)
            {
                if (DropDownBehavior == DropDownBehavior.ExpandWithinComponent)
                {
                    // The expanded content spans every grid column, below the header and the
                    // button.
                    C1Style contentStyle = "grid-column:1 / -1;";
                    contentStyle.Merge(DropDownStyle);
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "c1-dropdown-content");
                    builder.AddAttribute(32, "style", contentStyle.ToString());
                    builder.AddContent(33, GetContentFragment());
                    builder.CloseElement();
                }
                else
                {
                    // The popup is fixed-positioned and starts hidden. Its element is passed to
                    // the script calls after render.
                    C1Style popupStyle = "position:fixed; z-index:1000; visibility:hidden; box-sizing:border-box; background-color:white; border:1px solid #ccc; border-radius:4px; box-shadow:0 4px 12px rgba(0,0,0,0.15);";
                    if (_popupWidth != null)
                    {
                        // The width is set before DropDownStyle is merged, so a width in
                        // DropDownStyle wins.
                        popupStyle["width"] = _popupWidth;
                    }
                    popupStyle.Merge(DropDownStyle);
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "c1-dropdown-popup");
                    builder.AddAttribute(42, "style", popupStyle.ToString());
                    builder.AddContent(43, GetContentFragment());
                    // The captured popup element is what the script receives to place the popup.
                    builder.AddElementReferenceCapture(44, e => _popupElement = e);
                    builder.CloseElement();
                }
            }

            builder.AddElementReferenceCapture(50, e => _rootElement = e);
            builder.CloseElement();

            builder.OpenComponent<RenderSynchronizer>(60);
            builder.CloseComponent();
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // A render can complete after disposal, and then no script call is made.
            if (IsDisposed)
            {
                return;
            }
            if (IsDropDownOpen)
            {
                bool isPopup = DropDownBehavior != DropDownBehavior.ExpandWithinComponent;
                // The script is opened once per opening. Later renders only re-place an open
                // popup, for example after its content changed.
                if (!_jsOpen)
                {
                    // One callback reference serves every opening and is disposed only with the
                    // control.
                    _reference ??= DotNetObjectReference.Create(new DropDownReference(this));
                    // The flag is set before the await, so a render during the call does not open
                    // the script side twice.
                    _jsOpen = true;
                    // In expand-within mode, no popup element exists and null is passed instead.
                    await Js.SafeInvokeVoidAsync("C1.Input.openDropDown", _rootElement, isPopup ? _popupElement : (object)null, _positionStrategy, _reference);
                }
                else if (isPopup)
                {
                    await Js.SafeInvokeVoidAsync("C1.Input.placeDropDown", _rootElement, _popupElement);
                }
            }
            else if (_jsOpen)
            {
                // The flag is cleared before the await, for the same reason as opening.
                _jsOpen = false;
                await Js.SafeInvokeVoidAsync("C1.Input.closeDropDown", _rootElement);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                if (_jsOpen)
                {
                    _jsOpen = false;
                    // Dispose cannot await, so the close call is not awaited.
                    _ = Js.SafeInvokeVoidAsync("C1.Input.closeDropDown", _rootElement);
                }
                // Disposing the reference ends callbacks from the script into this control.
                _reference?.Dispose();
                _reference = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The object the drop-down's script calls back.
        /// </summary>
        public sealed class DropDownReference
        {
            private readonly C1DropDown _owner;

            internal DropDownReference(C1DropDown owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Called when the user pressed the pointer outside the control and its popup: closes the drop-down.
            /// </summary>
            [JSInvokable]
            public void OnOutsideClick()
            {
                // An outside click can arrive after the control was disposed. It is ignored then.
                if (!_owner.IsDisposed)
                {
                    _owner.IsDropDownOpen = false;
                }
            }
        }
    }
}
