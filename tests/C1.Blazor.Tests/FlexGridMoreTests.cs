/*
 * Exercises FlexGrid features beyond the basics by rendering a grid per scenario with bUnit and
 * asserting on both the rendered markup and the grid's own rows and columns. RenderGrid turns off
 * virtualization and column auto-generation and uses the three columns from Columns unless given
 * others. Tap and the manipulation tests drive the grid through the .NET objects it hands to its
 * JavaScript setup calls, as the browser would. Names reads the visible bound rows back as
 * customer names, so most assertions check filtering, sorting or grouping by the names left in the
 * grid.
 */
using System.Collections.ObjectModel;
using Bunit;
using C1.Blazor.Core;
using C1.Blazor.Grid;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class FlexGridMoreTests : C1TestContext
{
    public class Customer
    {
        public string Name { get; set; }
        public string Country { get; set; }
        public double Amount { get; set; }
        public List<Customer> Children { get; set; }
    }

    /// <summary>
    /// Four customers, three in Italy and one in Spain, with amounts 10 to 40 that sum to 100. The
    /// lowercase "ben" lets the match-case tests tell case-sensitive from case-insensitive
    /// filtering.
    /// </summary>
    private static ObservableCollection<Customer> Customers() => new(new[]
    {
        new Customer { Name = "Ana", Country = "Italy", Amount = 10 },
        new Customer { Name = "ben", Country = "Italy", Amount = 20 },
        new Customer { Name = "Carla", Country = "Spain", Amount = 30 },
        new Customer { Name = "Dan", Country = "Italy", Amount = 40 },
    });

    /// <summary>
    /// Only Amount gets the aggregate and only Country can merge. Reusing the same sequence numbers
    /// on each loop pass keeps every column at the same frame positions.
    /// </summary>
    private static RenderFragment Columns(GridAggregate aggregate = GridAggregate.None, bool merge = false) => b =>
    {
        foreach (var name in new[] { "Name", "Country", "Amount" })
        {
            b.OpenComponent<GridColumn>(0);
            b.AddAttribute(1, nameof(GridColumn.Binding), name);
            b.AddAttribute(2, nameof(GridColumn.Aggregate), name == "Amount" ? aggregate : GridAggregate.None);
            b.AddAttribute(3, nameof(GridColumn.AllowMerging), merge && name == "Country");
            b.CloseComponent();
        }
    };

    /// <summary>
    /// Callers add their attributes starting at sequence 1, since 0 is the component itself.
    /// </summary>
    private static RenderFragment Row<T>(Action<RenderTreeBuilder> attributes = null) where T : GridRow => b =>
    {
        b.OpenComponent<T>(0);
        attributes?.Invoke(b);
        b.CloseComponent();
    };

    /// <summary>
    /// The source is cast to IEnumerable so that lists, arrays and C1DataCollection instances all
    /// fit ItemsSource. Rendering finishes asynchronously, so the wait for DOM row 1 keeps later
    /// lookups from running against an empty grid. Row 0 is the column header, and row 1 is the
    /// filter row when one is added.
    /// </summary>
    private IRenderedComponent<FlexGrid> RenderGrid(object source, Action<ComponentParameterCollectionBuilder<FlexGrid>> more = null, RenderFragment columns = null)
    {
        var cut = Render<FlexGrid>(p =>
        {
            p.Add(g => g.ItemsSource, (System.Collections.IEnumerable)source).Add(g => g.IsVirtualizationEnabled, false)
             .Add(g => g.AutoGenerateColumns, false).Add(g => g.FlexGridColumns, columns ?? Columns());
            more?.Invoke(p);
        });
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("[row-index='1']")));
        return cut;
    }

    private static string Cell(IRenderedComponent<FlexGrid> cut, int row, int column)
        => cut.Find($"[row-index='{row}'][col-index='{column}']").TextContent.Trim();

    /// <summary>
    /// Group, filter, loading and hidden rows are left out, and the order follows the grid's rows,
    /// so the result reflects sorting, filtering and collapsing.
    /// </summary>
    private static string[] Names(FlexGrid grid) => grid.Rows.Where(r => r is GridBoundRow && r.ActualIsVisible).Select(r => ((Customer)r.DataItem).Name).ToArray();

    /// <summary>
    /// Uses the last initGridControl call because some tests render several grids and must reach
    /// the newest one. The interop object is the third argument, and every flag passed after the
    /// column is false.
    /// </summary>
    private void Tap(string kind, int row, int column, string pointer = "mouse", int button = 0)
    {
        var init = JSInterop.Invocations["C1.Grid.initGridControl"].Last();
        ((DotNetObjectReference<C1GridControl.GridControlInterop>)init.Arguments[2]).Value
            .OnCellPointer(kind, row, column, pointer, button, 0, false, false, false, false).Wait();
    }

    [Fact]
    public void FilterRow_FiltersByContains_AndHonoursMatchCaseAndWholeWord()
    {
        // A zero Delay applies the filter as soon as the text changes. "AN" matches Ana and Dan by
        // case-insensitive containment, while Carla and ben lack "an".
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridRows, Row<GridFilterRow>(b => b.AddAttribute(1, "Delay", TimeSpan.Zero))));
        cut.Find("[row-index='1'][col-index='0'] input").Input("AN");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ana", "Dan" }, Names(cut.Instance)));

        // With MatchCase, "B" matches nothing because the only b is in lowercase "ben".
        var strict = RenderGrid(Customers(), p => p.Add(g => g.FlexGridRows, Row<GridFilterRow>(b =>
        {
            b.AddAttribute(1, "Delay", TimeSpan.Zero);
            b.AddAttribute(2, nameof(GridFilterRow.MatchCase), true);
        })));
        strict.Find("[row-index='1'][col-index='0'] input").Input("B");
        strict.WaitForAssertion(() => Assert.Empty(Names(strict.Instance)));

        // With whole-word matching, "dan" still matches Dan regardless of case, but "an" matches
        // no complete name.
        var whole = RenderGrid(Customers(), p => p.Add(g => g.FlexGridRows, Row<GridFilterRow>(b =>
        {
            b.AddAttribute(1, "Delay", TimeSpan.Zero);
            b.AddAttribute(2, nameof(GridFilterRow.MatchWholeWord), true);
        })));
        whole.Find("[row-index='1'][col-index='0'] input").Input("dan");
        whole.WaitForAssertion(() => Assert.Equal(new[] { "Dan" }, Names(whole.Instance)));
        whole.Find("[row-index='1'][col-index='0'] input").Input("an");
        whole.WaitForAssertion(() => Assert.Empty(Names(whole.Instance)));
    }

    [Fact]
    public void CursorCell_UsesTheCursorStyleColors_OverTheSelectionOnes()
    {
        // The cell style is compared with spaces removed, and the ";color:" prefix keeps the
        // second check from matching inside "background-color".
        var cut = RenderGrid(Customers(), p => p.Add(g => g.CursorStyle, "background-color:#ff0000;color:#00ff00")
            .Add(g => g.SelectionForeground, C1Color.Parse("#0000ff")));
        Tap("tap", 2, 1);
        cut.WaitForAssertion(() => Assert.Contains("background-color:#ff0000", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style").Replace(" ", "")));
        Assert.Contains(";color:#00ff00", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style").Replace(" ", ""));
    }

    [Fact]
    public async Task GroupRowPosition_MovesTheGroupRowsOfEveryLevel()
    {
        var data = new C1DataCollection<object>(Customers());
        // Two grouping levels: Country, then Name within each country.
        await data.GroupAsync("Country", "Name");
        var cut = RenderGrid(data);
        // With two levels, row 0 is the Italy group and row 1 is the inner group for Ana.
        Assert.IsType<GridGroupRow>(cut.Instance.Rows[1]);

        // After the switch, row 0 is Ana's data row, so the top-level group row moved as well, and
        // the inner group row now follows its data.
        cut.Render(p => p.Add(g => g.GroupRowPosition, GridGroupRowPosition.BelowData));
        Assert.IsType<GridBoundRow>(cut.Instance.Rows[0]);
        Assert.IsType<GridGroupRow>(cut.Instance.Rows[1]);
    }

    [Theory]
    [InlineData(false, "ital", 3)]
    [InlineData(true, "ital", 0)]
    [InlineData(true, "Italia", 3)]
    public void FilterRow_UsesEqualToAnyForMappedColumns_AndMatchWholeWord(bool wholeWord, string text, int expected)
    {
        // The map shows "Italia" for the stored value "Italy", so the filter row has to match on
        // labels.
        var map = new GridDataMap
        {
            ItemsSource = new[] { new { Code = "Italy", Label = "Italia" }, new { Code = "Spain", Label = "España" } },
            DisplayMemberPath = "Label",
            SelectedValuePath = "Code",
        };
        RenderFragment columns = b =>
        {
            b.OpenComponent<GridColumn>(0);
            b.AddAttribute(1, nameof(GridColumn.Binding), "Country");
            b.AddAttribute(2, nameof(GridColumn.DataMap), map);
            b.CloseComponent();
        };
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridRows, Row<GridFilterRow>(b =>
        {
            b.AddAttribute(1, "Delay", TimeSpan.Zero);
            b.AddAttribute(2, nameof(GridFilterRow.MatchWholeWord), wholeWord);
        })), columns);
        // DOM row 2 is the first data row, below the header and the filter row.
        Assert.Equal("Italia", Cell(cut, 2, 0));
        cut.Find("[row-index='1'][col-index='0'] input").Input(text);
        // Whatever the text, a mapped column filters with EqualToAny. "ital" matches "Italia" by
        // containment, so all three Italy customers stay. With whole-word matching it keeps none,
        // and "Italia" keeps all three.
        cut.WaitForAssertion(() => Assert.Equal(FilterOperation.EqualToAny, ((FilterOperationExpression)cut.Instance.DataCollection.GetFilterExpression()).FilterOperation));
        Assert.Equal(expected, Names(cut.Instance).Length);
    }

    [Fact]
    public void FilterRow_AutoCompleteSuggestsAValue()
    {
        // No Delay is set here, so the WaitForAssertion calls absorb the default delay.
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridRows, Row<GridFilterRow>(b => b.AddAttribute(1, nameof(GridFilterRow.AutoComplete), true))));
        // Typing "sp" in the Country filter completes to "Spain" in the input and filters down to
        // Carla.
        cut.Find("[row-index='1'][col-index='1'] input").Input("sp");
        cut.WaitForAssertion(() => Assert.Equal("Spain", cut.Find("[row-index='1'][col-index='1'] input").GetAttribute("value")));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Carla" }, Names(cut.Instance)));
    }

    [Fact]
    public void OptionsMenu_SortsAndCanBeReplaced()
    {
        // The loading handler replaces only Country's menu content; the other columns keep the
        // default items.
        var cut = RenderGrid(Customers(), p => p.Add(g => g.ColumnOptionsMenuVisibility, GridColumnOptionsMenuVisibility.Visible)
            .Add(g => g.ColumnOptionsLoading, (s, e) =>
            {
                if (e.Column.Binding == "Country")
                {
                    e.Content = b => b.AddContent(0, "custom options");
                }
            }));
        cut.Find("[row-index='0'][col-index='2'] .c1-dropdown-button").Click();
        // Amount's default menu has two items, and the second sorts descending: 40, 30, 20, 10
        // gives Dan, Carla, ben, Ana.
        cut.WaitForState(() => cut.FindAll("[row-index='0'][col-index='2'] .grid-column-options-item").Count == 2);
        cut.FindAll("[row-index='0'][col-index='2'] .grid-column-options-item")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Dan", "Carla", "ben", "Ana" }, Names(cut.Instance)));

        cut.Find("[row-index='0'][col-index='1'] .c1-dropdown-button").Click();
        cut.WaitForAssertion(() => Assert.Contains("custom options", cut.Find("[row-index='0'][col-index='1']").TextContent));
    }

    [Fact]
    public void ColumnFilter_CombinesWithTheFilterRow_AndClearsOnlyItsColumn()
    {
        // The funnel template marks filtered columns, so Funnels can read which filter-row cells
        // show it.
        var cut = RenderGrid(Customers(), p => p.Add(g => g.ColumnOptionsMenuVisibility, GridColumnOptionsMenuVisibility.Visible)
            .Add(g => g.FilterIconTemplate, style => b => b.AddMarkupContent(0, "<i class='funnel'></i>"))
            .Add(g => g.FlexGridRows, Row<GridFilterRow>(b => b.AddAttribute(1, "Delay", TimeSpan.Zero))));
        string[] Funnels() => cut.FindAll("[row-index='1']").Where(c => c.QuerySelector(".funnel") != null).Select(c => c.GetAttribute("col-index")).ToArray();
        // "a" keeps Ana, Carla and Dan but drops ben, and puts the funnel on column 0 only.
        cut.Find("[row-index='1'][col-index='0'] input").Input("a");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ana", "Carla", "Dan" }, Names(cut.Instance)));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "0" }, Funnels()));

        cut.Find("[row-index='0'][col-index='1'] .c1-dropdown-button").Click();
        // The Country menu holds one data filter, a checklist over the column's values. Unchecking
        // runs through InvokeAsync so that it executes on the renderer's dispatcher.
        var country = (C1.Blazor.DataFilter.ChecklistFilter)cut.WaitForComponent<C1.Blazor.DataFilter.C1DataFilter>().Instance.Filters.Single();
        cut.InvokeAsync(() => country.SetItemChecked(country.Items.First(i => (string)i.Value == "Spain"), false)).Wait();
        // The first button applies the filter. Spain goes and the filter-row text still holds,
        // leaving Ana and Dan with funnels on columns 0 and 1.
        cut.FindAll(".grid-column-options-buttons button")[0].Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ana", "Dan" }, Names(cut.Instance)));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "0", "1" }, Funnels()));

        cut.Find("[row-index='0'][col-index='1'] .c1-dropdown-button").Click();
        cut.WaitForState(() => cut.FindAll(".grid-column-options-buttons button").Count == 2);
        // The second button clears only the Country filter, so Carla returns while "a" still hides
        // ben.
        cut.FindAll(".grid-column-options-buttons button")[1].Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ana", "Carla", "Dan" }, Names(cut.Instance)));
    }

    [Fact]
    public async Task Grouping_ShowsCountAndSum_CollapsesAndMovesSummaries()
    {
        var data = new C1DataCollection<object>(Customers());
        await data.GroupAsync("Country");
        var cut = RenderGrid(data, columns: Columns(GridAggregate.Sum));
        var grid = cut.Instance;
        // The Italy group row shows its count and the Amount sum: 10 + 20 + 40 = 70.
        Assert.Equal("Italy (3 items)", Cell(cut, 1, 0));
        Assert.Equal("70", Cell(cut, 1, 2));

        // Collapsing Italy leaves only Carla visible, and CollapseGroups(0) then collapses every
        // top-level group, leaving none.
        cut.Find("[row-index='1'] .c1-toggle-button").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Carla" }, Names(grid)));
        await cut.InvokeAsync(() => grid.CollapseGroups(0));
        Assert.Empty(Names(grid));

        // With summaries at the bottom, each of the two groups gets a summaries row, and Italy's
        // still holds 70.
        cut.Render(p => p.Add(g => g.GroupSummariesPosition, GridGroupSummariesPosition.Bottom));
        var summaries = grid.Rows.Where(r => r.GetType().Name == "GridGroupSummariesRow").ToList();
        Assert.Equal(2, summaries.Count);
        Assert.Equal(70d, grid.GetCellValue(GridCellType.Cell, summaries[0], grid.Columns[2]));

        // With group rows below the data, the first row is a data row, and index 4 follows Italy's
        // three data rows and its summaries row.
        cut.Render(p => p.Add(g => g.GroupRowPosition, GridGroupRowPosition.BelowData));
        Assert.IsType<GridBoundRow>(grid.Rows[0]);
        Assert.IsType<GridGroupRow>(grid.Rows[4]);
    }

    /// <summary>
    /// Over 10, 20, 30 and 40: Count is 4, Average is 100 / 4 = 25, and Range is 40 - 10 = 30.
    /// VarPop is (225 + 25 + 25 + 225) / 4 = 125, using deviations from the mean of 25.
    /// </summary>
    [Theory]
    [InlineData(GridAggregate.Count, "4")]
    [InlineData(GridAggregate.Average, "25")]
    [InlineData(GridAggregate.Range, "30")]
    [InlineData(GridAggregate.VarPop, "125")]
    public void SummaryRow_ComputesAggregates(GridAggregate aggregate, string expected)
    {
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridColumnFooterRows, Row<GridSummaryRow>()), Columns(aggregate));
        cut.WaitForAssertion(() => Assert.Equal(expected, cut.Find(".flexgrid-column-footer[col-index='2']").TextContent.Trim()));
    }

    [Fact]
    public void SummaryCell_OptionsMenuPicksAnotherAggregate()
    {
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridColumnFooterRows, Row<GridSummaryRow>())
            .Add(g => g.ColumnOptionsMenuVisibility, GridColumnOptionsMenuVisibility.Visible), Columns(GridAggregate.Sum));
        const string footer = ".flexgrid-column-footer[col-index='2']";
        // The footer starts with the Sum of 100.
        cut.WaitForAssertion(() => Assert.StartsWith("100", cut.Find(footer).TextContent.Trim()));
        // the grid renders its cells again (as it does in a browser) before the menu opens
        cut.InvokeAsync(() => cut.Instance.Refresh()).Wait();
        cut.Find(footer + " .c1-dropdown-button").Click();
        cut.WaitForState(() => cut.FindAll(footer + " .grid-column-options-item").Count > 0);
        // Picking Maximum swaps the aggregate to 40 and closes the menu.
        cut.FindAll(footer + " .grid-column-options-item").Single(e => e.TextContent == "Maximum").Click();
        cut.WaitForAssertion(() => Assert.Equal("40", cut.Find(footer + " span").TextContent.Trim()));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(footer + " .grid-column-options-item")));
    }

    [Fact]
    public void Merging_JoinsEqualNeighbours_OnlyInMergingColumns()
    {
        // Merging needs both the grid setting and the column's AllowMerging, so only Country can
        // merge.
        var cut = RenderGrid(Customers(), p => p.Add(g => g.AllowMerging, GridAllowMerging.Cells), Columns(merge: true));
        // Ana and ben share Italy in consecutive rows, so DOM row 1 spans two rows. Dan's Italy in
        // row 4 follows Carla's Spain and stays on its own.
        var italy = cut.Find("[row-index='1'][col-index='1']");
        Assert.Contains("merged-cell", italy.ClassName);
        Assert.Contains("span 2", italy.GetAttribute("style"));
        Assert.DoesNotContain("merged-cell", cut.Find("[row-index='4'][col-index='1']").ClassName);
        Assert.Empty(cut.FindAll("[col-index='0'].merged-cell"));

        // Without the grid-level setting, nothing merges even though Country allows it.
        var off = RenderGrid(Customers(), columns: Columns(merge: true));
        Assert.Empty(off.FindAll(".merged-cell"));
    }

    /// <summary>
    /// Grows the wrapped collection in place, so the grid sees the new items through the
    /// collection's change events.
    /// </summary>
    public class Paged : C1DataCollection<object>, ISupportIncrementalLoading
    {
        private readonly ObservableCollection<Customer> _items;

        public Paged(ObservableCollection<Customer> items) : base(items) => _items = items;

        /// <summary>
        /// More items exist until the collection reaches 8, so starting from 4 one load is enough.
        /// </summary>
        public bool HasMoreItems => _items.Count < 8;

        /// <summary>
        /// Each call appends the same four customers, whatever count or cancellation token is
        /// passed.
        /// </summary>
        public Task LoadMoreItemsAsync(int? count = null, CancellationToken cancellationToken = default)
        {
            foreach (var c in Customers())
            {
                _items.Add(c);
            }
            return Task.CompletedTask;
        }
    }

    [Fact]
    public void IncrementalLoadingRow_LoadsUntilNoMoreItems_ThenHides()
    {
        var cut = RenderGrid(new Paged(Customers()), p => p.Add(g => g.FlexGridRows, Row<GridIncrementalLoadingRow>()));
        // The grid keeps loading until HasMoreItems is false, which happens at 8 items, and then
        // the loading row becomes invisible.
        cut.WaitForAssertion(() => Assert.Equal(8, Names(cut.Instance).Length));
        var row = cut.Instance.Rows.Last();
        Assert.IsType<GridIncrementalLoadingRow>(row);
        cut.WaitForAssertion(() => Assert.False(row.IsVisible));
    }

    /// <summary>
    /// Collapsed creates all seven nodes up front (A, A1, A2, A2x, B, C and C1). OnDemand creates
    /// only the three top-level rows until a node is expanded.
    /// </summary>
    [Theory]
    [InlineData(GridTreeExpandMode.Collapsed, 7)]
    [InlineData(GridTreeExpandMode.OnDemand, 3)]
    public void Tree_ShowsChildItems_ExpandsAndCollapses(GridTreeExpandMode mode, int rowsBeforeExpanding)
    {
        var tree = new List<Customer>
        {
            new() { Name = "A", Children = new() { new() { Name = "A1" }, new() { Name = "A2", Children = new() { new() { Name = "A2x" } } } } },
            new() { Name = "B", Children = new() },
            new() { Name = "C", Children = new() { new() { Name = "C1" } } },
        };
        var cut = RenderGrid(tree, p => p.Add(g => g.ChildItemsPath, "Children").Add(g => g.TreeExpandMode, mode));
        var grid = cut.Instance;
        Assert.Equal(rowsBeforeExpanding, grid.Rows.Count);
        Assert.Equal(new[] { "A", "B", "C" }, grid.Rows.Where(r => r.ActualIsVisible).Select(r => ((Customer)r.DataItem).Name));

        // Toggling A reveals A1 and A2 at level 1, while A2x stays hidden under the
        // still-collapsed A2.
        cut.Find("[row-index='1'] .c1-toggle-button").Click();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "A", "A1", "A2", "B", "C" }, grid.Rows.Where(r => r.ActualIsVisible).Select(r => ((Customer)r.DataItem).Name)));
        var a1 = grid.Rows.Single(r => ((Customer)r.DataItem).Name == "A1");
        Assert.IsAssignableFrom<GridBoundRow>(a1);
        Assert.Equal(1, a1.Level);
        // A has children, so its row is a group row, while leaves stay bound rows.
        Assert.IsType<GridGroupRow>(grid.Rows[0]);
        // each level indents by the same step, for nodes (A, A2) and leaves (B, A1); cells without their own padding have 6px
        double Padding(string name) => new C1Style(cut.FindAll("[col-index='0']").Single(c => c.TextContent.Trim() == name).GetAttribute("style")).Padding?.Left ?? 6;
        Assert.Equal(new[] { 14d, 14d }, new[] { Padding("A2") - Padding("A"), Padding("A1") - Padding("B") });
    }

    [Fact]
    public void SelectionMenu_OpensOnRightTapOrLongPress_AndIsExtensible()
    {
        // The handler adds "Mine" after the built-in items, and a tap with button 2 opens the
        // menu.
        var cut = RenderGrid(Customers(), p => p.Add(g => g.SelectionMode, GridSelectionMode.RowRange));
        cut.Instance.CreatingSelectionMenu += (s, e) => e.Menu.Items.Add(new C1.Blazor.Menu.C1MenuItem { Header = "Mine" });
        Tap("tap", 1, 0, button: 2);
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Select All", "Cut", "Copy", "Delete", "Mine" },
            cut.FindAll(".c1-context-menu .c1-menu-item .header-container").Select(e => e.TextContent.Trim())));
        // the menu items take clicks through their script: call it back as the browser would (Delete is the 4th item)
        var item = JSInterop.Invocations["C1.Menu.initMenuItemView"].TakeLast(5).ElementAt(3).Arguments[1];
        // The reference's generic type isn't visible here, so Value and OnClick are reached by
        // reflection.
        var target = item.GetType().GetProperty("Value").GetValue(item);
        cut.InvokeAsync(() => target.GetType().GetMethod("OnClick").Invoke(target, new object[] { "{}" }));
        // Deleting removes the selected first row, Ana, and the menu closes.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "ben", "Carla", "Dan" }, Names(cut.Instance)));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".c1-context-menu")));

        // A touch long-press opens the same menu without a right button.
        Tap("longpress", 1, 0, "touch");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".c1-context-menu")));
    }

    [Fact]
    public void ResizingAndDragging_ChangeWidthAndOrder_WhenAllowed()
    {
        var cut = RenderGrid(Customers(), p => p.Add(g => g.AllowResizing, GridAllowResizing.Columns).Add(g => g.AllowDragging, GridAllowDragging.Columns));
        var resized = 0;
        cut.Instance.ResizedColumn = (s, e) => resized++;
        // Manipulation goes through the object handed to initGridManipulation; Single asserts it
        // was set up only once.
        var reference = JSInterop.Invocations["C1.Grid.initGridManipulation"].Single().Arguments[2];
        var view = reference.GetType().GetProperty("Value").GetValue(reference);
        // Resizing sets column 1 to 210 pixels and raises ResizedColumn exactly once. The drop
        // then moves Name to the end.
        Assert.True(Call(view, "ResizeColumn", 0, 1, 210d));
        Assert.Equal(210, cut.Instance.Columns[1].Width.Value);
        Assert.Equal(1, resized);
        Assert.True(Call(view, "DropColumn", 0, 0, 2));
        Assert.Equal(new[] { "Country", "Amount", "Name" }, cut.Instance.Columns.Select(c => c.Binding));

        // Once resizing and dragging are turned off, the same calls return false.
        cut.Render(p => p.Add(g => g.AllowResizing, GridAllowResizing.None).Add(g => g.AllowDragging, GridAllowDragging.None));
        Assert.False(Call(view, "ResizeColumn", 0, 1, 90d));
        Assert.False(Call(view, "DropColumn", 0, 0, 2));
    }

    [Fact]
    public void RowResizingAndDragging_ChangeHeightAndOrder_WhenAllowed()
    {
        var cut = RenderGrid(Customers(), p => p.Add(g => g.HeadersVisibility, GridHeadersVisibility.All)
            .Add(g => g.AllowResizing, GridAllowResizing.Both).Add(g => g.AllowDragging, GridAllowDragging.Both));
        Assert.Contains("row-resizable", cut.Find(".flexgrid-row-header[row-index='1']").ClassName);
        var reference = JSInterop.Invocations["C1.Grid.initGridManipulation"].Single().Arguments[2];
        var view = reference.GetType().GetProperty("Value").GetValue(reference);
        // The result shows the ResizeRow call changing the height of grid row 0.
        Assert.True(Call(view, "ResizeRow", 1, 0, 60d));
        Assert.Equal(60, cut.Instance.Rows[0].Height.Value);
        // The result shows Ana moved to third place, between Carla and Dan.
        Assert.True(Call(view, "DropRow", 0, 1, 3));
        Assert.Equal(new[] { "ben", "Carla", "Ana", "Dan" }, Names(cut.Instance));

        // Allowing only columns removes the row-resize class and makes the row calls return false.
        cut.Render(p => p.Add(g => g.AllowResizing, GridAllowResizing.Columns).Add(g => g.AllowDragging, GridAllowDragging.Columns));
        Assert.DoesNotContain("row-resizable", cut.Find(".flexgrid-row-header[row-index='1']").ClassName);
        Assert.False(Call(view, "ResizeRow", 1, 0, 90d));
        Assert.False(Call(view, "DropRow", 0, 1, 3));
    }

    /// <summary>
    /// Every manipulation method returns Task&lt;bool&gt;, and this blocks on its result.
    /// </summary>
    private static bool Call(object view, string method, params object[] args)
        => ((Task<bool>)view.GetType().GetMethod(method).Invoke(view, args)).Result;

    /// <summary>
    /// The static field keeps the grid from the most recent attachment, so the test can compare it
    /// with the rendered instance.
    /// </summary>
    public class Attached : C1Behavior<FlexGrid>
    {
        public static FlexGrid Grid;

        protected override void OnAttachedTo(FlexGrid view) => Grid = view;
    }

    [Fact]
    public void Behaviors_AreAttachedToTheGrid()
    {
        var cut = RenderGrid(Customers(), p => p.Add(g => g.FlexGridBehaviors, b =>
        {
            b.OpenComponent<Attached>(0);
            b.CloseComponent();
        }));
        Assert.Same(cut.Instance, Attached.Grid);
    }

    public class Reading
    {
        /// <summary>
        /// Typed as object so that it can hold DBNull.Value next to numbers.
        /// </summary>
        public object Value { get; set; }
        public char Grade { get; set; }
    }

    [Theory]
    [InlineData("Value", GridAggregate.Sum, "30")]
    [InlineData("Value", GridAggregate.Count, "2")]
    [InlineData("Grade", GridAggregate.Sum, "")]
    public void SummaryRow_SkipsDatabaseNullsAndCharacters(string binding, GridAggregate aggregate, string expected)
    {
        // Value holds 10, DBNull and 20, so Sum gives 30 and Count gives 2 with the DBNull
        // skipped. Sum over the char Grade column leaves the footer empty.
        var readings = new[] { new Reading { Value = 10, Grade = 'A' }, new Reading { Value = DBNull.Value, Grade = 'B' }, new Reading { Value = 20, Grade = 'C' } };
        RenderFragment columns = b =>
        {
            b.OpenComponent<GridColumn>(0);
            b.AddAttribute(1, nameof(GridColumn.Binding), binding);
            b.AddAttribute(2, nameof(GridColumn.Aggregate), aggregate);
            b.CloseComponent();
        };
        var cut = RenderGrid(readings, p => p.Add(g => g.FlexGridColumnFooterRows, Row<GridSummaryRow>()), columns);
        cut.WaitForAssertion(() => Assert.Equal(expected, cut.Find(".flexgrid-column-footer[col-index='0']").TextContent.Trim()));
    }
}
