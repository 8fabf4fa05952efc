using C1.Blazor.Core;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Provides data for the PointerDown or PointerEnter event.
    /// </summary>
    public class GridControlInputEventArgs : GridControlRangeEventArgs
    {
        internal GridControlInputEventArgs(bool cancelable, GridControlRange range, C1InputEventArgs e) : base(cancelable, range)
        {
            Event = e;
        }

        public C1InputEventArgs Event { get; private set; }
    }

    /// <summary>
    /// Provides data for the <see cref="GridControl.CellTapped"/> and <see cref="GridControl.HeaderTapped"/>.
    /// </summary>
    public class GridControlTapEventArgs : GridControlInputEventArgs
    {
        internal GridControlTapEventArgs(bool cancelable, GridControlRange range, C1TappedEventArgs e) : base(cancelable, range, e)
        {
            // The base constructor stores the same instance in the hidden base Event, so both
            // typed views return one object.
            Event = e;
        }

        /// <summary>
        /// Hides the base Event only to expose the narrower tapped type. A base-typed reference
        /// still reads the base property.
        /// </summary>
        public new C1TappedEventArgs Event { get; private set; }
    }
}
