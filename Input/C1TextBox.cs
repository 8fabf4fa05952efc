using System.Threading.Tasks;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Input
{
    /// <summary>
    /// A single-line text input with a two-way <see cref="Text"/>, a placeholder and a read-only mode.
    /// </summary>
    public class C1TextBox : C1View
    {
        /// <summary>
        /// This is the text actually rendered. It can differ from Text while a suggestion is shown,
        /// and every change to Text resets it to the new Text.
        /// </summary>
        private string _displayText;
        /// <summary>
        /// A requested selection is held here until the input element has rendered and can be
        /// selected.
        /// </summary>
        private (int Start, int End)? _pendingSelection;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TextBox"/> class.
        /// </summary>
        public C1TextBox()
        {
            // This runs for every instance, including derived boxes.
            LicenseManager.Validate();
        }

        #region Parameters

        /// <summary>
        /// Gets or sets the text of the box. The user's typing updates it and raises <see cref="TextChanged"/>.
        /// </summary>
        [Parameter]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Raised with the new text each time the user changes the text.
        /// </summary>
        [Parameter]
        public EventCallback<string> TextChanged { get; set; }

        /// <summary>
        /// Gets or sets the text shown while the box is empty.
        /// </summary>
        [Parameter]
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user can only read and select the text.
        /// </summary>
        [Parameter]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the box accepts the user's input and the focus.
        /// </summary>
        [Parameter]
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Raised when a key is pressed in the box.
        /// </summary>
        [Parameter]
        public EventCallback<KeyboardEventArgs> KeyDown { get; set; }

        /// <summary>
        /// Raised when a key is released in the box.
        /// </summary>
        [Parameter]
        public EventCallback<KeyboardEventArgs> KeyUp { get; set; }

        /// <summary>
        /// Raised when the box gets the focus.
        /// </summary>
        [Parameter]
        public EventCallback<FocusEventArgs> GotFocus { get; set; }

        /// <summary>
        /// Raised when the box loses the focus.
        /// </summary>
        [Parameter]
        public EventCallback<FocusEventArgs> LostFocus { get; set; }

        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyPropertyEx.Register<C1TextBox, string>(nameof(Text), null,
            null,
            delegate (C1TextBox c, string o, string n) { c._displayText = n; },
            null, false);

        /// <summary>
        /// Identifies the <see cref="Placeholder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyPropertyEx.Register<C1TextBox, string>(nameof(Placeholder), null,
            null,
            delegate (C1TextBox c, string o, string n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyPropertyEx.Register<C1TextBox, bool>(nameof(IsReadOnly), false,
            null,
            delegate (C1TextBox c, bool o, bool n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyPropertyEx.Register<C1TextBox, bool>(nameof(IsEnabled), true,
            null,
            delegate (C1TextBox c, bool o, bool n) { },
            null, false);

        #endregion

        /// <summary>
        /// Gets the input element of the box.
        /// </summary>
        protected ElementReference InputElement { get; private set; }

        /// <summary>
        /// Gets or sets the text shown in the box; it differs from <see cref="Text"/> while a suggestion is shown.
        /// </summary>
        internal string DisplayText
        {
            get { return _displayText; }
            // Unlike the Text change callback, this setter also requests a render.
            set { _displayText = value; Invalidate(); }
        }

        /// <summary>
        /// Gets whether clicks in the box stop at the box.
        /// </summary>
        internal virtual bool StopsClickPropagation => false;

        #region Methods

        /// <summary>
        /// Selects the whole text of the box.
        /// </summary>
        public void SelectAll()
        {
            // -1 as the end means the end of the text, whatever its length.
            Select(0, -1);
        }

        /// <summary>
        /// Selects the characters from <paramref name="start"/> to <paramref name="end"/> (-1: the end of the text) after the next render.
        /// </summary>
        internal void Select(int start, int end)
        {
            _pendingSelection = (start, end);
            // Before initialization the selection stays pending and is applied after the first
            // render.
            if (IsInitialized)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Shows <paramref name="text"/> in the box without raising <see cref="TextChanged"/>.
        /// </summary>
        /// <param name="text">The new text.</param>
        public void SetText(string text)
        {
            // Neither assignment raises TextChanged, so a parent bound to Text is not told about
            // this change.
            _displayText = text;
            Text = text;
            Invalidate();
        }

        /// <inheritdoc />
        public override async Task<bool> FocusAsync()
        {
            // InputElement is captured only by a render, so focusing waits for initialization.
            await AwaitInitialized();
            return await FocusAsync(Js, InputElement, false);
        }

        /// <summary>
        /// Called when the user changed the text; sets <see cref="Text"/> and raises <see cref="TextChanged"/>.
        /// </summary>
        /// <param name="text">The text in the box.</param>
        protected virtual Task OnTextInputAsync(string text)
        {
            // Text is set before the callback so handlers read the new text.
            Text = text;
            return TextChanged.InvokeAsync(text);
        }

        /// <summary>
        /// Called when a key is pressed in the box; raises <see cref="KeyDown"/>.
        /// </summary>
        protected virtual Task OnKeyDownAsync(KeyboardEventArgs e)
        {
            return KeyDown.InvokeAsync(e);
        }

        /// <summary>
        /// Called when the box loses the focus; raises <see cref="LostFocus"/>.
        /// </summary>
        protected virtual Task OnLostFocusAsync(FocusEventArgs e)
        {
            return LostFocus.InvokeAsync(e);
        }

        /// <summary>
        /// Gets the style of the input element: the defaults, then <see cref="C1View.Style"/>.
        /// </summary>
        internal virtual C1Style GetInputStyle()
        {
            // The defaults come first and Style is merged over them, so user style entries
            // override the defaults.
            C1Style style = "box-sizing:border-box; font:inherit; padding:4px 6px; border-width:1px; border-style:solid; border-color:#ccc; border-radius:4px;";
            style.Merge(Style);
            return style;
        }

        #endregion

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "class", string.IsNullOrEmpty(Class) ? "c1-textbox" : "c1-textbox " + Class);
            builder.AddAttribute(3, "style", GetInputStyle().ToString());
            // Null text renders as an empty value, not as a missing attribute.
            builder.AddAttribute(4, "value", _displayText ?? "");
            if (!string.IsNullOrEmpty(Placeholder))
            {
                builder.AddAttribute(5, "placeholder", Placeholder);
            }
            // Blazor omits boolean attributes whose value is false, so readonly and disabled
            // appear only when true.
            builder.AddAttribute(6, "readonly", IsReadOnly);
            builder.AddAttribute(7, "disabled", !IsEnabled);
            if (TabIndex.HasValue)
            {
                builder.AddAttribute(8, "tabindex", TabIndex.Value);
            }
            builder.AddAttribute(9, "autocomplete", "off");
            // A null value from the browser is passed on as an empty string.
            builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnTextInputAsync(e.Value as string ?? "")));
            builder.SetUpdatesAttributeName("value"); // the typed text is the rendered value: no stale echo overwrites fast typing
            builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync));
            builder.AddAttribute(12, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => KeyUp.InvokeAsync(e)));
            builder.AddAttribute(13, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, e => GotFocus.InvokeAsync(e)));
            builder.AddAttribute(14, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnLostFocusAsync));
            // Derived boxes decide through StopsClickPropagation whether clicks reach the elements
            // around the box.
            builder.AddEventStopPropagationAttribute(15, "onclick", StopsClickPropagation);
            // The reference is recaptured on every render, so InputElement always refers to the
            // current element.
            builder.AddElementReferenceCapture(16, e => InputElement = e);
            builder.CloseElement();
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The pending selection is cleared before the awaited call, so a render during the
            // await does not apply it twice.
            if (_pendingSelection.HasValue)
            {
                var (start, end) = _pendingSelection.Value;
                _pendingSelection = null;
                await Js.SafeInvokeVoidAsync("C1.Input.select", InputElement, start, end);
            }
        }
    }
}
