using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Moves the selected date between slots in response to keyboard navigation.
    /// </summary>
    public partial class SlotMove
    {
        private readonly PureCalendar _pureCalendar;

        internal SlotMove(PureCalendar pureCalendar)
        {
            _pureCalendar = pureCalendar;
        }

        // Read on use: the mover is created in PureCalendar.OnInitialized, before the calendar is assigned to the panel.
        private C1Calendar _calendar => _pureCalendar.Calendar;

        internal PureCalendar PureCalendar => _pureCalendar;

        /// <summary>
        /// The counters start at zero; nothing in this class changes them.
        /// </summary>
        internal int MoveRightCount { get; set; }

        internal int MoveLeftCount { get; set; }

        internal int MoveDownCount { get; set; }

        internal int MoveUpCount { get; set; }

        /// <summary>
        /// Virtual so a derived mover can change one direction; the base just forwards to the
        /// matching DoMove step.
        /// </summary>
        internal virtual void MoveDown()
        {
            DoMoveDown();
        }

        internal virtual void MoveUp()
        {
            DoMoveUp();
        }

        internal virtual void MoveLeft()
        {
            DoMoveLeft();
        }

        internal virtual void MoveRight()
        {
            DoMoveRight();
        }

        /// <summary>
        /// Completes a keyboard move when the key is released; returns the mover itself.
        /// </summary>
        internal virtual SlotMove Submit(KeyboardEventArgs args)
        {
            // The base mover holds no pending move, so a key release changes nothing and the same
            // mover is kept.
            return this;
        }

        /// <summary>
        /// Forgets a move in progress.
        /// </summary>
        internal virtual void Reset()
        {
        }
    }
}
