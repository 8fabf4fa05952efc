/*
 * Renders one or more month grids of day slots and keeps each month's days panel reachable for
 * targeted redraws. BuildRenderTree fetches all day slots from the Calendar and groups them by
 * main row and column into SlotGrouping items. Each item is keyed by column for horizontal layouts
 * and by row for vertical ones. When more than one month is shown, the grid is wrapped in a div
 * that scrolls along the layout axis. RenderCalendarsContent lays out each group with an optional
 * month title, a days-of-week panel and a CalendarDaysPanel, whose reference it stores by group
 * key. RefreshMove uses those stored panels to redraw just the old and new dates. The date queries
 * read slots cached by the last render.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using C1.Blazor.Core;


namespace C1.Blazor.Calendar
{
    internal partial class PureCalendar : CalendarPanel
    {
        /// <summary>
        /// Maps a group key (main column or main row, matching SlotGrouping.Key) to the
        /// CalendarDaysPanel last rendered for it. It is filled by reference capture and read by
        /// RefreshMove.
        /// </summary>
        private readonly IDictionary<int, CalendarDaysPanel> _calendarDaysPanelCacheMap = new ConcurrentDictionary<int, CalendarDaysPanel>();
        private double CalendarInternalVerticalGap = 10;
        private double CalendarInternalHorizontalGap = 15;

        /// <summary>
        /// Rebuilt on every BuildRenderTree call and null until the first render, so IsDisabled,
        /// FirstDate, LastDate and TryGetSlotInfo need a render to have run.
        /// </summary>
        private IList<CalendarDaySlotInfo> _daySlotInfos;
        private IList<SlotGrouping> _slotGroupings;

        /// <summary>
        /// Compared against slot dates by IsVisitedSlot.
        /// </summary>
        internal DateTime? VisitDate { get; set; }

        internal DaySlotMovable SlotMovable { get; set; }

        protected override void OnInitialized()
        {
            // SlotMovable is created before base initialization runs.
            this.SlotMovable = CreateSlotMovable();
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            _daySlotInfos = Calendar.GetDaysSlots().ToList();

            // Groups share a main row and column. Key then keeps only the axis that varies with
            // the orientation: three horizontal months at MainColumn 0, 1 and 2 get keys 0, 1 and
            // 2.
            _slotGroupings = _daySlotInfos
                .GroupBy(s => new { s.MainRow, s.MainColumn })
                .Select(g => new SlotGrouping { Key = (Calendar.Orientation == CalendarOrientation.Horizontal) ? g.Key.MainColumn : g.Key.MainRow, DaySlotInfos = g.ToList() })
                .ToList();

            // With several months the wrapper scrolls only along the orientation's axis and hides
            // overflow on the other.
            if (Calendar.ActualMonthCount > 1)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "multi-month-wrapper");
                if (Calendar?.Orientation == CalendarOrientation.Horizontal)
                {
                    builder.AddAttribute(2, "style", new C1Style()
                    {
                        ["overflow-x"] = "auto",
                        ["overflow-y"] = "hidden",
                        Width = C1StyleLength.FitParent
                    });
                }
                else if (Calendar?.Orientation == CalendarOrientation.Vertical)
                {
                    builder.AddAttribute(2, "style", new C1Style()
                    {
                        ["overflow-x"] = "hidden",
                        ["overflow-y"] = "auto",
                        Width = C1StyleLength.FitParent
                    });
                }
                builder.AddContent(4, RenderCalendars());
                builder.CloseElement();
                // Returning here keeps the multi-month path from also reaching the unwrapped
                // content below.
                return;
            }

            builder.AddContent(5, RenderCalendars());
        }

        private RenderFragment RenderCalendars()
        {
            return new RenderFragment(RenderCalendarsContent);
        }

        private void RenderCalendarsContent(RenderTreeBuilder builder)
        {
            // wrapper
            builder.OpenElement(1, "div");

            C1Style wrapperStyle = new C1Style
            {
                Display = C1StyleDisplay.Grid
            };

            // Vertical layout stacks groups as equal rows; 3 groups give 3 rows of 33.33% each.
            // MinHeight keeps the wrapper from shrinking below the computed total.
            if (Calendar.Orientation == CalendarOrientation.Vertical)
            {
                double wrapperHeight = CalculateWrapperHeight();
                wrapperStyle.Merge(new C1Style
                {
                    GridTemplateRows = $"repeat({_slotGroupings.Count}, {new C1StyleLength(100.0 / _slotGroupings.Count, C1StyleLengthUnit.Percent)})",
                    Width = C1StyleLength.FitParent,
                    Height = C1StyleLength.FitParent,
                    MinHeight = wrapperHeight
                });
            }
            else if (Calendar.Orientation == CalendarOrientation.Horizontal)
            {
                // Horizontal layout mirrors the vertical one with equal columns and a computed
                // MinWidth.
                double wrapperWidth = CalculateWrapperWidth();
                wrapperStyle.Merge(new C1Style
                {
                    GridTemplateColumns = $"repeat({_slotGroupings.Count}, {new C1StyleLength(100.0 / _slotGroupings.Count, C1StyleLengthUnit.Percent)})",
                    Width = C1StyleLength.FitParent,
                    MinWidth = wrapperWidth,
                    Height = C1StyleLength.FitParent
                });
            }

            builder.AddAttribute(2, "style", wrapperStyle);
            builder.AddAttribute(3, "class", "c1calendar-calendars-wrapper");

            // Tracks are: a 35px title row only when several months are shown, then the
            // day-of-week row, then an auto row for days. The day-of-week row uses the style
            // height (value followed by its unit) or 35px. A 40px height with 2 months gives "35px
            // 40px auto".
            string rowsTemplate;
            if (Calendar?.ActualDayOfWeekStyle?.Height != null)
            {
                double? dayOfWeekHeight = Calendar?.ActualDayOfWeekStyle?.Height?.Value;
                string dayOfWeekUnit = Calendar?.ActualDayOfWeekStyle?.Height?.Unit.ToString();
                rowsTemplate = Calendar?.ActualMonthCount > 1
                    ? $"35px {dayOfWeekHeight}{dayOfWeekUnit} auto"
                    : $"{dayOfWeekHeight}{dayOfWeekUnit} auto";
            }
            else
            {
                rowsTemplate = Calendar?.ActualMonthCount > 1 ? "35px 35px auto" : "35px auto";
            }

            // The first group gets no leading gap. Later groups get 10 px of top padding in
            // vertical layout or 15 px of left padding otherwise.
            bool isFirst = true;
            foreach (SlotGrouping groupingSlot in _slotGroupings)
            {
                builder.OpenElement(4, "div");

                C1Style monthStyle = new C1Style
                {
                    Display = C1StyleDisplay.Grid,
                    GridTemplateRows = rowsTemplate
                };

                if (Calendar.Orientation == CalendarOrientation.Vertical)
                {
                    if (!isFirst)
                    {
                        monthStyle["padding-top"] = C1CalendarLayoutEx.DoubleValueToPixel(CalendarInternalVerticalGap);
                    }
                    else
                    {
                        isFirst = false;
                    }
                }
                else if (!isFirst)
                {
                    monthStyle["padding-left"] = C1CalendarLayoutEx.DoubleValueToPixel(CalendarInternalHorizontalGap);
                }
                else
                {
                    isFirst = false;
                }

                builder.AddAttribute(5, "style", monthStyle);

                if (Calendar.ActualMonthCount > 1)
                {
                    builder.OpenComponent<Slot>(6);
                    builder.AddAttribute(7, "Content", (RenderFragment)(treeBuilder =>
                    {
                        // The title uses the first non-adjacent slot, so overflow days from
                        // neighbouring months don't decide which month is named.
                        treeBuilder.AddContent(0, Calendar.GetHeaderText(groupingSlot.DaySlotInfos.First(s => !s.IsAdjacent).Date, CalendarViewMode.Month));
                    }));
                    builder.CloseComponent();
                }

                builder.OpenComponent<CalendarDaysOfWeekPanel>(8);
                // Calendar is handed over through the captured reference rather than as a
                // component parameter.
                builder.AddComponentReferenceCapture(9, obj =>
                {
                    if (obj is CalendarDaysOfWeekPanel calendarDaysOfWeekPanel)
                    {
                        calendarDaysOfWeekPanel.Calendar = Calendar;
                    }
                });
                builder.CloseComponent();

                builder.OpenComponent<CalendarDaysPanel>(10);
                // A new Guid key on every render makes Blazor discard and recreate the days panel
                // each time. The reference capture then fires again and the cache map holds the
                // current instance.
                builder.SetKey(Guid.NewGuid());
                builder.AddAttribute(12, "Slots", groupingSlot.DaySlotInfos);
                builder.AddComponentReferenceCapture(13, obj =>
                {
                    if (obj is CalendarDaysPanel calendarDaysPanel)
                    {
                        calendarDaysPanel.Calendar = Calendar;
                        calendarDaysPanel.PureCalendar = this;
                        // Overwrites any earlier entry with the same key, so only the latest panel
                        // per group is kept.
                        _calendarDaysPanelCacheMap[groupingSlot.Key] = calendarDaysPanel;
                    }
                });
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }


        private double CalculateWrapperWidth()
        {
            // Only the numeric Width value is used and its unit is ignored. With no Width,
            // calendarWidth becomes 0 and PanelMinWidth decides.
            double calendarWidth = (Calendar?.Style?.Width?.Value / Calendar?.ActualMonthCount) ?? 0;
            double calendarMinWidth = C1Calendar.PanelMinWidth;

            double singleCalendarMinWidth = Math.Max(calendarWidth, calendarMinWidth);
            double wrapperMinWidth = singleCalendarMinWidth * (Calendar?.ActualMonthCount ?? 0);
            double calendarPaddingHorizontal = (Calendar?.Style?.Padding?.Left ?? 0) + (Calendar?.Style?.Padding?.Right ?? 0);
            // Example: Width 900 over 3 months is 300 per month, unless PanelMinWidth is larger.
            // That gives 900, and subtracting left and right padding of 10 each returns 880.
            return wrapperMinWidth - calendarPaddingHorizontal;
        }

        private double CalculateWrapperHeight()
        {
            // Each month's share of Height is floored at PanelMinHeight, reduced by header and
            // border allowances, then multiplied by the month count.
            double calendarHeight = (Calendar?.Style?.Height?.Value / Calendar?.ActualMonthCount) ?? 0;
            double calendarMinHeight = C1Calendar.PanelMinHeight;

            double singleCalendarMinHeight = Math.Max(calendarHeight, calendarMinHeight);
            // The header height falls back to 35 when the header style sets none, and it is
            // subtracted only when ShowHeader is true.
            double headerHeight = Calendar?.ActualHeaderStyle?.Height?.Value ?? 35;

            if ((Calendar?.ShowHeader) ?? false)
            {
                singleCalendarMinHeight -= headerHeight;
            }

            // Size taken by borders
            if (Calendar?.Style != null)
            {
                double borderAdjustment = 0;

                // One unit is counted per border side present, regardless of its actual width.
                // BorderWidth counts as both top and bottom; otherwise each side is counted
                // separately.
                if (Calendar?.Style?.BorderWidth != null)
                {
                    borderAdjustment +=1;
                    borderAdjustment +=1;
                }
                else
                {
                    if (Calendar.Style?.BorderTopWidth != null)
                    {
                        borderAdjustment +=1;
                    }

                    if (Calendar?.Style?.BorderBottomWidth != null)
                    {
                        borderAdjustment += 1;
                    }
                }

                singleCalendarMinHeight -= borderAdjustment;
            }

            // Example: Height 600 over 2 months is 300 each, assuming that is above
            // PanelMinHeight. A shown 35 header leaves 265, BorderWidth leaves 263, and the result
            // is 526.
            return singleCalendarMinHeight * (Calendar?.ActualMonthCount ?? 0);
        }

        public override void Refresh(bool keepSlotContent = false)
        {
            // keepSlotContent is ignored; the whole calendar is invalidated.
            Invalidate();
        }

        /// <summary>
        /// Finds each date's slot and picks its days panel by MainColumn (horizontal) or MainRow
        /// (vertical), matching the grouping key. It then redraws only that slot. Null dates and
        /// dates with no current slot are skipped.
        /// </summary>
        internal void RefreshMove(DateTime? oldValue, DateTime? newValue)
        {
            if (Calendar.Orientation == CalendarOrientation.Horizontal)
            {
                if (oldValue != null && TryGetSlotInfo(oldValue.Value, out var oldValueSlotInfo))
                {
                    _calendarDaysPanelCacheMap[oldValueSlotInfo.MainColumn].RefreshSlot(oldValue.Value);
                }
                if (newValue != null && TryGetSlotInfo(newValue.Value, out var newValueSlotInfo))
                {
                    _calendarDaysPanelCacheMap[newValueSlotInfo.MainColumn].RefreshSlot(newValue.Value);
                }
            }
            if (Calendar.Orientation == CalendarOrientation.Vertical)
            {
                if (oldValue != null && TryGetSlotInfo(oldValue.Value, out var oldValueSlotInfo))
                {
                    _calendarDaysPanelCacheMap[oldValueSlotInfo.MainRow].RefreshSlot(oldValue.Value);
                }
                if (newValue != null && TryGetSlotInfo(newValue.Value, out var newValueSlotInfo))
                {
                    _calendarDaysPanelCacheMap[newValueSlotInfo.MainRow].RefreshSlot(newValue.Value);
                }
            }
        }

        internal bool IsVisitedSlot(CalendarDaySlotInfo slotInfo)
        {
            // A null VisitDate never equals a slot date, so no slot counts as visited then.
            return slotInfo.Date == VisitDate;
        }

        internal bool IsDisabled(DateTime? dateTime)
        {
            // False for a null date, or for a date whose slots are all enabled.
            return _daySlotInfos.Any(d => d.Date == dateTime && !d.IsEnabled);
        }

        internal DateTime FirstDate()
        {
            // Returns the first slot in the order GetDaysSlots produced, which can be an
            // adjacent-month day.
            return _daySlotInfos.First().Date;
        }

        internal DateTime LastDate()
        {
            return _daySlotInfos.Last().Date;
        }

        private bool TryGetSlotInfo(DateTime date, out CalendarDaySlotInfo slotInfo)
        {
            // A date can appear both in its own month and as an adjacent day of a neighbour. The
            // in-month slot is preferred, and the adjacent one is used only if no in-month slot
            // exists.
            var value = _daySlotInfos.FirstOrDefault(i => i.Date == date && !i.IsAdjacent) ?? _daySlotInfos.FirstOrDefault(i => i.Date == date);
            slotInfo = value;
            return value != null;
        }
    }


    /// <summary>
    /// One rendered month: its day slots plus the key used for the panel cache map.
    /// </summary>
    internal class SlotGrouping
    {
        public IList<CalendarDaySlotInfo> DaySlotInfos { get; set; }
        public int Key { get; set; }
    }
}
