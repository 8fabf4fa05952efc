using Microsoft.AspNetCore.Components;
using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// The icons shared by the <see cref="C1Calendar"/> and the controls that host one.
    /// </summary>
    public interface ICalendarIconCustomization
    {
        /// <summary>
        /// Gets or sets the icon of the button that shows the next month, year or decade.
        /// </summary>
        RenderFragment<C1Style> NextIconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the icon of the button that shows the previous month, year or decade.
        /// </summary>
        RenderFragment<C1Style> PrevIconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the icon of the button that shows today.
        /// </summary>
        RenderFragment<C1Style> TodayIconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the icon that switches to the year view.
        /// </summary>
        RenderFragment<C1Style> ExpandViewIconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the icon that switches back to the month view.
        /// </summary>
        RenderFragment<C1Style> CollapseViewIconTemplate { get; set; }
    }
}
