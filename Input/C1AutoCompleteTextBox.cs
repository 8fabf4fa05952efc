using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Input
{
    /// <summary>
    /// A text box that raises <see cref="AutoComplete"/> after each change of the text (once the user paused for <see cref="Delay"/>),
    /// and shows the suggestion the handlers return, selected, after the typed text.
    /// </summary>
    public class C1AutoCompleteTextBox : C1TextBox
    {
        private CancellationTokenSource _pending;
        private string _lastShownText = "";

        /// <summary>
        /// Raised after each change of the text. Handlers may take a deferral, change <see cref="TextBoxAutoCompleteEventArgs.Text"/>
        /// and set <see cref="TextBoxAutoCompleteEventArgs.AutoComplete"/> to the suggested continuation.
        /// </summary>
        [Parameter]
        public EventHandler<TextBoxAutoCompleteEventArgs> AutoComplete { get; set; }

        /// <summary>
        /// Gets or sets how long the user must pause typing before <see cref="AutoComplete"/> is raised.
        /// </summary>
        [Parameter]
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// Waits for <see cref="Delay"/> after the last change, raises <see cref="AutoComplete"/>, waits for the deferrals,
        /// then shows the text with the suggestion selected and raises <see cref="C1TextBox.TextChanged"/>.
        /// </summary>
        /// <param name="text">The text in the box.</param>
        protected override async Task OnTextInputAsync(string text)
        {
            // Cancelling the previous run means only the latest text raises AutoComplete and
            // updates the box.
            _pending?.Cancel();
            var pending = _pending = new CancellationTokenSource();
            // a deletion removes the suggested tail or typed letters; typing the next letter of the suggestion is no deletion
            bool isDeletion = text.Length <= (Text ?? "").Length && _lastShownText.StartsWith(text, StringComparison.Ordinal);
            _lastShownText = text;
            DisplayText = text;

            try
            {
                if (Delay > TimeSpan.Zero)
                {
                    // A newer input cancels this wait with TaskCanceledException, which ends the
                    // run silently below.
                    await Task.Delay(Delay, pending.Token);
                }

                var args = new TextBoxAutoCompleteEventArgs(text);
                AutoComplete?.Invoke(this, args);
                await args.WaitDeferralsAsync();
                // Handlers or deferrals may finish after newer input or disposal. Their stale
                // result is dropped.
                if (pending.IsCancellationRequested || IsDisposed)
                {
                    return;
                }

                string typed = args.Text ?? "";
                Text = typed;
                // No suggestion is offered after a deletion, or a backspace would bring it
                // straight back. For example, typed "ap" with suggestion "ple" shows "apple" with
                // characters 2 to 5 selected.
                if (!isDeletion && !string.IsNullOrEmpty(args.AutoComplete))
                {
                    _lastShownText = typed + args.AutoComplete;
                    DisplayText = _lastShownText;
                    Select(typed.Length, _lastShownText.Length);
                }
                else if (typed != text)
                {
                    _lastShownText = typed;
                    DisplayText = typed;
                }
                await TextChanged.InvokeAsync(typed);
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                _pending?.Cancel();
                _pending = null;
            }
            base.Dispose(disposing);
        }
    }
}
