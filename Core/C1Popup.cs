using System.Threading.Tasks;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A popup showing <see cref="PopupContent"/> over the page, next to the element whose id is <see cref="Target"/>:
    /// below it, or to its right when the target is itself inside a popup; it moves to the other side when there is no room.
    /// </summary>
    /// <remarks>
    /// <see cref="IsPopupOpen"/> opens and closes it from code. <see cref="OpenTrigger"/> <see cref="PopupTrigger.Click"/> opens
    /// it when the target is clicked; <see cref="CloseTrigger"/> <see cref="PopupTrigger.Click"/> closes it on a click outside
    /// the popup and its target, <see cref="PopupTrigger.MouseLeave"/> when the pointer leaves both; with any close trigger but
    /// <see cref="PopupTrigger.Programmatic"/> Escape closes it too. Opening and closing by the user raise <see cref="IsPopupOpenChanged"/>.
    /// </remarks>
    [C1Control]
    public class C1Popup : C1View
    {
        private ElementReference _host;
        private DotNetObjectReference<C1PopupReference> _reference;
        /// <summary>
        /// Last open state sent to the script; comparing it with IsPopupOpen after each render
        /// sends openPopup or closePopup once per change, not on every render.
        /// </summary>
        private bool _shownOpen;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Popup"/> class.
        /// </summary>
        public C1Popup()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the id of the element the popup is placed next to.
        /// </summary>
        [Parameter]
        public string Target { get; set; }

        /// <summary>
        /// Gets or sets the content of the popup.
        /// </summary>
        [Parameter]
        public RenderFragment PopupContent { get; set; }

        /// <summary>
        /// Gets or sets whether the position is already given by <see cref="C1View.Style"/> (left/top), so that the popup
        /// does not place itself next to <see cref="Target"/>.
        /// </summary>
        [Parameter]
        public bool IsPosUpdated { get; set; }

        /// <summary>
        /// Gets or sets what opens the popup besides <see cref="IsPopupOpen"/>.
        /// </summary>
        [Parameter]
        public PopupTrigger OpenTrigger { get; set; } = PopupTrigger.Click;

        /// <summary>
        /// Gets or sets what closes the popup besides <see cref="IsPopupOpen"/>.
        /// </summary>
        [Parameter]
        public PopupTrigger CloseTrigger { get; set; } = PopupTrigger.Click;

        /// <summary>
        /// Gets or sets whether the popup is open.
        /// </summary>
        [Parameter]
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        /// <summary>
        /// Raised when the user opens or closes the popup.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsPopupOpenChanged { get; set; }

        /// <inheritdoc />
        protected override async Task InitializeAsync()
        {
            // Lets the script call OnTrigger; released in Dispose.
            _reference = DotNetObjectReference.Create(new C1PopupReference(this));
            await Js.InvokeAsync<string>("C1.Core.initPopup", _host, _reference, Target, OpenTrigger.ToString(), CloseTrigger.ToString());
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Runs after render, so the host and, when opening, the freshly rendered content are
            // in the page when the script shows and places them. Nothing is sent before
            // initialization.
            if (IsInitialized && !IsDisposed && _shownOpen != IsPopupOpen)
            {
                _shownOpen = IsPopupOpen;
                await Js.SafeInvokeVoidAsync(_shownOpen ? "C1.Core.openPopup" : "C1.Core.closePopup", _host, Target, IsPosUpdated);
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The host keeps a constant style: the script sets its left/top, which a re-render must not reset.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-popup-host");
            builder.AddAttribute(2, "style", "position:fixed;left:0;top:0;z-index:1000;");
            // Hidden rather than removed, so the host element and its script state survive while
            // closed.
            builder.AddAttribute(3, "hidden", !IsPopupOpen);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", string.IsNullOrEmpty(Class) ? "c1-popup" : "c1-popup " + Class);
            builder.AddAttribute(6, "style", Style);
            if (TabIndex.HasValue)
            {
                builder.AddAttribute(7, "tabindex", TabIndex.Value.ToString());
            }
            // Content is rendered only while open, so its components are created on opening and
            // discarded on closing.
            if (IsPopupOpen)
            {
                builder.AddContent(8, PopupContent);
            }
            builder.CloseElement();
            // Captures the outer fixed-position host, the element the script places, shows and
            // hides.
            builder.AddElementReferenceCapture(10, e => _host = e);
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Runs once, and only when initialization created the reference. The script call is
            // not awaited because Dispose is synchronous.
            if (!IsDisposed && disposing && _reference != null)
            {
                _ = Js.SafeInvokeVoidAsync("C1.Core.disposePopup", _host);
                _reference.Dispose();
                _reference = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns whether the popup is open.
        /// </summary>
        /// <returns>The value of <see cref="IsPopupOpen"/>.</returns>
        public bool IsOpened()
        {
            return IsPopupOpen;
        }

        /// <summary>
        /// Opens or closes the popup for the user, raising <see cref="IsPopupOpenChanged"/>.
        /// </summary>
        internal Task SetIsPopupOpenAsync(bool isOpen)
        {
            // No event when the state is already the requested one, for example when a trigger
            // reports a close the code already made.
            if (IsPopupOpen == isOpen)
            {
                return Task.CompletedTask;
            }
            // Set before the callback so the handler sees the new value.
            IsPopupOpen = isOpen;
            return IsPopupOpenChanged.InvokeAsync(isOpen);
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
        /// Identifies the <see cref="IsPopupOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyPropertyEx.Register<C1Popup, bool>(nameof(IsPopupOpen), false,
            null,
            delegate (C1Popup c, bool o, bool n) { },
            null, false);

        /// <summary>
        /// Receives the popup's open and close triggers from the browser.
        /// </summary>
        public class C1PopupReference
        {
            private readonly C1Popup _popup;

            internal C1PopupReference(C1Popup popup)
            {
                _popup = popup;
            }

            /// <summary>
            /// Called when a trigger opens (<c>true</c>) or closes (<c>false</c>) the popup.
            /// </summary>
            [JSInvokable]
            public Task OnTrigger(bool isOpen)
            {
                // Goes through the component's InvokeAsync so the change runs on the renderer's
                // dispatcher, not on the thread the browser call arrives on.
                return _popup.InvokeAsync(() => _popup.SetIsPopupOpenAsync(isOpen));
            }
        }
    }
}
