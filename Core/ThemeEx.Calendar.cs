/*
 * Adds the calendar's theme entries to ThemeEx. They cover the icons of the next, previous, today
 * and view expand and collapse buttons, three heights, and the background, text, hover, selection,
 * today and disabled colors. Each entry is a public instance field, so every ThemeEx instance has
 * its own set, and each is identified by its Name string. C1Calendar reaches an instance through
 * its Theme property.
 */
using C1.Blazor.Core;

namespace C1.Blazor.Core
{
    internal partial class ThemeEx
    {
        /// <summary>
        /// The icon entries carry only a name.
        /// </summary>
        public ThemeProperty CalendarNextButtonIcon = new ThemeProperty
        {
            Name = "calendar-next-button-icon"
        };

        public ThemeProperty CalendarPreviousButtonIcon = new ThemeProperty
        {
            Name = "calendar-previous-button-icon"
        };

        public ThemeProperty CalendarTodayButtonIcon = new ThemeProperty
        {
            Name = "calendar-today-button-icon"
        };

        public ThemeProperty CalendarDecreaseViewButtonIcon = new ThemeProperty
        {
            Name = "calendar-decrease-view-button-icon"
        };

        public ThemeProperty CalendarIncreaseViewButtonIcon = new ThemeProperty
        {
            Name = "calendar-increase-view-button-icon"
        };

        /// <summary>
        /// The three height entries are the only ones here that also set BaseColumns to 3 and
        /// BaseRows to 1.
        /// </summary>
        public ThemeProperty CalendarHeaderHeight = new ThemeProperty()
        {
            Name = "calendar-header-height",
            BaseColumns = 3,
            BaseRows = 1,
        };

        public ThemeProperty CalendarDayOfWeekHeight = new ThemeProperty()
        {
            Name = "calendar-day-of-week-height",
            BaseColumns = 3,
            BaseRows = 1,
        };

        public ThemeProperty CalendarOuterHeight = new ThemeProperty
        {
            Name = "calendar-outer-height",
            BaseColumns = 3,
            BaseRows = 1,
        };

        /// <summary>
        /// Like the icons, the color and border entries that follow set only a name: outer text,
        /// hover, background, header, selected and today colors, today border thickness and
        /// disabled text color.
        /// </summary>
        public ThemeProperty CalendarOuterTextColor = new ThemeProperty
        {
            Name = "calendar-outer-text-color",
        };

        public ThemeProperty CalendarHoverColor = new ThemeProperty
        {
            Name = "calendar-hover-color",
        };

        public ThemeProperty CalendarHoverTextColor = new ThemeProperty
        {
            Name = "calendar-hover-text-color",
        };

        public ThemeProperty CalendarBackgroundColor = new ThemeProperty
        {
            Name = "calendar-background-color",
        };

        public ThemeProperty CalendarHeaderBackgroundColor = new ThemeProperty
        {
            Name = "calendar-header-background-color",
        };

        public ThemeProperty CalendarHeaderTextColor = new ThemeProperty
        {
            Name = "calendar-header-text-color",
        };

        public ThemeProperty CalendarSelectedBackgroundColor = new ThemeProperty
        {
            Name = "calendar-selected-background-color",
        };

        public ThemeProperty CalendarSelectedTextColor = new ThemeProperty
        {
            Name = "calendar-selected-text-color",
        };

        public ThemeProperty CalendarTodayBackgroundColor = new ThemeProperty
        {
            Name = "calendar-today-background-color",
        };

        public ThemeProperty CalendarTodayTextColor = new ThemeProperty
        {
            Name = "calendar-today-text-color",
        };

        public ThemeProperty CalendarTodayBorderColor = new ThemeProperty
        {
            Name = "calendar-today-border-color",
        };

        public ThemeProperty CalendarTodayBorderThickness = new ThemeProperty
        {
            Name = "calendar-today-border-thickness",
        };

        public ThemeProperty CalendarDisabledTextColor = new ThemeProperty
        {
            Name = "calendar-disabled-text-color",
        };
    }
}
