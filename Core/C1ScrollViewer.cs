using System;
using System.Threading.Tasks;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A scrollable area around <see cref="ChildContent"/>. It reports the size of its viewport and its scroll offsets
    /// (<see cref="SizeChanged"/>, <see cref="ViewportChanged"/>), scrolls on request (<see cref="ChangeViewAsync"/>,
    /// <see cref="ScrollIntoViewAsync"/>) and passes the keys pressed inside it to <see cref="KeyDown"/> and <see cref="KeyUp"/>.
    /// </summary>
    /// <remarks>
    /// The key events carry a <c>KeyboardEventArgsEx</c>: its event phase tells whether the scroll viewer itself had the focus
    /// (target phase) or an element inside it (bubble phase), and its browser action names what the browser is about to do
    /// with the key ("copy", "cut", "paste", "selectAll"). The browser's own behaviour (scrolling) is prevented for the keys in
    /// <see cref="PreventDefaultBehaviorKeysList"/>.
    /// </remarks>
    [C1Control]
    public class C1ScrollViewer : C1View
    {
        /// <summary>
        /// Shared by every instance that keeps the default list; assign a new array rather than
        /// editing this one.
        /// </summary>
        private static readonly string[] DefaultPreventDefaultBehaviorKeys =
        {
            "ArrowUp", "ArrowDown", "ArrowLeft", "ArrowRight", "PageUp", "PageDown", "Home", "End", "Space"
        };

        private ElementReference _element;
        private DotNetObjectReference<C1ScrollViewerReference> _reference;
        private string[] _preventDefaultBehaviorKeysList = DefaultPreventDefaultBehaviorKeys;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ScrollViewer"/> class.
        /// </summary>
        public C1ScrollViewer()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the scrolled content.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets when the vertical scroll bar is shown.
        /// </summary>
        [Parameter]
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        /// <summary>
        /// Called when the viewport is resized (also once when the size is first known).
        /// </summary>
        [Parameter]
        public Action<C1ScrollViewerSizeChangedEventArgs> SizeChanged { get; set; }

        /// <summary>
        /// Called when the content is scrolled.
        /// </summary>
        [Parameter]
        public Action<C1ScrollViewerViewChangedEventArgs> ViewportChanged { get; set; }

        /// <summary>
        /// Called when a key is pressed inside the scroll viewer.
        /// </summary>
        [Parameter]
        public Action<KeyboardEventArgs> KeyDown { get; set; }

        /// <summary>
        /// Called when a key is released inside the scroll viewer.
        /// </summary>
        [Parameter]
        public Action<KeyboardEventArgs> KeyUp { get; set; }

        /// <summary>
        /// Gets or sets the keys (named as <see cref="KeyboardEx.GetKey"/> names them) whose browser behaviour is prevented;
        /// by default the arrow keys, PageUp, PageDown, Home, End and Space, which would scroll the viewer by themselves.
        /// </summary>
        public string[] PreventDefaultBehaviorKeysList
        {
            get
            {
                return _preventDefaultBehaviorKeysList;
            }
            set
            {
                // Null is stored as an empty array, so no key is prevented and the script always
                // gets an array.
                _preventDefaultBehaviorKeysList = value ?? Array.Empty<string>();
                // Before initialization the list goes out with initScrollViewer; after it, it is
                // sent at once; after disposal nothing is sent.
                if (IsInitialized && !IsDisposed)
                {
                    _ = Js.SafeInvokeVoidAsync("C1.Core.scrollViewerSetPreventKeys", _element, _preventDefaultBehaviorKeysList);
                }
            }
        }

        /// <summary>
        /// Gets whether the component runs on the server (every scroll is a round trip), not in the browser.
        /// </summary>
        public bool IsInServer => !OperatingSystem.IsBrowser();

        /// <summary>
        /// Gets the distance the content is scrolled to the left, in pixels.
        /// </summary>
        public double HorizontalOffset { get; private set; }

        /// <summary>
        /// Gets the distance the content is scrolled up, in pixels.
        /// </summary>
        public double VerticalOffset { get; private set; }

        /// <summary>
        /// Gets the width of the visible area, in pixels.
        /// </summary>
        public double ViewportWidth { get; private set; }

        /// <summary>
        /// Gets the height of the visible area, in pixels.
        /// </summary>
        public double ViewportHeight { get; private set; }

        /// <summary>
        /// Scrolls the content to the given offsets; a <c>null</c> offset keeps its axis where it is.
        /// </summary>
        /// <param name="horizontalOffset">The new horizontal offset, or <c>null</c>.</param>
        /// <param name="verticalOffset">The new vertical offset, or <c>null</c>.</param>
        public async Task ChangeViewAsync(double? horizontalOffset, double? verticalOffset)
        {
            // Waits so the element and its script state exist before scrolling.
            await AwaitInitialized();
            if (!IsDisposed)
            {
                // The properties take the values the browser reports back, not the requested
                // offsets.
                SetView(await Js.SafeInvokeAsync<double[]>("C1.Core.scrollViewerChangeView", _element, horizontalOffset, verticalOffset));
            }
        }

        /// <summary>
        /// Scrolls the least needed to show a rectangle of the content (in content coordinates).
        /// </summary>
        /// <param name="rect">The rectangle to show.</param>
        public async Task ScrollIntoViewAsync(C1Rect rect)
        {
            await AwaitInitialized();
            if (!IsDisposed)
            {
                SetView(await Js.SafeInvokeAsync<double[]>("C1.Core.scrollViewerScrollIntoView", _element, rect.Left, rect.Top, rect.Width, rect.Height));
            }
        }

        /// <inheritdoc />
        public override async Task<bool> FocusAsync()
        {
            await AwaitInitialized();
            return await FocusAsync(Js, _element, true);
        }

        /// <inheritdoc />
        protected override async Task InitializeAsync()
        {
            _reference = DotNetObjectReference.Create(new C1ScrollViewerReference(this));
            // The first offsets and size are taken here without raising SizeChanged or
            // ViewportChanged.
            SetView(await Js.InvokeAsync<double[]>("C1.Core.initScrollViewer", _element, _reference, _preventDefaultBehaviorKeysList));
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var style = new C1Style();
            style["overflow-x"] = "auto";
            style["overflow-y"] = GetOverflow(VerticalScrollBarVisibility);
            // Hides the focus outline the browser would draw once the tabindex makes the div
            // focusable.
            style["outline"] = "none";
            style.Merge(Style);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-scroll-viewer" : "c1-scroll-viewer " + Class);
            builder.AddAttribute(2, "style", style);
            // A div gets key events only when focusable, so key handlers add a tabindex too; with
            // no TabIndex, 0 puts it in the normal tab order.
            if (TabIndex.HasValue || KeyDown != null || KeyUp != null)
            {
                builder.AddAttribute(3, "tabindex", (TabIndex ?? 0).ToString());
            }
            builder.AddContent(4, ChildContent);
            builder.AddElementReferenceCapture(5, e => _element = e);
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Runs once, and only when initialization created the reference; the script call is
            // not awaited because Dispose is synchronous.
            if (!IsDisposed && disposing && _reference != null)
            {
                _ = Js.SafeInvokeVoidAsync("C1.Core.disposeScrollViewer", _element);
                _reference.Dispose();
                _reference = null;
            }
            base.Dispose(disposing);
        }

        private static string GetOverflow(ScrollBarVisibility visibility)
        {
            switch (visibility)
            {
                case ScrollBarVisibility.Visible:
                    return "scroll";
                // Both hide the bar; content can still be scrolled from code.
                case ScrollBarVisibility.Hidden:
                case ScrollBarVisibility.Disabled:
                    return "hidden";
                // Auto and any other value show the bar only when the content overflows.
                default:
                    return "auto";
            }
        }

        /// <summary>
        /// Takes the offsets and viewport size the browser reports: [left, top, width, height].
        /// </summary>
        private bool SetView(double[] view)
        {
            // A missing or short answer, as a failed call may give, leaves the offsets and size as
            // they were.
            if (view == null || view.Length < 4)
            {
                return false;
            }
            bool changed = HorizontalOffset != view[0] || VerticalOffset != view[1] || ViewportWidth != view[2] || ViewportHeight != view[3];
            HorizontalOffset = view[0];
            VerticalOffset = view[1];
            ViewportWidth = view[2];
            ViewportHeight = view[3];
            return changed;
        }

        internal void OnSizeChanged(double[] view)
        {
            SetView(view);
            // Raised after the properties are updated, so the handler reads the new values from
            // them; raised even when nothing changed.
            SizeChanged?.Invoke(new C1ScrollViewerSizeChangedEventArgs());
        }

        internal void OnViewChanged(double[] view)
        {
            SetView(view);
            ViewportChanged?.Invoke(new C1ScrollViewerViewChangedEventArgs());
        }

        internal void OnKey(bool down, KeyboardEventArgsEx e)
        {
            (down ? KeyDown : KeyUp)?.Invoke(e);
        }

        /// <summary>
        /// Receives the scroll viewer's browser events.
        /// </summary>
        public class C1ScrollViewerReference
        {
            private readonly C1ScrollViewer _scrollViewer;

            internal C1ScrollViewerReference(C1ScrollViewer scrollViewer)
            {
                _scrollViewer = scrollViewer;
            }

            /// <summary>
            /// Called when the viewport was resized, with [left, top, width, height].
            /// </summary>
            [JSInvokable]
            public Task OnSizeChanged(double[] view)
            {
                // Goes through the component's InvokeAsync so the update runs on the renderer's
                // dispatcher.
                return _scrollViewer.InvokeAsync(() => _scrollViewer.OnSizeChanged(view));
            }

            /// <summary>
            /// Called when the content was scrolled, with [left, top, width, height].
            /// </summary>
            [JSInvokable]
            public Task OnViewChanged(double[] view)
            {
                return _scrollViewer.InvokeAsync(() => _scrollViewer.OnViewChanged(view));
            }

            /// <summary>
            /// Called when a key is pressed (<paramref name="type"/> "keydown") or released ("keyup") inside the scroll viewer.
            /// </summary>
            [JSInvokable]
            public Task OnKey(string type, string key, string code, int location, bool repeat, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey, int eventPhase, string browserAction)
            {
                // eventPhase is the DOM phase number (2 at target, 3 bubbling), which fits in a
                // byte.
                var e = new KeyboardEventArgsEx
                {
                    Type = type,
                    Key = key,
                    Code = code,
                    Location = location,
                    Repeat = repeat,
                    CtrlKey = ctrlKey,
                    ShiftKey = shiftKey,
                    AltKey = altKey,
                    MetaKey = metaKey,
                    EventPhase = (byte)eventPhase,
                    BrowserAction = browserAction,
                };
                // Any type other than "keydown" goes to KeyUp.
                return _scrollViewer.InvokeAsync(() => _scrollViewer.OnKey(type == "keydown", e));
            }
        }
    }
}
