using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.Input
{
    /// <summary>
    /// Provides data for the <see cref="C1AutoCompleteTextBox.AutoComplete"/> event.
    /// </summary>
    public class TextBoxAutoCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Only deferrals taken before WaitDeferralsAsync is called are awaited.
        /// </summary>
        private readonly List<TextBoxAutoCompleteDeferral> _deferrals = new List<TextBoxAutoCompleteDeferral>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxAutoCompleteEventArgs"/> class.
        /// </summary>
        /// <param name="text">The text typed by the user.</param>
        public TextBoxAutoCompleteEventArgs(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets or sets the text typed by the user; a handler may change it (for example its case).
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the suggested continuation of <see cref="Text"/>; it is shown selected after the typed text.
        /// </summary>
        public string AutoComplete { get; set; }

        /// <summary>
        /// Tells the text box to wait until the returned deferral is completed before it reads <see cref="Text"/> and <see cref="AutoComplete"/>.
        /// </summary>
        /// <returns>A deferral to complete when the handler is done.</returns>
        public TextBoxAutoCompleteDeferral GetDeferral()
        {
            var deferral = new TextBoxAutoCompleteDeferral();
            _deferrals.Add(deferral);
            return deferral;
        }

        /// <summary>
        /// Returns a task completing when every deferral taken so far is completed.
        /// </summary>
        internal Task WaitDeferralsAsync()
        {
            // With no deferrals, Task.WhenAll of an empty sequence is already complete, so the box
            // reads the results at once.
            return Task.WhenAll(_deferrals.Select(d => d.Task));
        }
    }

    /// <summary>
    /// A deferral taken by an <see cref="C1AutoCompleteTextBox.AutoComplete"/> handler; complete (or dispose) it when the handler is done.
    /// </summary>
    public sealed class TextBoxAutoCompleteDeferral : IDisposable
    {
        /// <summary>
        /// With RunContinuationsAsynchronously, Complete does not run the text box's continuation
        /// inline inside the handler's call.
        /// </summary>
        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Task Task => _completion.Task;

        /// <summary>
        /// Tells the text box that the handler is done.
        /// </summary>
        public void Complete()
        {
            // TrySetResult lets Complete and Dispose both run, or run repeatedly, without
            // throwing.
            _completion.TrySetResult(true);
        }

        /// <summary>
        /// Completes the deferral.
        /// </summary>
        public void Dispose()
        {
            Complete();
        }
    }
}
