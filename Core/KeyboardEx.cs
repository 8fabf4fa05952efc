using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Helpers for keyboard and mouse event arguments.
    /// </summary>
    public static class KeyboardEx
    {
        /// <summary>
        /// Gets the name of the pressed key, independent of the keyboard layout: the physical key code
        /// ("KeyA", "Digit1", "Enter", "ArrowUp", "F2" ...), with the numeric keypad's "NumpadAdd", "NumpadSubtract"
        /// and "NumpadEnter" named "Add", "Subtract" and "Enter". When the event carries no code, the name is made from the key value.
        /// </summary>
        /// <param name="e">The keyboard event.</param>
        /// <returns>The key name.</returns>
        public static string GetKey(this KeyboardEventArgs e)
        {
            string code = e.Code;
            // An empty Code falls back to the key value, so a usable name is still returned when
            // the event carries no physical key code.
            if (string.IsNullOrEmpty(code))
            {
                return GetKeyFromValue(e.Key);
            }
            switch (code)
            {
                // Keypad plus, minus and Enter get the same names the value-based fallback gives,
                // so each key has one name whichever path is taken.
                case "NumpadAdd":
                    return "Add";
                case "NumpadSubtract":
                    return "Subtract";
                case "NumpadEnter":
                    return "Enter";
                default:
                    return code;
            }
        }

        private static string GetKeyFromValue(string key)
        {
            // A null or empty key is returned as is, so GetKey can return null or "".
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            if (key.Length == 1)
            {
                char c = key[0];
                // Upper-casing makes "a" and "A" both give "KeyA", matching the physical code
                // names.
                if (char.IsLetter(c))
                {
                    return "Key" + char.ToUpperInvariant(c);
                }
                if (char.IsDigit(c))
                {
                    return "Digit" + c;
                }
                // '+' and '-' map to the keypad code names, so "+" and NumpadAdd both give "Add".
                switch (c)
                {
                    case ' ':
                        return "Space";
                    case '+':
                        return "Add";
                    case '-':
                        return "Subtract";
                }
            }
            switch (key)
            {
                // Short key values are turned into the code names, so comparisons against the Key
                // constants still match.
                case "Esc":
                    return "Escape";
                case "Del":
                    return "Delete";
                case "Up":
                case "Down":
                case "Left":
                case "Right":
                    // "Up" becomes "ArrowUp", equal to Key.ArrowUp.
                    return "Arrow" + key;
                default:
                    return key;
            }
        }

        /// <summary>
        /// Gets whether the Shift key is pressed.
        /// </summary>
        public static bool IsShiftPressed(this KeyboardEventArgs e)
        {
            return e.ShiftKey;
        }

        /// <summary>
        /// Gets whether the Ctrl key is pressed.
        /// </summary>
        public static bool IsCtrlPressed(this KeyboardEventArgs e)
        {
            return e.CtrlKey;
        }

        /// <summary>
        /// Gets whether the Alt key is pressed.
        /// </summary>
        public static bool IsAltPressed(this KeyboardEventArgs e)
        {
            return e.AltKey;
        }

        /// <summary>
        /// Gets whether the Command (Meta) key is pressed.
        /// </summary>
        public static bool IsCommandPressed(this KeyboardEventArgs e)
        {
            return e.MetaKey;
        }

        /// <summary>
        /// Gets whether the Shift key was pressed during a mouse event.
        /// </summary>
        public static bool IsMouseShiftPressed(this MouseEventArgs e)
        {
            return e.ShiftKey;
        }

        /// <summary>
        /// Gets whether the Ctrl key was pressed during a mouse event.
        /// </summary>
        public static bool IsMouseCtrlPressed(this MouseEventArgs e)
        {
            return e.CtrlKey;
        }
    }
}
