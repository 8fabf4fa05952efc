using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Reads and writes the text of the system clipboard through the browser.
    /// </summary>
    public static class ClipboardEx
    {
        /// <summary>
        /// Gets whether the clipboard holds text (<c>false</c> when the browser denies reading it).
        /// </summary>
        /// <param name="js">The JS runtime.</param>
        public static Task<bool> HasText(IJSRuntime js)
        {
            return js.SafeInvokeAsync<bool>("C1.Core.clipboardHasText");
        }

        /// <summary>
        /// Writes text to the clipboard.
        /// </summary>
        /// <param name="js">The JS runtime.</param>
        /// <param name="text">The text.</param>
        public static Task SetText(IJSRuntime js, string text)
        {
            // Browsers generally allow clipboard access only in a secure context and often only
            // after a user gesture, so call these from an event handler.
            return js.SafeInvokeVoidAsync("C1.Core.clipboardSetText", text);
        }

        /// <summary>
        /// Reads the text of the clipboard (empty when the browser denies reading it).
        /// </summary>
        /// <param name="js">The JS runtime.</param>
        public static async Task<string> GetText(IJSRuntime js)
        {
            // A null from the script call becomes an empty string, so callers always get a string
            // back.
            return await js.SafeInvokeAsync<string>("C1.Core.clipboardGetText") ?? "";
        }
    }
}
