using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// The object the calendar's script (<c>C1.C1Calendar.initC1Calendar</c>) calls back on keyboard and focus events.
    /// For interop purposes. Do not use.
    /// </summary>
    public class C1CalendarReference
    {
        private readonly C1Calendar _calendar;

        /// <summary>
        /// DynamicDependency keeps the three callbacks from being trimmed away, because only the
        /// script calls them, by name.
        /// </summary>
        [DynamicDependency(nameof(OnKeyDown))]
        [DynamicDependency(nameof(OnKeyUp))]
        [DynamicDependency(nameof(OnFocusOut))]
        internal C1CalendarReference(C1Calendar calendar)
        {
            _calendar = calendar;
        }

        /// <summary>
        /// Called when a key is pressed in the calendar: the arrow keys move the highlighted day.
        /// </summary>
        [JSInvokable]
        public void OnKeyDown(string key, string code, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey)
        {
            // Key presses only move the highlight; selection is left to the key release in
            // OnKeyUp.
            _calendar.HandleSlotMoving(CreateArgs("keydown", key, code, ctrlKey, shiftKey, altKey, metaKey));
        }

        /// <summary>
        /// Called when a key is released in the calendar: the highlighted day is selected.
        /// </summary>
        [JSInvokable]
        public void OnKeyUp(string key, string code, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey)
        {
            _calendar.HandleSlotMoved(CreateArgs("keyup", key, code, ctrlKey, shiftKey, altKey, metaKey));
        }

        /// <summary>
        /// Called when the calendar loses the focus: the highlight is removed.
        /// </summary>
        [JSInvokable]
        public void OnFocusOut()
        {
            _calendar.HandleFocusOut();
        }

        /// <summary>
        /// Rebuilds Blazor's KeyboardEventArgs from the script's separate arguments, so the
        /// calendar treats these keys like component keyboard events.
        /// </summary>
        private static KeyboardEventArgs CreateArgs(string type, string key, string code, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey)
        {
            return new KeyboardEventArgs
            {
                Type = type,
                Key = key,
                Code = code,
                CtrlKey = ctrlKey,
                ShiftKey = shiftKey,
                AltKey = altKey,
                MetaKey = metaKey
            };
        }
    }
}
