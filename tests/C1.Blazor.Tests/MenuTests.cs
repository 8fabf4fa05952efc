/*
 * Builds menus from declared C1MenuItem components or from ItemsSource, then checks their
 * structure, keyboard handling, checking and closing. Item and Separator are render fragments that
 * nest items through ChildContent. RenderBar declares a File menu with a separator and a Recent
 * submenu, and an Edit menu with one checkable item. Key sends a key down and then a key up to the
 * .c1-menu element for each key in turn.
 */
using Bunit;
using C1.Blazor.Menu;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace C1.Blazor.Tests;

public class MenuTests : C1TestContext
{
    private static RenderFragment Item(string header, params RenderFragment[] children) => Item(header, false, children);

    /// <summary>
    /// Children are passed as ChildContent only when there are any. Each child fragment goes in at
    /// the same sequence number inside the loop.
    /// </summary>
    private static RenderFragment Item(string header, bool checkable, params RenderFragment[] children) => b =>
    {
        b.OpenComponent<C1MenuItem>(0);
        b.AddAttribute(1, nameof(C1MenuItem.Header), header);
        b.AddAttribute(2, nameof(C1MenuItem.IsCheckable), checkable);
        if (children.Length > 0)
        {
            b.AddAttribute(3, nameof(C1MenuItem.ChildContent), (RenderFragment)(cb =>
            {
                foreach (var child in children)
                {
                    cb.AddContent(4, child);
                }
            }));
        }
        b.CloseComponent();
    };

    private static readonly RenderFragment Separator = b =>
    {
        b.OpenComponent<C1MenuSeparator>(0);
        b.CloseComponent();
    };

    private IRenderedComponent<C1Menu> RenderBar(Action<C1MenuItem> selected)
    {
        return Render<C1Menu>(p => p
            .Add(m => m.TabIndex, 0)
            .Add(m => m.OnItemSelected, selected)
            .Add(m => m.ChildContent, b =>
            {
                // File holds New, Open, a separator and Recent, and Recent holds a.txt and b.txt.
                b.AddContent(0, Item("File", Item("New"), Item("Open"), Separator, Item("Recent", Item("a.txt"), Item("b.txt"))));
                b.AddContent(1, Item("Edit", Item("Word wrap", true)));
            }));
    }

    private static async Task Key<T>(IRenderedComponent<T> menu, params string[] keys)
        where T : IComponent
    {
        foreach (var key in keys)
        {
            await menu.Find(".c1-menu").KeyDownAsync(new KeyboardEventArgs { Key = key });
            await menu.Find(".c1-menu").KeyUpAsync(new KeyboardEventArgs { Key = key });
        }
    }

    [Fact]
    public void DeclaredItemsFormTheMenuBar()
    {
        var menu = RenderBar(_ => { });
        menu.WaitForAssertion(() => Assert.Equal(new[] { "File", "Edit" }, menu.FindAll(".c1-menu-item.is-master").Select(e => e.TextContent.Trim())));
        var file = menu.Instance.MenuItems[0];
        // The separator counts as one of File's four items.
        Assert.Equal(4, file.MenuItems.Count);
        Assert.IsType<C1MenuSeparator>(file.MenuItems[2]);
        // b.txt sits under Recent, which sits under File, so it is at level 2.
        Assert.Equal(2, file.MenuItems[3].MenuItems[1].Level);
    }

    [Fact]
    public async Task KeyboardOpensASubMenuAndEnterChoosesTheItem()
    {
        C1MenuItem chosen = null;
        var menu = RenderBar(mi => chosen = mi);
        int clicks = 0;
        menu.Instance.ItemClick += (s, e) => clicks++;
        menu.WaitForState(() => menu.FindAll(".c1-menu-item").Count > 0);

        // Three ArrowDowns end with the File submenu open and its second entry, Open, highlighted.
        await Key(menu, "ArrowDown", "ArrowDown", "ArrowDown");
        var file = menu.Instance.MenuItems[0];
        Assert.True(file.IsSubmenuOpen);
        Assert.True(file.MenuItems[1].IsHighlighted);

        // Enter picks Open: OnItemSelected receives it, ItemClick fires once and the submenu
        // closes.
        await Key(menu, "Enter");
        Assert.Equal("Open", chosen?.Header);
        Assert.Equal(1, clicks);
        Assert.False(file.IsSubmenuOpen);

        // Reopening with ArrowDown and then pressing Escape closes the submenu again.
        await Key(menu, "ArrowDown", "Escape");
        Assert.False(file.IsSubmenuOpen);
    }

    [Fact]
    public async Task CheckableItemTogglesItsCheck()
    {
        var menu = RenderBar(_ => { });
        menu.WaitForState(() => menu.FindAll(".c1-menu-item").Count > 0);
        var wrap = menu.Instance.MenuItems[1].MenuItems[0];

        // These keys move to Edit, open it and reach Word wrap, where Enter flips its check. The
        // same keys again flip it back.
        await Key(menu, "ArrowDown", "ArrowRight", "ArrowDown", "Enter");
        Assert.True(wrap.IsChecked);
        await Key(menu, "ArrowDown", "ArrowRight", "ArrowDown", "Enter");
        Assert.False(wrap.IsChecked);
    }

    [Fact]
    public void RadioItemsOfAGroupAreExclusive()
    {
        var a = new C1MenuItem { Header = "A", IsCheckable = true, GroupName = "g" };
        var b = new C1MenuItem { Header = "B", IsCheckable = true, GroupName = "g" };
        var c = new C1MenuItem { Header = "C", IsCheckable = true };
        var menu = Render<C1MenuList>(p => p.Add(m => m.ItemsSource, new List<C1MenuItem> { a, b, c }));
        var unchecks = new List<string>();
        menu.Instance.ItemUnchecked += (s, e) => unchecks.Add(e.MenuItem.Header);

        // A and B share group g, so checking B unchecks A and raises ItemUnchecked for A only. C
        // has no group and stays checked.
        a.IsChecked = true;
        c.IsChecked = true;
        b.IsChecked = true;
        Assert.False(a.IsChecked);
        Assert.True(b.IsChecked);
        Assert.True(c.IsChecked);
        Assert.Equal(new[] { "A" }, unchecks);
    }

    [Fact]
    public void ItemsSourceBuildsTheTreeFromPaths()
    {
        // ChildItemsPaths and DisplayMemberPaths name the Node properties used for children and
        // headers. Each built item keeps its source node as DataItem.
        var source = new[] { new Node("Animals", new Node("Cat"), new Node("Dog")), new Node("Stones") };
        var menu = Render<C1MenuList>(p => p
            .Add(m => m.ItemsSource, source)
            .Add(m => m.ChildItemsPaths, "Children")
            .Add(m => m.DisplayMemberPaths, "Name"));
        menu.WaitForAssertion(() => Assert.Equal(new[] { "Animals", "Stones" }, menu.FindAll(".c1-menu-item.is-master").Select(e => e.TextContent.Trim())));
        var animals = menu.Instance.MenuItems[0];
        Assert.Equal(new[] { "Cat", "Dog" }, animals.MenuItems.Select(m => m.Header));
        Assert.Same(source[0], animals.DataItem);
    }

    [Fact]
    public async Task ContextMenuClosesOnEscapeAndRaisesClosed()
    {
        int closed = 0;
        var menu = Render<C1ContextMenu>(p => p
            .Add(m => m.TabIndex, 0)
            .Add(m => m.ItemsSource, new List<C1MenuItem> { new C1MenuItem { Header = "Cut" }, new C1MenuItem { Header = "Copy" } })
            .Add(m => m.PlacementTargetQuery, "#box")
            .Add(m => m.Closed, (s, e) => closed++));
        menu.WaitForAssertion(() => Assert.Equal(2, menu.FindAll(".c1-context-menu .c1-menu-item").Count));

        // Escape closes the context menu, raises Closed once and removes its markup.
        await menu.Find(".c1-menu").KeyDownAsync(new KeyboardEventArgs { Key = "Escape" });
        Assert.Equal(1, closed);
        Assert.False(menu.Instance.IsOpen);
        menu.WaitForAssertion(() => Assert.Empty(menu.FindAll(".c1-context-menu")));
    }

    /// <summary>
    /// params lets a leaf node be written with no children argument.
    /// </summary>
    public record Node(string Name, params Node[] Children);
}
