/*
 * Tests for the basic controls: toggle button, check box, button, path icon, activity indicator,
 * border, scroll viewer and popup, all rendered with bUnit. Several are driven through DOM events
 * and checked through attributes, text and change callbacks. For the scroll viewer, the test
 * configures results for its init and change-view interop calls. For the scroll viewer and the
 * popup, the test unwraps the `DotNetObjectReference` passed in the recorded init call, so it can
 * invoke the callbacks the browser side would call.
 */
using Bunit;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class CoreControlsTests : C1TestContext
{
    [Fact]
    public void ToggleButton_ClickFlipsStateAndShowsItsContent_UnlessDisabled()
    {
        // Unchecked, the button shows `UncheckedContent`, and `IsFocusable` gives tabindex 0. A
        // click checks it and shows ON, and Enter toggles it back, so `changes` is true, then
        // false.
        var changes = new List<bool?>();
        var cut = Render<C1ToggleButton>(p => p
            .Add(t => t.IsChecked, false)
            .Add(t => t.IsFocusable, true)
            .Add(t => t.CheckedContent, "ON")
            .Add(t => t.UncheckedContent, "OFF")
            .Add(t => t.IsCheckedChanged, (bool? v) => changes.Add(v)));

        var button = cut.Find(".c1-toggle-button");
        Assert.Equal("OFF", button.TextContent);
        Assert.Equal("0", button.GetAttribute("tabindex"));
        button.Click();
        Assert.Equal("ON", cut.Find(".c1-toggle-button").TextContent);
        cut.Find(".c1-toggle-button").KeyDown(new KeyboardEventArgs { Key = "Enter" });
        Assert.Equal(new bool?[] { true, false }, changes);

        // `InvokeAsync(...).Wait()` runs `SetEnable` on the dispatcher and blocks until it is
        // done. After that, a click raises nothing and the content stays OFF.
        cut.InvokeAsync(() => cut.Instance.SetEnable(false)).Wait();
        cut.Find(".c1-toggle-button").Click();
        Assert.Equal(2, changes.Count);
        Assert.Equal("OFF", cut.Find(".c1-toggle-button").TextContent);
    }

    [Fact]
    public void CheckBox_ThreeState_CyclesUncheckedCheckedIndeterminate()
    {
        var changes = new List<bool?>();
        var cut = Render<C1CheckBox>(p => p
            .Add(c => c.IsThreeState, true)
            .Add(c => c.IsCheckedChanged, (bool? v) => changes.Add(v)));

        // In three-state mode, clicks from unchecked run true, then null, then false, and
        // unchecked renders `aria-checked="false"`.
        for (int i = 0; i < 3; i++)
        {
            cut.Find("[role=checkbox]").Click();
        }
        Assert.Equal(new bool?[] { true, null, false }, changes);
        Assert.Equal("false", cut.Find("[role=checkbox]").GetAttribute("aria-checked"));
    }

    [Fact]
    public void CheckBox_TwoState_GoesBackToUnchecked_AndReadOnlyKeepsItsState()
    {
        // In two-state mode, a click from true goes to false.
        var cut = Render<C1CheckBox>(p => p.Add(c => c.IsChecked, true));
        cut.Find("[role=checkbox]").Click();
        Assert.False(cut.Instance.IsChecked);

        int raised = 0;
        // Read-only keeps the null state on a click and raises no change; null renders
        // `aria-checked="mixed"`.
        var readOnly = Render<C1CheckBox>(p => p
            .Add(c => c.IsChecked, null)
            .Add(c => c.IsReadOnly, true)
            .Add(c => c.IsCheckedChanged, (bool? v) => raised++));
        readOnly.Find("[role=checkbox]").Click();
        Assert.Null(readOnly.Instance.IsChecked);
        Assert.Equal(0, raised);
        Assert.Equal("mixed", readOnly.Find("[role=checkbox]").GetAttribute("aria-checked"));
    }

    [Fact]
    public void CheckBox_TakesATagInMarkup_AsTheButtonDoes()
    {
        // `Tag` is accepted as a markup parameter and kept as given.
        var cut = Render<C1CheckBox>(p => p.Add(c => c.Tag, "row-3"));
        Assert.Equal("row-3", cut.Instance.Tag);
    }

    [Fact]
    public void Button_ClickRaisesClick_DisabledRendersDisabled()
    {
        int clicks = 0;
        // `Class` goes onto the button element, so `button.btn` finds it; the child content
        // becomes its text; `Disabled` renders the disabled attribute.
        var cut = Render<C1Button>(p => p
            .Add(b => b.Class, "btn btn-default")
            .Add(b => b.Click, (MouseEventArgs e) => clicks++)
            .AddChildContent("Apply"));
        cut.Find("button.btn").Click();
        Assert.Equal(1, clicks);
        Assert.Equal("Apply", cut.Find("button").TextContent);

        var disabled = Render<C1Button>(p => p.Add(b => b.Disabled, true));
        Assert.True(disabled.Find("button").HasAttribute("disabled"));
    }

    [Fact]
    public void PathIcon_FitsItsPathInTheViewBox_AndActivityIndicatorSpins()
    {
        // The viewBox is the path's bounding box: x from 0 to 9 and y from 3 to 4 give min-x 0,
        // min-y 3, width 9 and height 1.
        var icon = Render<C1PathIcon>(p => p.Add(i => i.Data, "M0,3 L9,3 L9,4 L0,4 z"));
        Assert.Equal("0 3 9 1", icon.Find("svg").GetAttribute("viewBox"));
        Assert.Equal("M0,3 L9,3 L9,4 L0,4 z", icon.Find("path").GetAttribute("d"));

        // A style width of 15.0 renders as width:15px on the progressbar element, and the spin is
        // an `animateTransform` element.
        var spinner = Render<C1ActivityIndicator>(p => p.Add(a => a.Style, new C1Style { Width = 15.0, Height = 15.0 }));
        Assert.Contains("width:15px", spinner.Find("[role=progressbar]").GetAttribute("style"));
        Assert.NotNull(spinner.Find("animateTransform"));
    }

    [Fact]
    public void Border_RendersBackgroundPaddingBorderAndContent()
    {
        var cut = Render<C1Border>(p => p
            .Add(b => b.Background, C1Color.White)
            .Add(b => b.Padding, new C1Thickness(4))
            .Add(b => b.BorderThickness, new C1Thickness(1))
            .AddChildContent("<span>inside</span>"));
        // `Padding` 4 renders as padding:4px, and a `BorderThickness` of 1 brings
        // border-style:solid.
        string style = cut.Find("div").GetAttribute("style");
        Assert.Contains("background-color", style);
        Assert.Contains("padding:4px", style);
        Assert.Contains("border-style:solid", style);
        Assert.Equal("inside", cut.Find("div > span").TextContent);
    }

    [Fact]
    public void ScrollViewer_ReportsViewportAndScrolls_AndPassesKeysWithTheirPhase()
    {
        // Both setups match any arguments. Per the asserts below, the init result gives viewport
        // width 200 and height 100 from indices 2 and 3, and the change-view result gives a
        // vertical offset of 40 from index 1.
        JSInterop.Setup<double[]>("C1.Core.initScrollViewer", _ => true).SetResult(new double[] { 0, 0, 200, 100 });
        JSInterop.Setup<double[]>("C1.Core.scrollViewerChangeView", _ => true).SetResult(new double[] { 0, 40, 200, 100 });
        int sizes = 0, views = 0;
        KeyboardEventArgs key = null;
        var cut = Render<C1ScrollViewer>(p => p
            .Add(s => s.VerticalScrollBarVisibility, ScrollBarVisibility.Hidden)
            .Add(s => s.SizeChanged, _ => sizes++)
            .Add(s => s.ViewportChanged, _ => views++)
            .Add(s => s.KeyDown, e => key = e)
            .AddChildContent("<p>content</p>"));

        var viewer = cut.Instance;
        Assert.Equal(200, viewer.ViewportWidth);
        Assert.Equal(100, viewer.ViewportHeight);
        // A hidden vertical scroll bar renders as overflow-y:hidden.
        Assert.Contains("overflow-y:hidden", cut.Find(".c1-scroll-viewer").GetAttribute("style"));

        // Passing null for the horizontal offset changes only the vertical one, which is then read
        // from the configured result as 40.
        cut.InvokeAsync(() => viewer.ChangeViewAsync(null, 40)).Wait();
        Assert.Equal(40, viewer.VerticalOffset);

        // Init argument 2 lists the keys the viewer handles, ArrowDown among them; argument 1
        // wraps the reference that is called below.
        var init = JSInterop.Invocations["C1.Core.initScrollViewer"].Single();
        Assert.Contains("ArrowDown", (string[])init.Arguments[2]);
        var reference = ((DotNetObjectReference<C1ScrollViewer.C1ScrollViewerReference>)init.Arguments[1]).Value;
        // The size callback and the view callback each raise their event once, and the later view
        // values win: offset 80, width 300.
        cut.InvokeAsync(() => reference.OnSizeChanged(new double[] { 0, 40, 300, 150 })).Wait();
        cut.InvokeAsync(() => reference.OnViewChanged(new double[] { 0, 80, 300, 150 })).Wait();
        // The seventh argument, true, comes back as the shift key being pressed, and 3 comes back
        // as the event phase.
        cut.InvokeAsync(() => reference.OnKey("keydown", "ArrowDown", "ArrowDown", 0, false, false, true, false, false, 3, "")).Wait();

        Assert.Equal((1, 1), (sizes, views));
        Assert.Equal((80d, 300d), (viewer.VerticalOffset, viewer.ViewportWidth));
        Assert.Equal("ArrowDown", key.GetKey());
        Assert.True(key.IsShiftPressed());
        // `KeyboardEventArgs` has no `EventPhase` property, so the phase is read by reflection
        // from the args object's runtime type.
        Assert.Equal((byte)3, key.GetType().GetProperty("EventPhase").GetValue(key));
    }

    [Fact]
    public void Popup_ShowsContentWhenOpen_AndATriggerClosesIt()
    {
        var changes = new List<bool>();
        // Open on first render, the popup shows its content in `.c1-popup` with the host not
        // hidden. Init arguments 2 and 4 carry the target id and the close trigger's name, and
        // `openPopup` is called once.
        var cut = Render<C1Popup>(p => p
            .Add(x => x.Target, "target-1")
            .Add(x => x.IsPopupOpen, true)
            .Add(x => x.CloseTrigger, PopupTrigger.MouseLeave)
            .Add(x => x.PopupContent, "<b>menu</b>")
            .Add(x => x.IsPopupOpenChanged, (bool v) => changes.Add(v)));

        Assert.Equal("menu", cut.Find(".c1-popup b").TextContent);
        Assert.False(cut.Find(".c1-popup-host").HasAttribute("hidden"));
        var init = JSInterop.Invocations["C1.Core.initPopup"].Single();
        Assert.Equal(("target-1", "MouseLeave"), ((string)init.Arguments[2], (string)init.Arguments[4]));
        Assert.Single(JSInterop.Invocations["C1.Core.openPopup"]);

        var reference = ((DotNetObjectReference<C1Popup.C1PopupReference>)init.Arguments[1]).Value;
        // The trigger with false closes the popup: it raises false, hides the host, drops the
        // content and calls `closePopup` once.
        cut.InvokeAsync(() => reference.OnTrigger(false)).Wait();

        Assert.Equal(new[] { false }, changes);
        Assert.True(cut.Find(".c1-popup-host").HasAttribute("hidden"));
        Assert.Empty(cut.FindAll(".c1-popup b"));
        Assert.Single(JSInterop.Invocations["C1.Core.closePopup"]);
    }
}
