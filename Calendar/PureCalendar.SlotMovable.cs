using System;
using Microsoft.AspNetCore.Components;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Represents a panel that renders days, months and years panels.
    /// </summary>
    internal partial class PureCalendar
    {
        internal DaySlotMovable CreateSlotMovable()
        {
            // A row has seven days, so up and down move a week and left and right move one day.
            return new DaySlotMovable(this)
            {
                MoveRightCount = 1,
                MoveDownCount = 7,
                MoveUpCount = -7,
                MoveLeftCount = -1
            };
        }
    }
}
