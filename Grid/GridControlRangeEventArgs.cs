/*
 * Event args that pair a grid cell range with cancellation; setting Cancel has effect only when
 * the args are constructed as cancellable.
 */
namespace C1.Blazor.Grid
{
    public class GridControlRangeEventArgs : CancelEventArgs
    {
        internal GridControlRangeEventArgs(bool cancellable, GridControlRange range) : base(cancellable)
        {
            CellRange = range;
        }

        /// <summary>
        /// Set once by the internal constructor and read-only to event handlers.
        /// </summary>
        public GridControlRange CellRange { get; private set; }
    }
}
