/*
 * Renders the C1 input components through bUnit and drives them with input, key, blur and click
 * events. The tests check the shown value, the two-way change callbacks and the JS calls. The
 * constructor fixes the current culture so numbers format as "5.0". The drop-down and autocomplete
 * tests read back arguments of mocked JS calls, either to trigger a callback or to check which
 * text got selected.
 */
using System.Globalization;
using Bunit;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class InputTests : C1TestContext
{
    public InputTests()
    {
        // Makes the N1 format and number parsing independent of the machine's culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void TextBox_TypingUpdatesTextTwoWay_SetTextDoesNotRaiseTextChanged()
    {
        var changes = new List<string>();
        var cut = Render<C1TextBox>(p => p
            .Add(t => t.Text, "a")
            .Add(t => t.Placeholder, "Name")
            .Add(t => t.TextChanged, (string s) => changes.Add(s)));
        Assert.Equal("a", cut.Find("input").GetAttribute("value"));
        Assert.Equal("Name", cut.Find("input").GetAttribute("placeholder"));

        cut.Find("input").Input("abc");
        Assert.Equal(new[] { "abc" }, changes);
        Assert.Equal("abc", cut.Instance.Text);

        // SetText changes what the input shows but raises no TextChanged, so changes still holds
        // only "abc".
        cut.InvokeAsync(() => cut.Instance.SetText("zz"));
        Assert.Equal("zz", cut.Find("input").GetAttribute("value"));
        Assert.Single(changes);

        // A re-render with a new Text parameter overrides the typed text and adds the readonly
        // attribute.
        cut.Render(p => p.Add(t => t.Text, "from parent").Add(t => t.IsReadOnly, true));
        Assert.Equal("from parent", cut.Find("input").GetAttribute("value"));
        Assert.NotNull(cut.Find("input").GetAttribute("readonly"));
    }

    [Fact]
    public void NumericBox_CommitsOnFinishKeyOrLeaving_ClampsAndSteps()
    {
        var values = new List<double?>();
        var cut = Render<C1NumericBox<double?>>(p => p
            .Add(n => n.Value, 5d)
            .Add(n => n.Format, "N1")
            .Add(n => n.Step, 2d)
            .Add(n => n.Min, 0d)
            .Add(n => n.Max, 10d)
            .Add(n => n.FinishEditingKeys, new NumericBoxFinishEditingKey[1])
            .Add(n => n.ValueChanged, (double? v) => values.Add(v)));
        var input = cut.Find("input");
        Assert.Equal("5.0", input.GetAttribute("value"));

        // 42 is above Max, so the Enter below commits the clamped value 10.
        cut.Find("input").Input("42");
        cut.Find("input").KeyDown("Tab");
        Assert.Empty(values);

        cut.Find("input").KeyDown("Enter");
        Assert.Equal(new double?[] { 10 }, values);
        Assert.Equal("10.0", cut.Find("input").GetAttribute("value"));

        // At Max, ArrowUp adds no value, while ArrowDown steps by 2 down to 8.
        cut.Find("input").KeyDown("ArrowUp");
        Assert.Single(values);
        cut.Find("input").KeyDown("ArrowDown");
        Assert.Equal(8d, values.Last());

        // Unparsable text is dropped, and the input shows the last value, 8.0, again.
        cut.Find("input").Input("abc");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal("8.0", cut.Find("input").GetAttribute("value"));
        // An empty entry commits null, which the nullable type allows. Leaving the input later
        // commits 7 without any key.
        cut.Find("input").Input("");
        cut.Find("input").KeyDown("Enter");
        Assert.Null(values.Last());
        cut.Find("input").Input("7");
        cut.Find("input").Blur();
        Assert.Equal(7d, values.Last());
    }

    [Fact]
    public void NumericBox_NumberBeyondTheTypeRestoresTheValue()
    {
        var values = new List<int>();
        var cut = Render<C1NumericBox<int>>(p => p
            .Add(n => n.Value, int.MaxValue)
            .Add(n => n.ValueChanged, (int v) => values.Add(v)));

        // At int.MaxValue a step up leaves the value as it is.
        cut.Find("input").KeyDown("ArrowUp");
        Assert.Equal("2147483647", cut.Find("input").GetAttribute("value"));
        // 1e12 does not fit in int, so the box restores 2147483647 and raises nothing.
        cut.Find("input").Input("1e12");
        cut.Find("input").KeyDown("Enter");
        Assert.Equal("2147483647", cut.Find("input").GetAttribute("value"));
        Assert.Empty(values);
    }

    [Fact]
    public void DropDown_ButtonOutsideClickAndEscapeChangeIsDropDownOpenTwoWay()
    {
        var changes = new List<bool>();
        var cut = Render<C1DropDown>(p => p
            .Add(d => d.IsDropDownOpenChanged, (bool b) => changes.Add(b))
            .Add(d => d.ChildContent, (RenderFragment)(b => b.AddMarkupContent(0, "<span id='content'>Hi</span>"))));
        // While closed, the child content is not rendered at all.
        Assert.Empty(cut.FindAll("#content"));

        cut.Find("button").Click();
        Assert.True(cut.Instance.IsDropDownOpen);
        Assert.NotNull(cut.Find(".c1-dropdown-popup #content"));
        Assert.Equal(new[] { true }, changes);

        // The fourth argument of openDropDown is the reference used to report clicks outside.
        // Calling it directly closes the popup, reports false and calls closeDropDown once.
        var open = JSInterop.Invocations["C1.Input.openDropDown"].Single();
        var reference = (DotNetObjectReference<C1DropDown.DropDownReference>)open.Arguments[3];
        cut.InvokeAsync(() => reference.Value.OnOutsideClick());
        Assert.Empty(cut.FindAll("#content"));
        Assert.Equal(new[] { true, false }, changes);
        Assert.Single(JSInterop.Invocations["C1.Input.closeDropDown"]);

        // Opening through the parameter with ExpandWithinComponent shows the content inside the
        // component instead of in the popup. Escape on the root element closes it and reports
        // false.
        cut.Render(p => p.Add(d => d.IsDropDownOpen, true).Add(d => d.DropDownBehavior, DropDownBehavior.ExpandWithinComponent));
        Assert.NotNull(cut.Find(".c1-dropdown-content #content"));
        cut.Find(".c1-dropdown").KeyDown("Escape");
        Assert.False(cut.Instance.IsDropDownOpen);
        Assert.Equal(new[] { true, false, true, false }, changes);
    }

    [Fact]
    public void AutoCompleteTextBox_ShowsDeferredSuggestionSelected_NotAfterDeletion()
    {
        var raised = new List<string>();
        var changes = new List<string>();
        var cut = Render<C1AutoCompleteTextBox>(p => p
            .Add(t => t.TextChanged, (string s) => changes.Add(s))
            .Add(t => t.AutoComplete, async (object s, TextBoxAutoCompleteEventArgs e) =>
            {
                // The deferral plus the yield makes the answer arrive after the handler returns,
                // so the test has to wait for it. Trace for "app": Text becomes "App" and
                // AutoComplete becomes the tail "le".
                var deferral = e.GetDeferral();
                raised.Add(e.Text);
                await Task.Yield();
                e.Text = "Ap" + e.Text.Substring(2);
                e.AutoComplete = "Apple".Length > e.Text.Length ? "Apple".Substring(e.Text.Length) : null;
                deferral.Complete();
            }));

        cut.Find("input").Input("app");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "App" }, changes));
        Assert.Equal("Apple", cut.Find("input").GetAttribute("value"));
        Assert.Equal("App", cut.Instance.Text);
        // The selection from 3 to 5 covers the suggested "le" in "Apple"; the first argument is
        // skipped.
        var select = JSInterop.Invocations["C1.Input.select"].Last();
        Assert.Equal(new object[] { 3, 5 }, select.Arguments.Skip(1));

        // typing the next letter of the suggestion keeps suggesting
        cut.Find("input").Input("Appl");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "App", "Appl" }, changes));
        Assert.Equal("Apple", cut.Find("input").GetAttribute("value"));

        // Deleting back to "Ap" still raises the event, and the handler would offer "ple", but the
        // input shows only "Ap".
        cut.Find("input").Input("Ap");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "App", "Appl", "Ap" }, changes));
        Assert.Equal(new[] { "app", "Appl", "Ap" }, raised);
        Assert.Equal("Ap", cut.Find("input").GetAttribute("value"));
    }
}
