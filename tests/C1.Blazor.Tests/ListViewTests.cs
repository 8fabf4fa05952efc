/*
 * Checks C1ListView<string> rendering, selection and data-change handling through bUnit, and tests
 * the C1RangeSelectionManager and C1OrderedSet helpers on their own. RenderList binds a source
 * with a template that prints each string and waits for the first items to appear. Click sends a
 * mouse click, with optional ctrl and shift, to the item with a given item-index. Selection is
 * observed through SelectionChanged and copied into a list of indices.
 */
using Bunit;
using C1.Blazor.Core;
using C1.Blazor.ListView;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class ListViewTests : C1TestContext
{
    /// <summary>
    /// 1000 items, enough that only part of the list is rendered.
    /// </summary>
    private static readonly List<string> Names = Enumerable.Range(0, 1000).Select(i => "Item " + i).ToList();

    private IRenderedComponent<C1ListView<string>> RenderList(object source, Action<ComponentParameterCollectionBuilder<C1ListView<string>>> more = null)
    {
        var list = Render<C1ListView<string>>(p =>
        {
            p.Add(l => l.ItemsSource, (System.Collections.IEnumerable)source);
            p.Add(l => l.ItemTemplate, s => b => b.AddContent(0, s));
            more?.Invoke(p);
        });
        // Returns only once at least one item is in the markup, so later Finds have something to
        // hit.
        list.WaitForState(() => list.FindAll(".c1-list-view-item").Count > 0);
        return list;
    }

    private static Task Click(IRenderedComponent<C1ListView<string>> list, int index, bool ctrl = false, bool shift = false)
    {
        return list.Find($".c1-list-view-item[item-index=\"{index}\"]").ClickAsync(new MouseEventArgs { CtrlKey = ctrl, ShiftKey = shift });
    }

    [Fact]
    public void RendersOnlyTheItemsInView()
    {
        var list = RenderList(Names);
        var rows = list.FindAll(".c1-list-view-item");
        Assert.True(rows.Count < 100, $"{rows.Count} rows rendered");
        Assert.Equal("Item 0", rows[0].TextContent);
        // The panel height covers all 1000 items at 40px each, while far fewer items are rendered.
        Assert.Contains("height:40000px", list.Find(".c1-list-view-panel").GetAttribute("style"));
    }

    [Fact]
    public async Task ClickCtrlAndShiftSelectInMultiRangeMode()
    {
        List<int> selection = null;
        var list = RenderList(Names, p => p
            .Add(l => l.SelectionMode, C1SelectionMode.MultiRange)
            .Add(l => l.SelectionChanged, s => selection = s.ToList()));

        // Trace: 1 alone; shift to 4 fills 1-4; ctrl on 2 removes it; a plain click on 6 replaces
        // everything.
        await Click(list, 1);
        Assert.Equal(new[] { 1 }, selection);
        await Click(list, 4, shift: true);
        Assert.Equal(new[] { 1, 2, 3, 4 }, selection);
        await Click(list, 2, ctrl: true);
        Assert.Equal(new[] { 1, 3, 4 }, selection);
        await Click(list, 6);
        Assert.Equal(new[] { 6 }, selection);
    }

    [Fact]
    public async Task AssignedSelectionReplacesTheViewsSelection()
    {
        List<int> selection = null;
        var list = RenderList(Names, p => p
            .Add(l => l.SelectionMode, C1SelectionMode.MultiRange)
            .Add(l => l.SelectionChanged, s => selection = s.ToList()));

        await Click(list, 3);
        // An assigned set replaces the view's selection: (2,4) is the range 2-4, and (6,6) then
        // leaves only 6.
        list.Render(p => p.Add(l => l.Selection, new C1OrderedSet(2, 4)));
        Assert.Equal(new[] { 2, 3, 4 }, selection);
        list.Render(p => p.Add(l => l.Selection, new C1OrderedSet(6, 6)));
        Assert.Equal(new[] { 6 }, selection);
    }

    [Fact]
    public async Task ArrowHomeAndEndKeysMoveTheSelection()
    {
        List<int> selection = null;
        var list = RenderList(Names, p => p.Add(l => l.SelectionChanged, s => selection = s.ToList()));
        // Keys reach the list through the scroll viewer's .NET reference, the second argument of
        // the first initScrollViewer call.
        var scroller = (DotNetObjectReference<C1ScrollViewer.C1ScrollViewerReference>)JSInterop.Invocations["C1.Core.initScrollViewer"][0].Arguments[1];
        Task Key(string key) => scroller.Value.OnKey("keydown", key, key, 0, false, false, false, false, false, 2, "");

        await Click(list, 3);
        // From the clicked 3, ArrowDown goes to 4, End to the last index 999, and Home to 0.
        await Key("ArrowDown");
        Assert.Equal(new[] { 4 }, selection);
        await Key("End");
        Assert.Equal(new[] { 999 }, selection);
        await Key("Home");
        Assert.Equal(new[] { 0 }, selection);
    }

    [Fact]
    public async Task GroupingAfterBindingShowsHeadersAndUngroupingRemovesThem()
    {
        var source = new C1DataCollection<object>(Names.Take(6).ToList());
        var list = RenderList(source);
        // All six strings have length 6, so grouping by Length yields one header "6" plus six
        // items, 7 elements. The empty description array below removes the grouping.
        await list.InvokeAsync(() => source.GroupAsync("Length"));
        list.WaitForAssertion(() => Assert.Equal(7, list.FindAll(".c1-list-view-item").Count));
        Assert.Equal("6", list.FindAll(".c1-list-view-item")[0].TextContent);
        await list.InvokeAsync(() => source.GroupAsync(new GroupDescription[0]));
        list.WaitForAssertion(() => Assert.Equal("Item 0", list.FindAll(".c1-list-view-item")[0].TextContent));
    }

    [Fact]
    public async Task RemovingSeveralItemsAtOnceMovesTheSelectionByTheirCount()
    {
        List<int> selection = null;
        var source = new C1DataCollection<object>(Names.Take(10).ToList());
        var list = RenderList(source, p => p.Add(l => l.SelectionChanged, s => selection = s.ToList()));
        await Click(list, 5);
        // Three items removed before index 5 move the selection to 5 - 3 = 2.
        await list.InvokeAsync(() => source.RemoveRangeAsync(0, 3));
        Assert.Equal(new[] { 2 }, selection);
    }

    [Fact]
    public void SelectionManagerAppliesCtrlShiftAndSingleRules()
    {
        var manager = new C1RangeSelectionManager { SelectionMode = C1SelectionMode.MultiRange };
        int raised = 0;
        manager.SelectionChanged += (s, e) => raised++;

        // Trace: 2 alone; 5 with the last flag extends to 2-5; 9 with the third flag is added; 11
        // with both flags extends 9-11 and keeps the rest.
        manager.HandleSelectionChange(2, true, false, false);
        manager.HandleSelectionChange(5, true, false, true);
        manager.HandleSelectionChange(9, true, true, false);
        manager.HandleSelectionChange(11, true, true, true);
        Assert.Equal(new[] { 2, 3, 4, 5, 9, 10, 11 }, manager.SelectedItems);

        // Clearing 4 with the third flag removes only 4. Index -1 changes nothing, so the six
        // calls raise five events.
        manager.HandleSelectionChange(4, false, true, false);
        manager.HandleSelectionChange(-1, true, false, false);
        Assert.Equal(new[] { 2, 3, 5, 9, 10, 11 }, manager.SelectedItems);
        Assert.Equal(5, raised);

        manager.SelectionMode = C1SelectionMode.Single;
        // Single mode keeps only 3 whatever the flags, and clearing 3 leaves nothing selected.
        manager.HandleSelectionChange(3, true, true, true);
        Assert.Equal(new[] { 3 }, manager.SelectedItems);
        manager.HandleSelectionChange(3, false, true, false);
        Assert.Empty(manager.SelectedItems);
    }

    [Fact]
    public void SelectionShiftsOnInsertAndShrinksOnRemove()
    {
        var manager = new C1RangeSelectionManager { SelectionMode = C1SelectionMode.MultiRange };
        foreach (var i in new[] { 2, 3, 5, 9 })
        {
            manager.HandleSelectionChange(i, true, true, false);
        }
        // Indices from 3 up move by 2, so [2,3,5,9] becomes [2,5,7,11].
        manager.Shift(3, 2);
        Assert.Equal(new[] { 2, 5, 7, 11 }, manager.SelectedItems);
        // Removing indices 0-2 drops 2 and moves the rest down by 3: 5, 7 and 11 become 2, 4 and
        // 8.
        manager.Shrink(0, 3);
        Assert.Equal(new[] { 2, 4, 8 }, manager.SelectedItems);
        manager.ClearSelection();
        Assert.Empty(manager.SelectedItems);
    }

    [Fact]
    public void OrderedSetMergesAndSplitsRanges()
    {
        // The range 3-5 plus 7 and 6 merges into one range, printed "3-7". Removing 5 splits it,
        // and a second remove finds nothing.
        var set = new C1OrderedSet(3, 5) { 7, 6 };
        Assert.Equal("3-7", set.ToString());
        Assert.True(set.Remove(5));
        Assert.False(set.Remove(5));
        Assert.Equal(new[] { 3, 4, 6, 7 }, set);
        Assert.Equal(4, set.Count);
        Assert.DoesNotContain(5, set);
    }
}
