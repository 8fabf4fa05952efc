/*
 * Exercises the date picker, date range picker, date-time picker and time editor through their
 * text input and drop-downs. Typed text is committed on Enter or blur. Text that does not parse,
 * or that falls outside Min, Max or MaxDate, leaves both the value and the shown text as they
 * were. Clicking a day sets the value and closes the drop-down, while the range picker needs two
 * clicks and orders them itself. The constructor sets the culture to invariant so the expected
 * month/day/year text holds.
 */
using System.Globalization;
using Bunit;
using C1.Blazor.DateTimeEditors;
using Xunit;

namespace C1.Blazor.Tests;

public class DateTimeEditorsTests : C1TestContext
{
    public DateTimeEditorsTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Clicks the cell with the given day number in the open drop-down. Cells with the
    /// adjacent-slot class are skipped so that First lands on the intended cell.
    /// </summary>
    private static void ClickDay<T>(IRenderedComponent<T> cut, int day) where T : Microsoft.AspNetCore.Components.IComponent
    {
        cut.FindAll(".c1-dropdown-popup .c1-calendar-day-panel > div:not(.adjacent-slot)")
            .First(d => d.TextContent.Trim() == day.ToString()).Click();
    }

    [Fact]
    public void DatePicker_TypedDateSetsValue_NonsenseRollsBack()
    {
        var values = new List<DateTime?>();
        var cut = Render<C1DatePicker>(p => p
            .Add(d => d.Value, new DateTime(2025, 1, 15))
            .Add(d => d.ValueChanged, (DateTime? v) => values.Add(v)));
        // The text is written as MM/dd/yyyy with leading zeros, yet 3/14/2025 is accepted without
        // them.
        Assert.Equal("01/15/2025", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("3/14/2025");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal(new DateTime?[] { new DateTime(2025, 3, 14) }, values);
        Assert.Equal("03/14/2025", cut.Find("input").GetAttribute("value"));

        // Committing nonsense raises no ValueChanged and puts back the last good text.
        cut.Find("input").Input("nonsense");
        cut.Find("input").KeyDown("Enter");
        Assert.Single(values);
        Assert.Equal("03/14/2025", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("12/31/2030");
        // Blur commits the same way Enter does.
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2030, 12, 31), values.Last());
    }

    [Fact]
    public void DatePicker_NonsenseAfterTheParentClearedTheValue_StaysEmpty()
    {
        var cut = Render<C1DatePicker>(p => p.Add(d => d.Value, new DateTime(2025, 1, 15)));
        // The parent clears the value by rendering null. A rollback must then restore empty text,
        // not the first value.
        cut.Render(p => p.Add(d => d.Value, (DateTime?)null));
        Assert.Equal("", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("nonsense");
        cut.Find("input").KeyDown("Enter");
        Assert.Null(cut.Instance.Value);
        Assert.Equal("", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void DatePicker_ClickingADaySetsValueAndClosesDropDown()
    {
        DateTime? value = null;
        var cut = Render<C1DatePicker>(p => p
            .Add(d => d.Value, new DateTime(2025, 3, 14))
            .Add(d => d.ValueChanged, (DateTime? v) => value = v));
        cut.Find("button.c1-dropdown-button").Click();
        Assert.NotNull(cut.Find(".c1-dropdown-popup .c1-calendar"));

        // Picking a day commits it and closes the drop-down, which removes the popup from the
        // markup.
        ClickDay(cut, 20);
        Assert.Equal(new DateTime(2025, 3, 20), value);
        Assert.False(cut.Instance.IsDropDownOpen);
        Assert.Empty(cut.FindAll(".c1-dropdown-popup"));
    }

    [Fact]
    public void DateRangePicker_TwoClicksSetStartThenEnd_InOrder_AndTypedRangeIsRead()
    {
        var ranges = new List<DateRange>();
        var cut = Render<C1DateRangePicker>(p => p
            .Add(d => d.Value, new DateRange { Start = new DateTime(2025, 3, 1), End = new DateTime(2025, 3, 2) })
            .Add(d => d.ValueChanged, (DateRange r) => ranges.Add(r)));
        cut.Find("button.c1-dropdown-button").Click();

        // The first click only starts a range: no change is raised and the drop-down stays open.
        // The second, earlier day completes it, and the range is ordered, so day 10 becomes Start
        // and day 20 End. Dates then holds 11 days, 10 to 20 inclusive.
        ClickDay(cut, 20);
        Assert.Empty(ranges);
        Assert.True(cut.Instance.IsDropDownOpen);
        ClickDay(cut, 10);
        Assert.Equal(new DateTime(2025, 3, 10), ranges.Single().Start);
        Assert.Equal(new DateTime(2025, 3, 20), ranges.Single().End);
        Assert.False(cut.Instance.IsDropDownOpen);
        Assert.Equal("03/10/2025 - 03/20/2025", cut.Find("input").GetAttribute("value"));
        Assert.Equal(11, cut.Instance.Value.Dates.Count);

        // A typed range is two dates joined by " - ", committed on blur.
        cut.Find("input").Input("4/1/2025 - 4/5/2025");
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2025, 4, 5), ranges.Last().End);
    }

    [Fact]
    public void DateRangePicker_ClosingWithARangeOnlyStarted_KeepsTheBoundRange()
    {
        var ranges = new List<DateRange>();
        var bound = new DateRange { Start = new DateTime(2025, 3, 8), End = new DateTime(2025, 3, 17) };
        var cut = Render<C1DateRangePicker>(p => p
            .Add(d => d.Value, bound)
            .Add(d => d.ValueChanged, (DateRange r) => ranges.Add(r)));
        cut.Find("button.c1-dropdown-button").Click();

        // One click followed by closing raises nothing. The bound DateRange object itself stays
        // untouched, so the input still shows its range.
        ClickDay(cut, 22);
        Assert.Equal((new DateTime(2025, 3, 8), new DateTime(2025, 3, 17)), (bound.Start, bound.End));
        cut.Find("button.c1-dropdown-button").Click();

        Assert.False(cut.Instance.IsDropDownOpen);
        Assert.Empty(ranges);
        Assert.Equal("03/08/2025 - 03/17/2025", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void DateTimePicker_TypedDateAndTimeSetValue_OutOfRangeRollsBack()
    {
        var values = new List<DateTime?>();
        // MaxDate is the only limit here. A typed value after it is refused, and Value stays at
        // the last one accepted.
        var cut = Render<C1DateTimePicker>(p => p
            .Add(d => d.MaxDate, new DateTime(2025, 12, 31))
            .Add(d => d.ValueChanged, (DateTime? v) => values.Add(v)));

        // Twelve-hour text with PM is read as 14:30.
        cut.Find("input").Input("3/14/2025 2:30 PM");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal(new DateTime(2025, 3, 14, 14, 30, 0), values.Last());

        cut.Find("input").Input("1/1/2026 10:00");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal(new DateTime(2025, 3, 14, 14, 30, 0), cut.Instance.Value);
    }

    [Fact]
    public void DateTimePicker_ClickingADayKeepsTheTime_ThenTimeCellsSetTheTime_OneChangeEach()
    {
        var values = new List<DateTime?>();
        var cut = Render<C1DateTimePicker>(p => p
            .Add(d => d.Value, new DateTime(2025, 3, 14, 14, 30, 0))
            .Add(d => d.ValueChanged, (DateTime? v) => values.Add(v)));
        cut.Find("button.c1-dropdown-button").Click();

        // Clicking a day keeps the existing time, 14:30. Each time cell click then raises one
        // change, three in all. Picking 09 while the time is still PM leaves it in the afternoon,
        // and only the AM click brings it to 9:30.
        ClickDay(cut, 20);
        Assert.Equal(new DateTime?[] { new DateTime(2025, 3, 20, 14, 30, 0) }, values);
        Cell(0, "09").Click();
        Cell(2, "AM").Click();
        Assert.Equal(new DateTime(2025, 3, 20, 9, 30, 0), values.Last());
        Assert.Equal(3, values.Count);

        // Finds the cell with the given text in one column of the time drop-down.
        AngleSharp.Dom.IElement Cell(int column, string text) => cut.FindAll(".c1-time-container")[column]
            .QuerySelectorAll(".c1-list-view-item").First(i => i.TextContent.Trim() == text);
    }

    [Fact]
    public void TimeEditor_TypedTimeKeepsDate_OutOfRangeRollsBack()
    {
        var day = new DateTime(2025, 3, 14);
        DateTime? value = null;
        // Min 8:00 and Max 18:00 are on the same day. The input shows only HH:mm, and a typed time
        // keeps the date.
        var cut = Render<C1TimeEditor>(p => p
            .Add(t => t.Value, day.AddHours(9))
            .Add(t => t.Min, day.AddHours(8))
            .Add(t => t.Max, day.AddHours(18))
            .Add(t => t.ValueChanged, (DateTime? v) => value = v));
        Assert.Equal("09:00", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("16:05");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal(day.AddHours(16).AddMinutes(5), value);

        // 20:00 is past Max, so the value stays 16:05 and the text rolls back to it.
        cut.Find("input").Input("20:00");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal(day.AddHours(16).AddMinutes(5), cut.Instance.Value);
        Assert.Equal("16:05", cut.Find("input").GetAttribute("value"));

        cut.Find("button.c1-dropdown-button").Click();
        Assert.NotNull(cut.Find(".c1-dropdown-popup .c1-time-panel"));
    }
}
