using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.DateTimeEditors.Views
{
    /// <summary>
    /// The text box of a picker's header: it raises <see cref="FinishedTextChange"/> with the typed text when the user presses Enter
    /// or leaves the box after typing.
    /// </summary>
    public class DateTimeTextBox : C1TextBox
    {
        /// <summary>
        /// Set by typing and cleared on finishing, so leaving the box raises FinishedTextChange
        /// only if the user typed since the last Enter or blur.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Raised with the text when the user finished typing (Enter, or leaving the box after a change).
        /// </summary>
        [Parameter]
        public EventCallback<string> FinishedTextChange { get; set; }

        /// <summary>
        /// Gets or sets whether clicks in the box stop there.
        /// </summary>
        [Parameter]
        public bool StopOnClickPropagation { get; set; }

        internal override bool StopsClickPropagation => StopOnClickPropagation;

        /// <inheritdoc />
        protected override Task OnTextInputAsync(string text)
        {
            _isDirty = true;
            return base.OnTextInputAsync(text);
        }

        /// <inheritdoc />
        protected override async Task OnKeyDownAsync(KeyboardEventArgs e)
        {
            // Read-only boxes never finish on Enter. The event is raised before the base class
            // handles the key.
            if (e.Key == "Enter" && !IsReadOnly)
            {
                await FinishAsync();
            }
            await base.OnKeyDownAsync(e);
        }

        /// <inheritdoc />
        protected override async Task OnLostFocusAsync(FocusEventArgs e)
        {
            if (_isDirty)
            {
                await FinishAsync();
            }
            await base.OnLostFocusAsync(e);
        }

        private Task FinishAsync()
        {
            // Cleared before raising, so a blur right after Enter does not raise the event a
            // second time.
            _isDirty = false;
            // A null text is reported as an empty string.
            return FinishedTextChange.InvokeAsync(Text ?? "");
        }

        /// <summary>
        /// Fills the header's width by default.
        /// </summary>
        internal override C1Style GetInputStyle()
        {
            var style = base.GetInputStyle();
            // Keeps a width the caller already set. The min-width is always reset to 0 so the box
            // can shrink with the header.
            if (style["width"] == null)
            {
                style["width"] = "100%";
            }
            style["min-width"] = "0";
            return style;
        }
    }
}
