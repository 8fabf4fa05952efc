/*
 * Tests for the expander and accordion components, rendered with bUnit and driven by clicking the
 * `.c1-toggle-button` header, then checking markup, `IsExpanded` and the change callback.
 * `RenderAccordion` builds three `AccordionItem` children, A, B and C, through a `RenderFragment`,
 * and `ItemStates` reads their `IsExpanded` values in render order. This lets each accordion test
 * compare one array of three states across the expand modes. Elements are queried again after
 * every click, so each query reads the markup of the latest render.
 */
using Bunit;
using C1.Blazor.Accordion;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Xunit;

namespace C1.Blazor.Tests;

public class AccordionTests : C1TestContext
{
    [Fact]
    public void Expander_HeaderClickShowsAndHidesContent_AndReportsIsExpanded()
    {
        // Collects every value passed to `IsExpandedChanged`, in order, so the last assertion
        // checks both the number and the sequence of notifications.
        var changes = new List<bool>();
        var cut = Render<C1Expander>(p => p
            .Add(e => e.Header, "Details")
            .Add(e => e.IsExpandedChanged, (bool v) => changes.Add(v))
            .AddChildContent("<p class='body'>Hello</p>"));

        // Collapsed, the header text is inside the toggle button and the child content is absent
        // from the markup, not merely hidden.
        Assert.Contains("Details", cut.Find(".c1-toggle-button").TextContent);
        Assert.Empty(cut.FindAll("p.body"));
        // The first click expands and renders the content; the second collapses and removes it, so
        // `changes` ends as true, then false.
        cut.Find(".c1-toggle-button").Click();
        Assert.Equal("Hello", cut.Find("p.body").TextContent);
        cut.Find(".c1-toggle-button").Click();
        Assert.Empty(cut.FindAll("p.body"));
        Assert.Equal(new[] { true, false }, changes);
    }

    [Fact]
    public void Expander_RightWithIconLeft_PutsHeaderColumnFirstAndIconBeforeText()
    {
        var cut = Render<C1Expander>(p => p
            .Add(e => e.Header, "Side")
            .Add(e => e.ExpandDirection, ExpandDirection.Right)
            .Add(e => e.ExpandIconAlignment, ExpanderIconAlignment.Left)
            .Add(e => e.IsExpanded, true)
            .AddChildContent("<p class='body'>Panel</p>"));

        // With `ExpandDirection.Right` the outer div becomes a grid whose 50px header column comes
        // before the auto-sized content column.
        Assert.Contains("grid-template-columns:50px auto", cut.Find("div").GetAttribute("style"));
        var header = cut.Find(".c1-toggle-button");
        // `ExpandIconAlignment.Left` puts the svg icon ahead of the header text, and the expanded
        // right-direction icon carries a `rotate(90deg)` style.
        Assert.Equal("svg", header.FirstElementChild.LocalName);
        Assert.Contains("rotate(90deg)", header.FirstElementChild.GetAttribute("style"));
        Assert.Equal("Panel", cut.Find("p.body").TextContent);
    }

    [Fact]
    public void Expander_NotExpandable_StaysAsItIs()
    {
        var cut = Render<C1Expander>(p => p
            .Add(e => e.Header, "Locked")
            .Add(e => e.IsExpandable, false)
            .AddChildContent("<p class='body'>Hidden</p>"));

        // With `IsExpandable` false, a click leaves `IsExpanded` false, keeps the content out and
        // marks the header `aria-disabled="true"`.
        cut.Find(".c1-toggle-button").Click();
        Assert.False(cut.Instance.IsExpanded);
        Assert.Empty(cut.FindAll("p.body"));
        Assert.Equal("true", cut.Find(".c1-toggle-button").GetAttribute("aria-disabled"));

        // Re-rendering with only `IsExpandable` set to true lets the same header click expand it,
        // so the flag takes effect on a parameter update.
        cut.Render(p => p.Add(e => e.IsExpandable, true));
        cut.Find(".c1-toggle-button").Click();
        Assert.True(cut.Instance.IsExpanded);
    }

    [Fact]
    public void Accordion_One_OpeningAnItemClosesTheOthers_AndKeepsTheLastOpen()
    {
        // In `ExpandMode.One`, opening A and then C leaves only C expanded with only its paragraph
        // rendered; clicking C again keeps it open, so the last open item stays open.
        var cut = RenderAccordion(ExpandMode.One);
        var headers = cut.FindAll(".c1-toggle-button");
        headers[0].Click();
        cut.FindAll(".c1-toggle-button")[2].Click();
        Assert.Equal(new[] { false, false, true }, ItemStates(cut));
        Assert.Equal(new[] { "C content" }, cut.FindAll("p").Select(p => p.TextContent));

        cut.FindAll(".c1-toggle-button")[2].Click();
        Assert.Equal(new[] { false, false, true }, ItemStates(cut));
    }

    /// <summary>
    /// Both modes keep A and B open together. After closing A and then B, `Any` still has B open
    /// (true), while `Collapsible` closes it (false).
    /// </summary>
    [Theory]
    [InlineData(ExpandMode.Any, true)]
    [InlineData(ExpandMode.Collapsible, false)]
    public void Accordion_AnyAndCollapsible_KeepManyOpen_OnlyCollapsibleClosesTheLast(ExpandMode mode, bool lastStaysOpen)
    {
        var cut = RenderAccordion(mode);
        cut.FindAll(".c1-toggle-button")[0].Click();
        cut.FindAll(".c1-toggle-button")[1].Click();
        Assert.Equal(new[] { true, true, false }, ItemStates(cut));

        cut.FindAll(".c1-toggle-button")[0].Click();
        cut.FindAll(".c1-toggle-button")[1].Click();
        Assert.Equal(new[] { false, lastStaysOpen, false }, ItemStates(cut));
    }

    [Fact]
    public void Accordion_ExpandIconStyleAppliesToTheItems()
    {
        // The accordion's `ExpandIconStyle` reaches the svg inside each item header, where a width
        // of 20.0 renders as width:20px.
        var cut = RenderAccordion(ExpandMode.Any, new C1Style { Width = 20.0, Height = 20.0 });
        Assert.Contains("width:20px", cut.Find(".c1-toggle-button svg").GetAttribute("style"));
    }

    /// <summary>
    /// The fixed sequence numbers 0 to 2 repeat on each loop pass, the usual form for a loop in a
    /// render fragment; when no icon style is given, a null `ExpandIconStyle` is passed.
    /// </summary>
    private IRenderedComponent<C1Accordion> RenderAccordion(ExpandMode mode, C1Style expandIconStyle = null)
    {
        RenderFragment items = builder =>
        {
            foreach (string name in new[] { "A", "B", "C" })
            {
                builder.OpenComponent<AccordionItem>(0);
                builder.AddAttribute(1, nameof(AccordionItem.Header), name);
                builder.AddAttribute(2, nameof(AccordionItem.ChildContent), (RenderFragment)(b => b.AddMarkupContent(0, $"<p>{name} content</p>")));
                builder.CloseComponent();
            }
        };
        return Render<C1Accordion>(p => p
            .Add(a => a.ExpandMode, mode)
            .Add(a => a.ExpandIconStyle, expandIconStyle)
            .Add(a => a.ChildContent, items));
    }

    /// <summary>
    /// States come in the order `FindComponents` returns the items, which matches A, B, C here.
    /// </summary>
    private static bool[] ItemStates(IRenderedComponent<C1Accordion> cut)
    {
        return cut.FindComponents<AccordionItem>().Select(i => i.Instance.IsExpanded).ToArray();
    }
}
