/*
 * Adds stopPropagation settings for several event names in a single call.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Render tree builder extensions.
    /// </summary>
    internal static class RenderTreeBuilderExtensions
    {
        /// <summary>
        /// Each name gets the same stopPropagation value under the same sequence number. For
        /// example, passing HtmlElementInputEvents adds ten attributes.
        /// </summary>
        public static void AddEventStopPropagationAttributes(
            this RenderTreeBuilder builder, int sequence, string[] events, bool value)
        {
            for (int i = 0; i < events.Length; i++)
            {
                builder.AddEventStopPropagationAttribute(sequence, events[i], value);
            }
        }
    }
}
