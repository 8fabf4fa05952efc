/*
 * Wraps plain or async callbacks in small record objects that implement IHandleEvent. Blazor then
 * hands events to the record rather than to the owning component, so handling the event does not
 * trigger an automatic re-render. It also exposes the names of the touch, pointer, mouse and click
 * input events.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Core
{
    internal class EventUtil
    {
        /// <summary>
        /// The expression-bodied property builds a new array on each access, so a caller that
        /// changes the array does not affect any other caller.
        /// </summary>
        public static string[] HtmlElementInputEvents =>
        [
            "ontouchstart",
            "ontouchmove",
            "ontouchend",
            "onpointerdown",
            "onpointermove",
            "onpointerup",
            "onmousedown",
            "onmousemove",
            "onmouseup",
            "onclick",
        ];

        /// <summary>
        /// The returned delegate targets the record instance. Blazor then calls the record's
        /// HandleEventAsync instead of the component's, and the component does not call
        /// StateHasChanged afterwards.
        /// </summary>
        public static Action AsNonRenderingEventHandler(Action callback)
            => new SyncReceiver(callback).Invoke;

        public static Action<TValue> AsNonRenderingEventHandler<TValue>(Action<TValue> callback)
            => new SyncReceiver<TValue>(callback).Invoke;

        public static Func<Task> AsNonRenderingEventHandler(Func<Task> callback)
            => new AsyncReceiver(callback).Invoke;

        public static Func<TValue, Task> AsNonRenderingEventHandler<TValue>(Func<TValue, Task> callback)
            => new AsyncReceiver<TValue>(callback).Invoke;

        private record SyncReceiver(Action callback): ReceiverBase
        {
            public void Invoke()
                => callback();
        }

        private record SyncReceiver<T>(Action<T> callback): ReceiverBase
        {
            public void Invoke(T arg)
                => callback(arg);
        }

        private record AsyncReceiver(Func<Task> callback): ReceiverBase
        {
            public Task Invoke()
                => callback();
        }

        private record AsyncReceiver<T>(Func<T, Task> callback): ReceiverBase
        {
            public Task Invoke(T arg)
                => callback(arg);
        }

        private record ReceiverBase: IHandleEvent
        {
            // Caller takes care of handling the EventCallback task asynchrony, so this simply invokes it synchronously.
            // That way, the caller doesn't know whether the callback is asynchronous or synchronous, so it can't render
            // until it's done.
            public Task HandleEventAsync(EventCallbackWorkItem item, object arg)
                => item.InvokeAsync(arg);
        }
    }
}
