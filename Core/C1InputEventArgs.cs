using System;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Core
{
    /// <summary>
    /// The kind of device of a pointer event.
    /// </summary>
    public enum C1PointerDeviceType
    {
        /// <summary>
        /// A mouse.
        /// </summary>
        Mouse,

        /// <summary>
        /// A pen.
        /// </summary>
        Pen,

        /// <summary>
        /// A touch screen.
        /// </summary>
        Touch
    }

    /// <summary>
    /// Provides data for pointer input: device, modifier keys, and whether the event was handled or cancelled.
    /// </summary>
    public class C1InputEventArgs : EventArgs
    {
        /// <summary>
        /// Creates empty input event arguments.
        /// </summary>
        public C1InputEventArgs()
        {
        }

        /// <summary>
        /// Creates a copy of other input event arguments.
        /// </summary>
        /// <param name="e">The arguments to copy.</param>
        public C1InputEventArgs(C1InputEventArgs e)
        {
            // Only the base properties are copied. A C1TappedEventArgs passed here loses
            // IsRightTapped.
            Handled = e.Handled;
            Cancel = e.Cancel;
            PointerDeviceType = e.PointerDeviceType;
            IsCtrlPressed = e.IsCtrlPressed;
            IsShiftPressed = e.IsShiftPressed;
            IsCommandPressed = e.IsCommandPressed;
            IsBarrelButtonDown = e.IsBarrelButtonDown;
        }

        /// <summary>
        /// Creates input event arguments from a browser mouse (or pointer) event.
        /// </summary>
        /// <param name="e">The browser event.</param>
        public C1InputEventArgs(MouseEventArgs e)
        {
            // Mouse is the default for a plain MouseEventArgs and for any pointer type other than
            // "pen" and "touch".
            PointerDeviceType = C1PointerDeviceType.Mouse;
            if (e is PointerEventArgs pe)
            {
                if (pe.PointerType == "pen")
                {
                    PointerDeviceType = C1PointerDeviceType.Pen;
                    // Buttons is a bitmask of the buttons held down. Bit 2 is the secondary
                    // button, which for a pen is the barrel button.
                    IsBarrelButtonDown = (pe.Buttons & 2) != 0;
                }
                else if (pe.PointerType == "touch")
                {
                    PointerDeviceType = C1PointerDeviceType.Touch;
                }
            }
            // Modifier keys are taken for every device. Command is read from MetaKey.
            IsCtrlPressed = e.CtrlKey;
            IsShiftPressed = e.ShiftKey;
            IsCommandPressed = e.MetaKey;
        }

        /// <summary>
        /// Gets or sets whether the event was handled.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Gets or sets whether the default action is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the kind of device.
        /// </summary>
        public C1PointerDeviceType PointerDeviceType { get; }

        /// <summary>
        /// Gets whether the Ctrl key was pressed.
        /// </summary>
        public bool IsCtrlPressed { get; }

        /// <summary>
        /// Gets whether the Shift key was pressed.
        /// </summary>
        public bool IsShiftPressed { get; }

        /// <summary>
        /// Gets whether the Command (Meta) key was pressed.
        /// </summary>
        public bool IsCommandPressed { get; }

        /// <summary>
        /// Gets whether the barrel button of a pen was down.
        /// </summary>
        public bool IsBarrelButtonDown { get; }
    }

    /// <summary>
    /// Provides data for a tap (click) or right tap.
    /// </summary>
    public class C1TappedEventArgs : C1InputEventArgs
    {
        /// <summary>
        /// Creates empty tap event arguments.
        /// </summary>
        public C1TappedEventArgs()
        {
        }

        /// <summary>
        /// Creates tap event arguments from a browser mouse (or pointer) event; the secondary button makes a right tap.
        /// </summary>
        /// <param name="e">The browser event.</param>
        public C1TappedEventArgs(MouseEventArgs e) : base(e)
        {
            // Button is the single button that changed (0 main, 1 auxiliary, 2 secondary), unlike
            // the Buttons bitmask, so only the secondary button makes a right tap.
            IsRightTapped = e.Button == 2;
        }

        /// <summary>
        /// Gets whether the tap was made with the secondary button.
        /// </summary>
        public bool IsRightTapped { get; }
    }
}
