/*
 * Wraps C1CheckBox state and events in plain get, set and listener calls. AddCheckedListener
 * builds a chain: each call wraps the current IsCheckedChanged callback in a new one, so listeners
 * fire in the order they were added.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace C1.Blazor.Core
{
    internal static class CheckBoxEx
    {
        public static bool? GetIsChecked(this C1CheckBox checkBox)
        {
            return checkBox.IsChecked;
        }

        public static void SetIsChecked(this C1CheckBox checkBox, bool? isChecked)
        {
            checkBox.IsChecked = isChecked;
        }

        public static void SetIsThreeState(this C1CheckBox checkBox, bool isThreeState)
        {
            checkBox.IsThreeState = isThreeState;
        }

        public static void AddCheckedListener(this C1CheckBox checkBox, EventHandler handler)
        {
            // Captures the existing callback so earlier listeners still fire; assigning without it
            // would drop them.
            var previous = checkBox.IsCheckedChanged;
            checkBox.IsCheckedChanged = EventCallback.Factory.Create<bool?>(checkBox, async (bool? isChecked) =>
            {
                await previous.InvokeAsync(isChecked);
                // Runs only after the earlier callbacks finish, and receives empty EventArgs
                // rather than the new checked value.
                handler(checkBox, new EventArgs());
            });
        }

        public static void RemoveCheckedListener(this C1CheckBox checkBox, EventHandler handler)
        {
        }

        public static void SetForeground(this C1CheckBox checkBox, C1Color brush)
        {
        }
    }
}
