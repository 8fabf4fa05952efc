/*
 * Checks three core pieces: the HTML button's attributes and its click path from script, the
 * per-instance values and change callbacks of a registered dependency property, and the mapping of
 * keyboard codes to key names.
 */
using Bunit;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class CoreTests : C1TestContext
{
    [Fact]
    public void HtmlButton_ClickRaisesClickWithModifierKeys_AndPassesClassAndStyle()
    {
        MouseEventArgs clicked = null;
        var cut = Render<C1HtmlButton>(p => p
            .Add(b => b.Class, "my-btn")
            .Add(b => b.Style, (C1Style)"color:red;")
            .Add(b => b.Click, (MouseEventArgs e) => clicked = e)
            .AddChildContent("Go"));

        var button = cut.Find("button");
        Assert.Equal("my-btn", button.GetAttribute("class"));
        Assert.Contains("color:red", button.GetAttribute("style"));
        Assert.Null(button.GetAttribute("disabled"));

        // The JS side calls OnButtonClickAsync on the reference handed over by initC1HtmlButton.
        var init = JSInterop.Invocations["C1.Core.initC1HtmlButton"].Single();
        // The second argument of the recorded init call is the .NET reference that the script side
        // would keep. Holding it lets the test play the browser's part.
        var reference = (DotNetObjectReference<C1HtmlButton.C1HtmlButtonReference>)init.Arguments[1];
        // As the asserts below show, the first three flags become Ctrl, Shift and Alt. InvokeAsync
        // runs the call on the renderer's dispatcher, and Wait blocks until it ends.
        cut.InvokeAsync(() => reference.Value.OnButtonClickAsync(true, false, true, false)).Wait();

        Assert.NotNull(clicked);
        Assert.True(clicked.CtrlKey);
        Assert.False(clicked.ShiftKey);
        Assert.True(clicked.AltKey);
        Assert.True(cut.Instance.IsInitialized);
    }

    [Fact]
    public void HtmlButton_Disabled_RendersDisabledButton()
    {
        var cut = Render<C1HtmlButton>(p => p.Add(b => b.Disabled, true));
        Assert.NotNull(cut.Find("button").GetAttribute("disabled"));
    }

    private class Owner : IDependencyObject
    {
        public readonly List<string> Log = new();

        /// <summary>
        /// The property defaults to 5. The first callback logs "changing" and the second "changed",
        /// each with the old and new values.
        /// </summary>
        public static readonly DependencyProperty CountProperty = DependencyPropertyEx.Register<Owner, int>("Count", 5,
            delegate (Owner o, int oldValue, int newValue) { o.Log.Add($"changing {oldValue}->{newValue}"); },
            delegate (Owner o, int oldValue, int newValue) { o.Log.Add($"changed {oldValue}->{newValue}"); }, null, false);
    }

    [Fact]
    public void DependencyProperty_CallbacksRunOnlyOnChange_AndClearRevertsToDefault()
    {
        var a = new Owner();
        var b = new Owner();
        Assert.Equal(5, (int)Owner.CountProperty.GetValue(a));

        // Writing the value it already reads, the default 5, fires no callback.
        Owner.CountProperty.SetValue(a, 5);
        Assert.Empty(a.Log);

        // Going from 5 to 7 fires both callbacks, with changing first. The value is stored per
        // instance, so b still reads 5.
        Owner.CountProperty.SetValue(a, 7, affectsUI: true);
        Assert.Equal(new[] { "changing 5->7", "changed 5->7" }, a.Log);
        Assert.Equal(7, Owner.CountProperty.GetValue(a));
        Assert.Equal(5, Owner.CountProperty.GetValue(b));

        Owner.CountProperty.SetValue(a, 7);
        Assert.Equal(2, a.Log.Count);

        // Clearing a falls back to 5 and logs 7->5. Clearing b, which never held a value, logs
        // nothing.
        Owner.CountProperty.ClearValue(a);
        Assert.Equal(5, Owner.CountProperty.GetValue(a));
        Assert.Equal("changed 7->5", a.Log.Last());

        Owner.CountProperty.ClearValue(b);
        Assert.Empty(b.Log);
    }

    /// <summary>
    /// A letter code passes through and NumpadAdd becomes Add. An empty code falls back to the key,
    /// uppercased as KeyC, and a null code with "Esc" gives Escape.
    /// </summary>
    [Theory]
    [InlineData("KeyA", "a", "KeyA")]
    [InlineData("NumpadAdd", "+", "Add")]
    [InlineData("ArrowDown", "ArrowDown", C1.Blazor.Core.Key.ArrowDown)]
    [InlineData("", "c", "KeyC")]
    [InlineData(null, "Esc", "Escape")]
    public void KeyboardEx_GetKey_MapsCodeToKeyName(string code, string key, string expected)
    {
        Assert.Equal(expected, new KeyboardEventArgs { Code = code, Key = key }.GetKey());
    }
}
