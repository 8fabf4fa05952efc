using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Keyboard event arguments with browser action and event phase.
    /// </summary>
    internal class KeyboardEventArgsEx : KeyboardEventArgs
    {
        /// <summary>
        /// Gets or sets the browser action.
        /// </summary>
        /// <value>
        /// The browser action.
        /// </value>
        public string BrowserAction { get; set; }

        /// <summary>
        /// Gets or sets the event phase.
        /// </summary>
        /// <value>
        /// The event phase.
        /// </value>
        public byte EventPhase { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is target phase.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is target phase; otherwise, <c>false</c>.
        /// </value>
        public bool IsTargetPhase
        {
            get
            {
                // DOM eventPhase 2 is "at target". A value of 0 (none) makes all three phase
                // checks false.
                return EventPhase == 2;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is capture phase.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is capture phase; otherwise, <c>false</c>.
        /// </value>
        public bool IsCapturePhase
        {
            get
            {
                // DOM eventPhase 1 is the capturing phase.
                return EventPhase == 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bubble phase.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bubble phase; otherwise, <c>false</c>.
        /// </value>
        public bool IsBubblePhase
        {
            get
            {
                // DOM eventPhase 3 is the bubbling phase.
                return EventPhase == 3;
            }
        }        
    }

    /// <summary>
    /// Java script interop extensions.
    /// </summary>
    internal static class JSInteropEx
    {
        /// <summary>
        /// Invokes the object js method.
        /// </summary>
        /// <param name="js">The js.</param>
        /// <param name="complementId">The complement identifier.</param>
        /// <param name="elementReference">The element reference.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="args">The arguments.</param>
        public static async Task ComplementSafeInvokeVoidAsync(this IJSRuntime js, string complementId, ElementReference elementReference, string methodName, params object[] args)
        {
            try
            {
                // The element, complement id and method name always come first, ahead of the
                // caller's arguments, in the order "C1.Core.invokeMethod" reads them. Null args
                // counts as no extra arguments.
                var extendedArgs = (new object[] { elementReference, complementId, methodName })
                    .Concat(args ?? Array.Empty<object>())
                    .ToArray();
                // A lost circuit or a script error is swallowed. Any other exception, such as
                // cancellation, still reaches the caller.
                await js.InvokeVoidAsync("C1.Core.invokeMethod", extendedArgs);
            }
            catch (Exception ex)
            when (ex is JSDisconnectedException or JSException)
            {
            }
        }

        /// <summary>
        /// Safes the invoke.
        /// </summary>
        /// <param name="js">The js.</param>
        /// <param name="complementId">The complement identifier.</param>
        /// <param name="elementReference">The element reference.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        public static async Task<T> ComplementSafeInvokeAsync<T>(this IJSRuntime js, string complementId, ElementReference elementReference, string methodName, params object[] args)
        {
            try
            {
                var extendedArgs = (new object[] { elementReference, complementId, methodName })
                    .Concat(args ?? Array.Empty<object>())
                    .ToArray();
                // On a swallowed failure this returns default(T), so callers cannot tell a failure
                // from a real default result.
                return await js.InvokeAsync<T>("C1.Core.invokeMethod", extendedArgs);
            }
            catch (Exception ex)
            when (ex is JSDisconnectedException or JSException)
            {
                return default;
            }
        }

        /// <summary>
        /// Safes the invoke.
        /// </summary>
        /// <param name="js">The js.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="args">The arguments.</param>
        public static async Task SafeInvokeVoidAsync(this IJSRuntime js, string identifier, params object[] args)
        {
            try
            {
                // Unlike the complement overloads, args is passed on unchanged, with nothing
                // prepended.
                await js.InvokeVoidAsync(identifier, args);
            }
            catch (Exception ex)
            when (ex is JSDisconnectedException or JSException)
            {
            }
        }

        /// <summary>
        /// Safes the invoke.
        /// </summary>
        /// <param name="js">The js.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        public static async Task<T> SafeInvokeAsync<T>(this IJSRuntime js, string identifier, params object[] args)
        {
            try
            {
                // On a disconnect or script error this yields default(T) instead of throwing.
                return await js.InvokeAsync<T>(identifier, args);
            }
            catch (Exception ex)
            when (ex is JSDisconnectedException or JSException)
            {
                return default;
            }
        }
    }
}
