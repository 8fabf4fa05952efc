/*
 * Renders the calendar's decade view as a CSS grid of year cells. BuildRenderTree emits a
 * container div whose style comes from CreateBoundStyle and whose content is
 * CreateYearsSelectionFragment. That fragment takes the owning Calendar's year slots, drops any
 * outside the fixed grid bounds, and emits one Slot component per remaining year, with class and
 * style from CreateYearSlotStyle. Clicking an enabled cell switches the calendar to Year view and
 * navigates to that year.
 */
using System.Collections.Generic;
using System.Linq;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Calendar
{
    internal class CalendarYearsPanel : CalendarPanel
    {
        /// <summary>
        /// Bounds are zero-based and inclusive, so the grid is 4 columns by 3 rows, giving 12 year
        /// cells.
        /// </summary>
        private const int MaxColumn = 3;
        private const int MinColumn = 0;
        private const int MaxRow = 2;
        private const int MinRow = 0;

        /// <summary>
        /// Builds the internal component render tree.
        /// </summary>
        /// <param name="builder">The builder whose output is to receive the render tree.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", CreateBoundStyle());
            builder.AddAttribute(3, "class", "c1-calendar-year-panel");
            builder.AddContent(5, CreateYearsSelectionFragment);
            builder.CloseElement();
        }

        private void CreateYearsSelectionFragment(RenderTreeBuilder builder)
        {
            // Slots whose position falls outside the 4x3 grid are filtered out and never rendered,
            // rather than being placed in extra rows or columns.
            var slots = Calendar.GetYearSlots()
                .Where(i => i.Column >= CalendarYearsPanel.MinColumn && i.Column <= CalendarYearsPanel.MaxColumn)
                .Where(i => (i.Row >= CalendarYearsPanel.MinRow) && (i.Row <= CalendarYearsPanel.MaxRow))
                .ToList();

            foreach (CalendarYearSlotInfo slot in slots)
            {
                (C1Style slotStyle, string slotClass) = CreateYearSlotStyle(slot);
                builder.OpenComponent<Slot>(2);
                builder.AddAttribute(3, "Class", slotClass);
                builder.AddAttribute(4, "Style", slotStyle);
                builder.AddAttribute(7, "Content", Adapter.GetSlotContentRenderFragment(slot));
                // Disabled slots get a default callback, so clicks on them do nothing and never
                // reach OnYearPanelItem.
                builder.AddAttribute(8, "OnClick", slot.IsEnabled
                    ? EventCallback.Factory.Create<MouseEventArgs>(this, e => OnYearPanelItem(slot))
                    : default(EventCallback<MouseEventArgs>));
                builder.CloseComponent();
            }
        }

        private C1Style CreateBoundStyle()
        {
            // Track counts are the bound plus one, with equal shares: 4 columns of 100/4 = 25% and
            // 3 rows of 100/3 ≈ 33.33%.
            C1Style style = new C1Style
            {
                Display = C1StyleDisplay.Grid,
                GridTemplateColumns = $"repeat({CalendarYearsPanel.MaxColumn + 1}, {new C1StyleLength(100d / 4, C1StyleLengthUnit.Percent)})",
                GridTemplateRows = $"repeat({CalendarYearsPanel.MaxRow + 1}, {new C1StyleLength(100d/3, C1StyleLengthUnit.Percent)})",
                ["width"] = CalculatePanelWidth()
            };

            // The component's own Style is merged in after the grid defaults are set.
            style.Merge(Style);

            return style;
        }

        private (C1Style slotStyle, string slotClass) CreateYearSlotStyle(CalendarYearSlotInfo slot)
        {
            List<string> classList = new List<string>();
            // CSS grid lines are one-based, so zero-based slot positions shift by one: column 0,
            // row 2 becomes grid-column 1, grid-row 3.
            C1Style style = new C1Style()
            {
                GridColumn = slot.Column + 1,
                GridRow = slot.Row + 1,
            };

            // Only one base look applies, and disabled is checked first, so a disabled year
            // outside the decade gets the disabled style and class, not the adjacent ones.
            if (!slot.IsEnabled)
            {
                classList.Add("disabled-slot");
                style.Merge(Calendar.ActualDisabledYearStyle);
            }
            else if (!slot.IsInDecade)
            {
                classList.Add("adjacent-slot");
                style.Merge(Calendar.ActualAdjacentYearStyle);
            }
            else
            {
                style.Merge(Calendar.ActualYearStyle);
            }

            // Highlighting is layered on top of the base look, so a disabled highlighted slot
            // carries both classes, "disabled-slot selected-slot".
            if (slot.IsHighlighted)
            {
                classList.Add("selected-slot");
                style.Merge(Calendar.ActualSelectionStyle);
            }

            // With no class added, for example an enabled, in-decade, unhighlighted year, the
            // class string is empty.
            return (style, string.Join(' ', classList));
        }

        /// <summary>
        /// keepSlotContent is ignored; the whole panel is invalidated.
        /// </summary>
        public override void Refresh(bool keepSlotContent = false)
        {
            Invalidate();
        }

        private void OnYearPanelItem(CalendarYearSlotInfo slot)
        {
            // The view mode is switched before navigating, so GoToYear runs with the calendar
            // already in Year view.
            Calendar.ChangeViewMode(CalendarViewMode.Year);
            Calendar.GoToYear(slot.Year);
        }

    }
}
