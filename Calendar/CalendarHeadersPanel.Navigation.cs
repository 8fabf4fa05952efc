/*
 * Keyboard handling for the calendar header: arrow keys change the linked calendar's display date
 * and leave the selection untouched. The constructor runs InitializeModel, which sets nothing.
 * IsVerticalOrientation reports the calendar's orientation and is false while no calendar is
 * linked.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Represents the panel that renders headers.
    /// </summary>
    internal partial class CalendarHeadersPanel
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarHeadersPanel"/> class.
        /// </summary>
        public CalendarHeadersPanel()
        {
            InitializeModel();
        }
        #endregion

        #region Properties  
        private void OnCalendarChanged() => Refresh();
        #endregion

        #region Methods
        /// <summary>
        /// Initializes and sets default values for the control and its values.
        /// </summary>
        private void InitializeModel()
        {
        }

        /// <summary>
        /// Handles keyboard navigation of the displayed date.
        /// </summary>
        /// <param name="args">An object with clicked keys.</param>
        internal void HandleMoving(KeyboardEventArgs args)
        {
            var key = args.GetKey();
            var date = Calendar.ActualDisplayDate;
            // Shift steps one month at a time, Down and Right forward, Up and Left back. It stops
            // at the first date whose date part lies within MinDate and MaxDate, or when a limit
            // is reached: December for Down, January for Up, and the MaxDate or MinDate month for
            // Right or Left. Example: display 15 May with MinDate 20 August and Shift+Down tries
            // 15 June, July and August, then shows 15 September.
            if (args.IsShiftPressed())
            {
                while (true)
                {
                    if (key == Key.ArrowDown)
                    {
                        if (date.Month == 12)
                        {
                            break;
                        }
                        date = date.AddMonths(1);
                    }
                    else if (key == Key.ArrowUp)
                    {
                        if (date.Month == 1)
                        {
                            break;
                        }
                        date = date.AddMonths(-1);
                    }
                    else if (key == Key.ArrowLeft)
                    {
                        if (date.GetFirstDayOfMonth() <= Calendar.ActualMinDate.GetFirstDayOfMonth())
                        {
                            break;
                        }
                        date = date.AddMonths(-1);
                    }
                    else if (key == Key.ArrowRight)
                    {
                        if (date.GetFirstDayOfMonth() >= Calendar.ActualMaxDate.GetFirstDayOfMonth())
                        {
                            break;
                        }
                        date = date.AddMonths(1);
                    }
                    else
                    {
                        break;
                    }
                    // Only the first in-range month is applied; hitting a limit first leaves
                    // DisplayDate unchanged.
                    if (date.Date >= Calendar.ActualMinDate.Date && date.Date <= Calendar.ActualMaxDate.Date)
                    {
                        Calendar.DisplayDate = date;
                        break;
                    }
                }
            }
            else
            {
                // Without Shift, Down and Up jump straight to December and January of the
                // displayed year, and Left and Right move one period through GoBack and GoForward.
                if (key == Key.ArrowDown)
                {
                    Calendar.GoToMonth(12);
                }
                else if (key == Key.ArrowUp)
                {
                    Calendar.GoToMonth(1);
                }
                else if (key == Key.ArrowLeft)
                {
                    Calendar.GoBack();
                }
                else if (key == Key.ArrowRight)
                {
                    Calendar.GoForward();
                }
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the calendar is in vertical orientation.
        /// </summary>
        internal bool IsVerticalOrientation
        {
            get
            {
                return Calendar != null && Calendar.Orientation == CalendarOrientation.Vertical;
            }
        }
        #endregion
    }
}
