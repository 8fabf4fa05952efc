/*
 * Tests for `C1Calendar` through bUnit, by default showing May 2024 and driven by clicks on day
 * slots and header navigation elements. Keyboard tests instead call the JS-invokable reference
 * taken from the recorded `initC1Calendar` interop call. The helpers find a day slot by its text
 * within a given month panel, skipping adjacent-month slots, and list selected days by CSS class,
 * so assertions compare day numbers as strings. Expected titles use the current culture's
 * `YearMonthPattern`, so they match under any culture.
 */
using System.Globalization;
using AngleSharp.Dom;
using Bunit;
using C1.Blazor.Calendar;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class CalendarTests : C1TestContext
{
    /// <summary>
    /// A fixed display month makes the day slots and titles the same on every run.
    /// </summary>
    private static readonly DateTime May2024 = new DateTime(2024, 5, 1);

    /// <summary>
    /// `DisplayDate` is set first and the caller's parameters are applied after it; with no
    /// parameters, only the display date is set.
    /// </summary>
    private IRenderedComponent<C1Calendar> RenderCalendar(Action<ComponentParameterCollectionBuilder<C1Calendar>> parameters = null)
    {
        return Render<C1Calendar>(p =>
        {
            p.Add(c => c.DisplayDate, May2024);
            parameters?.Invoke(p);
        });
    }

    // The day slot showing day n of the month on display (not an adjacent month's day).
    private static IElement Day(IRenderedComponent<C1Calendar> cut, int n, int month = 0)
    {
        // `month` picks the panel: 0 is the first month shown, 1 the second when `MonthCount` is
        // 2. Skipping adjacent slots stops a previous month's day with the same number from
        // matching first; `First` throws if nothing matches.
        return cut.FindAll(".c1-calendar-day-panel")[month].Children
            .First(d => d.TextContent == n.ToString() && !d.ClassList.Contains("adjacent-slot"));
    }

    /// <summary>
    /// The month title is read from the left part of the header.
    /// </summary>
    private static string Header(IRenderedComponent<C1Calendar> cut) => cut.Find("span.c1-calendar-header-left").TextContent;

    private static string MonthTitle(DateTime date) => date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.YearMonthPattern, CultureInfo.CurrentCulture);

    /// <summary>
    /// Both selection classes count, so a selected day that is also today is still listed.
    /// </summary>
    private static string[] Selected(IRenderedComponent<C1Calendar> cut, int month = 0)
    {
        return cut.FindAll(".c1-calendar-day-panel")[month].Children
            .Where(d => d.ClassList.Contains("selected-slot") || d.ClassList.Contains("selected-today-slot"))
            .Select(d => d.TextContent).ToArray();
    }

    [Fact]
    public void ClickingADay_SelectsAndHighlightsIt_AndRaisesSelectedDateChanged()
    {
        DateTime? changed = null;
        var cut = RenderCalendar(p => p.Add(c => c.SelectedDateChanged, (DateTime d) => changed = d));

        // Clicking 15 sets `SelectedDate`, raises `SelectedDateChanged` with the same date and
        // marks only that slot; clicking 16 then replaces the selection instead of adding to it.
        Day(cut, 15).Click();

        Assert.Equal(new DateTime(2024, 5, 15), cut.Instance.SelectedDate);
        Assert.Equal(new DateTime(2024, 5, 15), changed);
        Assert.Equal(new[] { "15" }, Selected(cut));

        Day(cut, 16).Click();
        Assert.Equal(new[] { "16" }, Selected(cut));
    }

    [Fact]
    public void NavigationArrows_StepMonthByMonth()
    {
        DateTime displayed = default;
        // `DisplayDateChanged` passes event args whose `NewValue` is captured, so `displayed`
        // holds the latest display date.
        var cut = RenderCalendar(p => p.Add(c => c.DisplayDateChanged, (s, e) => displayed = e.NewValue));
        Assert.Equal(MonthTitle(May2024), Header(cut));

        // Navigation element 2 on the right steps one month forward, so two clicks go from May to
        // July; element 0 steps back, to June.
        cut.FindAll(".c1-calendar-header-right .c1-calendar-header-panel-navigation")[2].Click();
        cut.FindAll(".c1-calendar-header-right .c1-calendar-header-panel-navigation")[2].Click();
        Assert.Equal(MonthTitle(new DateTime(2024, 7, 1)), Header(cut));
        Assert.Equal(7, displayed.Month);

        cut.FindAll(".c1-calendar-header-right .c1-calendar-header-panel-navigation")[0].Click();
        Assert.Equal(MonthTitle(new DateTime(2024, 6, 1)), Header(cut));
    }

    [Fact]
    public void Header_SwitchesToYearAndDecadeViews_AndBack()
    {
        var cut = RenderCalendar();

        // Clicking the left header switches from the month view to the year view with 12 month
        // slots.
        cut.Find(".c1-calendar-header-left .c1-calendar-header-panel-navigation").Click();
        Assert.Equal(CalendarViewMode.Year, cut.Instance.ViewMode);
        Assert.Equal(12, cut.FindAll(".c1-calendar-month-panel > div").Count);

        // Clicking the classless title div of the year view opens the decade view, which for 2024
        // spans 2020-2029.
        cut.Find(".c1-calendar > div:not([class])").Click();
        Assert.Equal(CalendarViewMode.Decade, cut.Instance.ViewMode);
        Assert.Equal("2020-2029", cut.Find(".c1-calendar > div:not([class])").TextContent);

        // Picking 2027 goes back to the year view; picking month index 1 (February) returns to the
        // month view for February 2027.
        cut.FindAll(".c1-calendar-year-panel > div").First(d => d.TextContent == "2027").Click();
        Assert.Equal(CalendarViewMode.Year, cut.Instance.ViewMode);

        cut.FindAll(".c1-calendar-month-panel > div")[1].Click();
        Assert.Equal(CalendarViewMode.Month, cut.Instance.ViewMode);
        Assert.Equal(MonthTitle(new DateTime(2027, 2, 1)), Header(cut));
    }

    [Fact]
    public void DaysOutsideMinAndMaxDate_AreDisabled_AndCannotBeClicked()
    {
        // With `MinDate` on 10 May, day 9 is disabled and day 10 is not. Clicking day 9 throws
        // `MissingEventHandlerException` because bUnit finds no click handler on that slot, so
        // nothing gets selected.
        var cut = RenderCalendar(p => p
            .Add(c => c.MinDate, new DateTime(2024, 5, 10))
            .Add(c => c.MaxDate, new DateTime(2024, 6, 20)));

        Assert.Contains("disabled-slot", Day(cut, 9).ClassList);
        Assert.DoesNotContain("disabled-slot", Day(cut, 10).ClassList);
        Assert.Throws<MissingEventHandlerException>(() => Day(cut, 9).Click());
        Assert.Null(cut.Instance.SelectedDate);

        // The month of MinDate is the first one the back arrow reaches.
        cut.FindAll(".c1-calendar-header-right .c1-calendar-header-panel-navigation")[0].Click();
        Assert.Equal(MonthTitle(May2024), Header(cut));
    }

    [Fact]
    public void ItemValidatorDisablesDays_AndSelectedDateStyleStylesTheSelection()
    {
#pragma warning disable CS0612
        // CS0612 is the warning for an obsolete member, raised by a parameter set here. The
        // validator refuses day 11, so that slot is disabled.
        var cut = RenderCalendar(p => p
            .Add(c => c.ItemValidator, d => d.Day != 11)
            .Add(c => c.SelectedDateStyle, new C1Style { BackgroundColor = C1Color.Parse("#123456") }));
#pragma warning restore CS0612

        Assert.Contains("disabled-slot", Day(cut, 11).ClassList);
        Day(cut, 15).Click();
        // The expected fragment is the style's text without its trailing semicolon, so it matches
        // wherever it sits inside the slot's style attribute.
        Assert.Contains(new C1Style { BackgroundColor = C1Color.Parse("#123456") }.ToString().TrimEnd(';'), Day(cut, 15).GetAttribute("style"));
    }

    [Fact]
    public void ExtendedRange_ShiftClickSelectsARange_CappedByMaxSelectionCount_OverTwoMonths()
    {
        // June 7 lies in the second panel (month index 1) and is rendered bold there.
        var bolded = new[] { new DateTime(2024, 6, 7) };
        var cut = RenderCalendar(p => p
            .Add(c => c.SelectionMode, C1SelectionMode.ExtendedRange)
            .Add(c => c.MaxSelectionCount, 4)
            .Add(c => c.MonthCount, 2)
            .Add(c => c.BoldedDates, bolded));

        Assert.Equal(2, cut.FindAll(".c1-calendar-day-panel").Count);
        Assert.Contains("font-weight:bold", Day(cut, 7, 1).GetAttribute("style"), StringComparison.OrdinalIgnoreCase);

        // A shift-click from 3 to 12 would cover ten days, but `MaxSelectionCount` 4 keeps only
        // the first four from the anchor: 3, 4, 5 and 6.
        Day(cut, 3).Click();
        Day(cut, 12).Click(new MouseEventArgs { ShiftKey = true });

        Assert.Equal(new[] { "3", "4", "5", "6" }, Selected(cut));
    }

    [Fact]
    public void ExtendedRange_ClickAddsDates_UpToMaxSelectionCount_AndClickingASelectedDateRemovesIt()
    {
        // In `ExtendedRange`, plain clicks add dates: 3 and 8 fit the cap of 2, and 9 is refused.
        // Clicking the selected 3 again removes it, leaving 8.
        var cut = RenderCalendar(p => p
            .Add(c => c.SelectionMode, C1SelectionMode.ExtendedRange)
            .Add(c => c.MaxSelectionCount, 2));

        Day(cut, 3).Click();
        Day(cut, 8).Click();
        Day(cut, 9).Click();
        Assert.Equal(new[] { "3", "8" }, Selected(cut));

        Day(cut, 3).Click();
        Assert.Equal(new[] { "8" }, Selected(cut));
    }

    [Fact]
    public void Adapter_SetSelectedDates_AndSelectDisplayDate()
    {
        // The adapter's `View` is set to the rendered calendar. Its calls run through
        // `InvokeAsync` on the renderer's dispatcher, and `WaitForAssertion` retries until the
        // re-render shows the change.
        var adapter = new CalendarAdapter();
        var cut = RenderCalendar(p => p.Add(c => c.Adapter, adapter));
        Assert.Same(cut.Instance, adapter.View);

        // The three dates are listed in slot order: 2, 9 and 30.
        cut.InvokeAsync(() => adapter.SetSelectedDates(new[] { new DateTime(2024, 5, 2), new DateTime(2024, 5, 9), new DateTime(2024, 5, 30) }));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "2", "9", "30" }, Selected(cut)));

        // `SelectDisplayDate` moves the shown month to May 2025.
        cut.InvokeAsync(() => adapter.SelectDisplayDate(new DateTime(2025, 5, 1)));
        cut.WaitForAssertion(() => Assert.Equal(MonthTitle(new DateTime(2025, 5, 1)), Header(cut)));
    }

    [Fact]
    public void ArrowKeys_MoveTheHighlight_AndReleasingTheKeySelectsTheDay()
    {
        var cut = RenderCalendar(p => p.Add(c => c.SelectedDate, new DateTime(2024, 5, 15)));
        // `initC1Calendar` is recorded once, and its second argument wraps the
        // `C1CalendarReference`; calling that object stands in for key events from the browser.
        var init = JSInterop.Invocations["C1.C1Calendar.initC1Calendar"].Single();
        var reference = ((DotNetObjectReference<C1CalendarReference>)init.Arguments[1]).Value;

        // ArrowDown from 15 highlights 22, one week later (15 + 7), while `SelectedDate` stays 15;
        // only the key-up selects 22.
        cut.InvokeAsync(() => reference.OnKeyDown("ArrowDown", "ArrowDown", false, false, false, false));
        cut.WaitForAssertion(() => Assert.Contains("background-color", Day(cut, 22).GetAttribute("style")));
        Assert.Equal(new DateTime(2024, 5, 15), cut.Instance.SelectedDate);

        cut.InvokeAsync(() => reference.OnKeyUp("ArrowDown", "ArrowDown", false, false, false, false));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "22" }, Selected(cut)));
        Assert.Equal(new DateTime(2024, 5, 22), cut.Instance.SelectedDate);
    }

    [Fact]
    public void ArrowKeys_StepOverTheDaysItemValidatorRefuses()
    {
        // The validator refuses day 16, so ArrowRight from 15 lands on 17.
        var cut = RenderCalendar(p => p
            .Add(c => c.SelectedDate, new DateTime(2024, 5, 15))
            .Add(c => c.ItemValidator, d => d.Day != 16));
        var init = JSInterop.Invocations["C1.C1Calendar.initC1Calendar"].Single();
        var reference = ((DotNetObjectReference<C1CalendarReference>)init.Arguments[1]).Value;

        cut.InvokeAsync(() => reference.OnKeyDown("ArrowRight", "ArrowRight", false, false, false, false));
        cut.InvokeAsync(() => reference.OnKeyUp("ArrowRight", "ArrowRight", false, false, false, false));
        cut.WaitForAssertion(() => Assert.Equal(new DateTime(2024, 5, 17), cut.Instance.SelectedDate));
    }

    [Fact]
    public void ChangingParametersAfterTheFirstRender_RepaintsTheDays()
    {
        // Adjacent-month slots show by default; re-rendering with `ShowAdjacentDay` false removes
        // them, and `DayForeground` shows up as color:#ff0000 on the day style.
        var cut = RenderCalendar();
        Assert.Contains(cut.FindAll(".c1-calendar-day-panel > div"), d => d.ClassList.Contains("adjacent-slot"));

        cut.Render(p => p
            .Add(c => c.ShowAdjacentDay, false)
            .Add(c => c.DayForeground, C1Color.Parse("#ff0000")));

        cut.WaitForAssertion(() => Assert.DoesNotContain(cut.FindAll(".c1-calendar-day-panel > div"), d => d.ClassList.Contains("adjacent-slot")));
        Assert.Contains("color:#ff0000", Day(cut, 15).GetAttribute("style"));
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(9999, 12)]
    public void CalendarAtTheEndsOfDateTime_RendersAllViews(int year, int month)
    {
        // Adjacent months and years fall outside DateTime here (month 0 or 13, year 0 or 10000).
        var cut = Render<C1Calendar>(p => p.Add(c => c.DisplayDate, new DateTime(year, month, 1)));
        // The range covers the first month of year 1 and the last month of year 9999. The year
        // view's title is the year in four digits, such as 0001, and the decade view contains that
        // year's slot.
        Assert.Equal(MonthTitle(new DateTime(year, month, 1)), Header(cut));

        cut.Find(".c1-calendar-header-left .c1-calendar-header-panel-navigation").Click();
        Assert.Equal(year.ToString("0000"), cut.Find(".c1-calendar > div:not([class])").TextContent);

        cut.Find(".c1-calendar > div:not([class])").Click();
        Assert.Contains(cut.FindAll(".c1-calendar-year-panel > div"), d => d.TextContent == year.ToString("0000"));
    }
}
