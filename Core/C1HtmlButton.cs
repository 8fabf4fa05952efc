/*
 * Renders a styled HTML button and routes browser clicks back to the Click callback.
 * BuildRenderTree emits the button with its class, style, tabindex and disabled attributes, and
 * captures the element into ButtonReference. InitializeAsync wraps the component in a
 * C1HtmlButtonReference and passes it, with that element, to the "C1.Core.initC1HtmlButton" script
 * function. Script later calls OnButtonClickAsync, which builds MouseEventArgs and forwards them
 * to Click. Disposal releases the object reference only after a first render has completed.
 */
using System.Threading.Tasks;
using C1.CodeGeneration;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;

using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// HTML button component.
    /// </summary>
    /// <remarks>
    /// <para><see cref="C1HtmlButton" /> enhances HTML <c>button</c> element with the C1 styling and interface.</para>
    /// </remarks>
    /// <example>
    /// Add HTML button to page.
    /// <code>
    /// &lt;C1HtmlButton Class="btn btn-primary" OnClick="handlerClick"&gt;
    ///   &lt;i class="fa fa-circle"&gt;&lt;/i&gt; Button primary
    /// &lt;/C1HtmlButton&gt;
    /// </code>
    /// </example>
    [C1Control(CheckLicense = true)]
    public partial class C1HtmlButton : C1View
    {
        #region Object Model

        /// <summary>
        /// Holds the handle that script uses to call back into this component; it is released in
        /// FinalizeUI.
        /// </summary>
        private DotNetObjectReference<C1HtmlButtonReference> _componentRef;

        /// <summary>
        /// Reference to DOM object of button.
        /// </summary>
        private ElementReference ButtonReference;

        /// <summary>
        /// Gets or sets value indicates that button is disabled.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets content that need to be rendered.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Raised when user clicked on button.
        /// </summary>
        [Parameter]
        public EventCallback<MouseEventArgs> Click { get; set; }

        /// <inheritdoc />
        protected override async Task InitializeAsync()
        {
            // Script invokes OnButtonClickAsync on this object, which forwards to this button's
            // OnClickAsync.
            _componentRef = DotNetObjectReference.Create<C1HtmlButtonReference>(new C1HtmlButtonReference(this));
            await Js.InvokeAsync<string>("C1.Core.initC1HtmlButton", ButtonReference, _componentRef);
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "c1-content-part");

            // The constructor sets Class to "c1view", so the attribute is left out only if a
            // caller sets Class to null or whitespace.
            if (!string.IsNullOrWhiteSpace(Class))
            {
                builder.AddAttribute(2, "class", Class);
            }

            builder.AddAttribute(3, "style", Style);

            if (this.TabIndex.HasValue)
            {
                builder.AddAttribute(4, "tabindex", this.TabIndex.Value.ToString());
            }

            if (Disabled)
            {
                // HTML treats disabled as on whenever the attribute is present, so the attribute
                // is omitted entirely when Disabled is false.
                builder.AddAttribute(5, "disabled", true);
            }


            // Without an explicit type, a button inside a form would default to submit.
            builder.AddAttribute(6, "type", "button");

            builder.AddContent(7, ChildContent);
            // The captured element is what InitializeAsync hands to script and what FocusAsync
            // targets.
            builder.AddElementReferenceCapture(8, (e) =>
            {
                ButtonReference = e;
            });
            builder.CloseElement();


            // Sequence 20 keeps this component's frame apart from the button's frames 0–8.
            builder.OpenComponent<RenderSynchronizer>(20);
            builder.CloseComponent();
        }

        /// <summary>
        /// Only the four modifier flags are filled in by the caller; other MouseEventArgs fields
        /// keep their defaults.
        /// </summary>
        private Task OnClickAsync(MouseEventArgs e)
        {
            return Click.InvokeAsync(e);
        }
        
        #endregion

        #region Methods
        /// <inheritdoc />
        public override async Task<bool> FocusAsync()
        {
            // Waits for initialization so that ButtonReference has been captured before focusing.
            await AwaitInitialized();
            return await FocusAsync(Js, ButtonReference, true);
        }
        #endregion

        #region Initialization and Finalization
        /// <summary>
        /// Set on the first render and checked by Dispose, so _componentRef is disposed only once
        /// it could have been created.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Creates new instance.
        /// </summary>
        public C1HtmlButton() : base()
        {
            LicenseManager.Validate();

            InitializeModel();
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // Cleanup runs only when disposing is true and the component has rendered; the
                // flag is then cleared.
                if (disposing && IsUIInitialized)
                {
                    FinalizeUI();
                    IsUIInitialized = false;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeModel()
        {
            this.Class = "c1view";
        }

        private void FinalizeUI()
        {
            _componentRef.Dispose();
        }
        #endregion

        #region Styled properties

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

        #region C1HtmlButtonReference

        /// <summary>
        /// Provides reference between JS and C# code.
        /// </summary>
        public class C1HtmlButtonReference
        {
            private C1HtmlButton Button;

            /// <summary>
            /// Script is the only caller of OnButtonClickAsync, so this attribute keeps the method
            /// from being trimmed.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(nameof(OnButtonClickAsync))]
            internal C1HtmlButtonReference(C1HtmlButton button)
            {
                Button = button;
            }

            /// <summary>
            /// Called by script with the key modifier state of the click.
            /// </summary>
            [JSInvokable]
            public Task OnButtonClickAsync(bool ctrlKey, bool shiftKey, bool altKey, bool metaKey)
            {
                MouseEventArgs eventArgs = new MouseEventArgs() {
                    CtrlKey = ctrlKey,
                    ShiftKey = shiftKey,
                    AltKey = altKey,
                    MetaKey = metaKey
                };

                return Button.OnClickAsync(eventArgs);
            }
        }
        #endregion
    }
}
