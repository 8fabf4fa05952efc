using System;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Represents a panel that renders days, months and years panels.
    /// </summary>
    public partial class PureCalendar : View, IDisposable
    {
        internal override SlotMove CreateSlotMovable()
        {
            return new SlotMove(this)
            {
                MoveRightCount = 7,
                MoveDownCount = 7,
                MoveUpCount = -7,
                MoveLeftCount = -7
            };
        }
        private bool IsInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PureCalendar"/> class.
        /// </summary>
        public PureCalendar()
        {
            InitializeModel();
        }

        /// <summary>
        /// Initializes and sets default values for the control and its values.
        /// </summary>
        private void InitializeModel()
        {
            SlotMovable = CreateSlotMovable();
        }

        /// <summary>
        /// Gets the <see cref="C1Calendar"/> to which the panel belongs.
        /// </summary>
        public C1Calendar Calendar { get; internal set; }
    }
}
