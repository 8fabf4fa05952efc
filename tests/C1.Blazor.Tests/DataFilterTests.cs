/*
 * Drives the data filter component end to end over small in-memory sources. Each test renders
 * C1DataFilter with an items source, which builds one filter per property or uses filters declared
 * as child content. It then changes a filter through the rendered markup or the filter objects,
 * and reads the filtered items back through DataCollection. The tests cover auto-apply against an
 * explicit ApplyFilterAsync, cancelling through the changing and auto-generating events, saving
 * and loading the filter as XML, and loading an existing data collection filter back into the
 * editors.
 */
using Bunit;
using C1.Blazor.Accordion;
using C1.Blazor.DataFilter;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace C1.Blazor.Tests;

public class DataFilterTests : C1TestContext
{
    /// <summary>
    /// Test item whose string, double, bool and DateTime properties each get a generated filter.
    /// </summary>
    public class Product
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public double Price { get; set; }
        public bool InStock { get; set; }
        public DateTime Released { get; set; }
    }

    private static readonly string[] Categories = { "Books", "Games", "Music" };

    /// <summary>
    /// Twelve products. Categories cycle through Books, Games and Music, so each has four. Prices
    /// run from 10 to 120 in steps of 10. The six even indexes are in stock. Release dates are
    /// seven days apart.
    /// </summary>
    private static List<Product> MakeProducts() => Enumerable.Range(0, 12).Select(i => new Product
    {
        Name = "Product " + i,
        Category = Categories[i % 3],
        Price = 10 + i * 10,
        InStock = i % 2 == 0,
        Released = new DateTime(2024, 1, 1).AddDays(i * 7)
    }).ToList();

    /// <summary>
    /// Any number of sections may be open at once, and every header toggle is clicked. This puts
    /// every filter's presenter into the markup before a test searches for it.
    /// </summary>
    private IRenderedComponent<C1DataFilter> RenderFilter(object source, bool autoApply = true, RenderFragment dataFilters = null)
    {
        var cut = Render<C1DataFilter>(p => p
            .Add(f => f.ItemsSource, (System.Collections.IEnumerable)source)
            .Add(f => f.AutoApply, autoApply)
            .Add(f => f.ExpandMode, ExpandMode.Any)
            .Add(f => f.DataFilters, dataFilters));
        foreach (var header in cut.FindAll(".c1-toggle-button"))
        {
            header.Click();
        }
        return cut;
    }

    /// <summary>
    /// Reads the items that the collection currently lets through.
    /// </summary>
    private static List<Product> Shown(IRenderedComponent<C1DataFilter> cut) => cut.Instance.DataCollection.Cast<Product>().ToList();

    [Fact]
    public void Generates_OneFilterPerProperty_ByType()
    {
        var cut = RenderFilter(MakeProducts());

        var filters = cut.Instance.Filters;
        // The filters follow the property order. The range is bounded by the data's lowest and
        // highest prices, 10 and 120.
        Assert.Equal(new[] { "Name", "Category", "Price", "InStock", "Released" }, filters.Select(f => f.PropertyName));
        Assert.IsType<ChecklistFilter>(filters[1]);
        Assert.IsType<RangeFilter>(filters[2]);
        Assert.IsType<ThreeStateFilter>(filters[3]);
        Assert.IsType<DateTimeRangeFilter>(filters[4]);
        Assert.Equal(5, cut.FindAll(".c1-toggle-button").Count);
        Assert.Equal(new[] { 10d, 120d }, new[] { ((RangeFilter)filters[2]).Minimum, ((RangeFilter)filters[2]).Maximum });
    }

    [Fact]
    public void UntickingACategory_RemovesItsProducts()
    {
        var cut = RenderFilter(MakeProducts());

        // Unticking Books removes its four products, leaving 8 of the 12.
        var books = cut.FindAll(".c1-checklist-item").First(e => e.TextContent == "Books");
        books.QuerySelector(".c1-checkbox").Click();

        Assert.Equal(8, Shown(cut).Count);
        Assert.DoesNotContain(Shown(cut), p => p.Category == "Books");
    }

    [Fact]
    public void NarrowingThePriceRange_RemovesProductsOutsideIt()
    {
        var cut = RenderFilter(MakeProducts());
        var price = cut.FindAll(".c1-range-filter-presenter")[0];

        // A lower bound of 35 and an upper bound of 80 keep prices 40 to 80. The second lookup
        // goes through cut again, reading the markup as it was re-rendered after the first change.
        // The lower label still shows 35, the value entered.
        price.QuerySelector("input.c1-range-lower").Change("35");
        cut.FindAll(".c1-range-filter-presenter")[0].QuerySelector("input.c1-range-upper").Change("80");

        Assert.Equal(new[] { 40d, 50, 60, 70, 80 }, Shown(cut).Select(p => p.Price));
        Assert.Contains("35", cut.FindAll(".c1-range-lower-text")[0].TextContent);
    }

    [Fact]
    public void SettingInStock_KeepsOnlyThoseProducts_ThenFalse_ThenAny()
    {
        var cut = RenderFilter(MakeProducts());

        // Each click moves the three-state box on: first in-stock only, which is 6 of 12, then
        // out-of-stock only, then no limit, which is all 12 again.
        cut.Find(".c1-three-state-filter-presenter .c1-checkbox").Click();
        Assert.All(Shown(cut), p => Assert.True(p.InStock));
        Assert.Equal(6, Shown(cut).Count);

        cut.Find(".c1-three-state-filter-presenter .c1-checkbox").Click();
        Assert.All(Shown(cut), p => Assert.False(p.InStock));

        cut.Find(".c1-three-state-filter-presenter .c1-checkbox").Click();
        Assert.Equal(12, Shown(cut).Count);
    }

    [Fact]
    public void WithoutAutoApply_NothingChangesUntilApplyFilterAsync()
    {
        // valueChanges counts FilterValueChanged, and applied counts FilterChanged. Here the first
        // reaches 1 as soon as a value is set, and the second only after ApplyFilterAsync.
        var valueChanges = 0;
        var applied = 0;
        var cut = Render<C1DataFilter>(p => p
            .Add(f => f.ItemsSource, MakeProducts())
            .Add(f => f.AutoApply, false)
            .Add(f => f.FilterValueChanged, (EventHandler<FilterChangedEventArgs>)((s, e) => valueChanges++))
            .Add(f => f.FilterChanged, (EventHandler)((s, e) => applied++)));
        var inStock = (ThreeStateFilter)cut.Instance.Filters.Single(f => f.PropertyName == "InStock");

        // The value is set on the filter object, not through the markup. With AutoApply off, all
        // 12 items stay until the explicit apply.
        inStock.Value = true;
        Assert.Equal(1, valueChanges);
        Assert.Equal(12, Shown(cut).Count);

        cut.InvokeAsync(() => cut.Instance.ApplyFilterAsync()).Wait();
        Assert.Equal(6, Shown(cut).Count);
        Assert.Equal(1, applied);
    }

    [Fact]
    public void FilterChanging_CanCancelTheApply()
    {
        // The handler cancels every FilterChanging, so setting the in-stock value leaves all 12
        // items.
        var cut = Render<C1DataFilter>(p => p
            .Add(f => f.ItemsSource, MakeProducts())
            .Add(f => f.FilterChanging, (EventHandler<System.ComponentModel.CancelEventArgs>)((s, e) => e.Cancel = true)));

        ((ThreeStateFilter)cut.Instance.Filters[3]).Value = true;

        Assert.Equal(12, Shown(cut).Count);
    }

    [Fact]
    public void SaveResetLoad_BringsTheSameFilterBack()
    {
        var cut = RenderFilter(MakeProducts());
        var filters = cut.Instance.Filters;
        var category = (ChecklistFilter)filters[1];
        // Builds a filter with three parts: Music unticked, price capped at 90 and a lower release
        // bound. The shown names are kept to compare after the round trip.
        category.SetItemChecked(category.Items.First(i => (string)i.Value == "Music"), false);
        ((RangeFilter)filters[2]).UpperValue = 90;
        ((DateTimeRangeFilter)filters[4]).LowerValue = new DateTime(2024, 1, 10);
        var before = Shown(cut).Select(p => p.Name).ToList();

        // The XML is taken before Reset, which brings back all 12 items and ticks every checklist
        // item.
        var xml = cut.Instance.SerializeFilterExpression();
        cut.InvokeAsync(() => cut.Instance.Reset()).Wait();
        Assert.Equal(12, Shown(cut).Count);
        Assert.True(category.Items.All(i => i.IsChecked));

        // Loading restores the editors' values. The test then applies explicitly before it
        // compares the names.
        cut.InvokeAsync(() => cut.Instance.DeserializeFilterExpression(xml)).Wait();
        Assert.Equal(90, ((RangeFilter)filters[2]).UpperValue);
        Assert.Equal(new DateTime(2024, 1, 10), ((DateTimeRangeFilter)filters[4]).LowerValue);
        Assert.False(category.Items.Single(i => (string)i.Value == "Music").IsChecked);
        cut.InvokeAsync(() => cut.Instance.ApplyFilterAsync()).Wait();
        Assert.Equal(before, Shown(cut).Select(p => p.Name));
        Assert.Contains("<ArrayOfExpression", xml);
    }

    [Fact]
    public void Expressions_ConvertToAndFromTheDataCollectionFilter()
    {
        // The collection is pre-filtered with prices from 30 to 70, ANDed with names ending in 3
        // or 5. The component must read this expression back into its editors.
        var source = new C1DataCollection<object>(MakeProducts());
        source.FilterAsync(new FilterNaryExpression(FilterCombination.And, new FilterExpression[]
        {
            new FilterOperationExpression("Price", FilterOperation.GreaterThanOrEqual, 30d),
            new FilterOperationExpression("Price", FilterOperation.LessThanOrEqual, 70d),
            new FilterNaryExpression(FilterCombination.Or, new FilterExpression[]
            {
                new FilterOperationExpression("Name", FilterOperation.EndsWith, "3"),
                new FilterOperationExpression("Name", FilterOperation.EndsWith, "5")
            })
        })).Wait();
        // A TextFilter declared for Name as child content becomes Filters[0], ahead of the
        // generated filters.
        RenderFragment declared = b =>
        {
            b.OpenComponent<TextFilter>(0);
            b.AddAttribute(1, nameof(TextFilter.PropertyName), "Name");
            b.CloseComponent();
        };

        var cut = RenderFilter(source, dataFilters: declared);

        var price = (RangeFilter)cut.Instance.Filters.Single(f => f.PropertyName == "Price");
        Assert.Equal((30d, 70d), (price.LowerValue, price.UpperValue));
        var name = Assert.IsType<TextFilter>(cut.Instance.Filters[0]);
        // The Or group over Name becomes the text filter's two rows, and the first row carries Or.
        // Exactly one radio in the presenter is checked.
        Assert.Equal(2, name.CombinationExpressions.Count);
        Assert.Equal(FilterCombination.Or, name.CombinationExpressions[0].FilterCombination);
        Assert.Single(cut.FindAll(".c1-conditional-filter-presenter input[type=radio][checked]"));

        cut.InvokeAsync(() => cut.Instance.ApplyFilterAsync()).Wait();
        // Applying gives Product 3 and Product 5, priced 40 and 60, inside 30 to 70. The rebuilt
        // top-level expression has two children.
        Assert.Equal(new[] { "Product 3", "Product 5" }, Shown(cut).Select(p => p.Name));
        var top = Assert.IsType<FilterNaryExpression>(source.FilterExpression);
        Assert.Equal(2, top.Expressions.Count);
    }

    [Fact]
    public void DeclaredTextFilter_TypingFiltersTheItems()
    {
        RenderFragment declared = b =>
        {
            b.OpenComponent<TextFilter>(0);
            b.AddAttribute(1, nameof(TextFilter.PropertyName), "Name");
            b.CloseComponent();
        };
        var cut = RenderFilter(MakeProducts(), dataFilters: declared);
        var row = ((TextFilter)cut.Instance.Filters[0]).CombinationExpressions[0];

        // "t 1" occurs in Product 1, 10 and 11 only. WaitForAssertion retries until the view
        // matches.
        cut.Find(".c1-conditional-filter-presenter input").Input("t 1");

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Product 1", "Product 10", "Product 11" }, Shown(cut).Select(p => p.Name)));
        // reading the applied filter back keeps the row, so its text box (and the typing focus) stays
        Assert.Same(row, ((TextFilter)cut.Instance.Filters[0]).CombinationExpressions[0]);
    }

    [Fact]
    public void EmptyChecklist_KeepsAllWithNone_AndNothingWithExcludeAll()
    {
        var cut = RenderFilter(MakeProducts());
        var category = (ChecklistFilter)cut.Instance.Filters[1];

        // Unticking every category with no empty behavior set leaves no limit, so all 12 stay.
        // After a re-render with ExcludeAll, the same empty selection hides everything.
        cut.InvokeAsync(() => category.SetAllChecked(false)).Wait();
        Assert.Equal(12, Shown(cut).Count);

        cut.Render(p => p.Add(f => f.ChecklistEmptyFilterBehavior, EmptyFilterBehavior.ExcludeAll));
        Assert.Empty(Shown(cut));
    }

    [Fact]
    public void FilterAutoGenerating_CanCancelAFilter_AndDataTableColumnsGetFilters()
    {
        // The DataView exposes its columns as properties. Cancelling Size leaves only City, whose
        // checklist lists Oslo and Rome once each although Oslo appears twice.
        var table = new System.Data.DataTable();
        table.Columns.Add("City", typeof(string));
        table.Columns.Add("Size", typeof(int));
        foreach (var (name, size) in new[] { ("Oslo", 7), ("Rome", 28), ("Oslo", 1) })
        {
            table.Rows.Add(name, size);
        }
        var cut = Render<C1DataFilter>(p => p
            .Add(f => f.ItemsSource, table.DefaultView)
            .Add(f => f.FilterAutoGenerating, (EventHandler<FilterAutoGeneratingEventArgs>)((s, e) => e.Cancel = e.Property.Name == "Size")));

        var city = Assert.IsType<ChecklistFilter>(Assert.Single(cut.Instance.Filters));
        Assert.Equal(new object[] { "Oslo", "Rome" }, city.Items.Select(i => i.Value));
    }

    public class Track
    {
        public string Title { get; set; }
        public TimeSpan Length { get; set; }
    }

    [Fact]
    public void TimeSpanFilter_HasOperationsAndATextEditor()
    {
        // Two tracks, of 3 and 5 minutes. The declared filter starts with GreaterThan.
        var tracks = new List<Track> { new() { Title = "A", Length = TimeSpan.FromMinutes(3) }, new() { Title = "B", Length = TimeSpan.FromMinutes(5) } };
        RenderFragment declared = b =>
        {
            b.OpenComponent<TimeSpanFilter>(0);
            b.AddAttribute(1, nameof(TimeSpanFilter.PropertyName), "Length");
            b.AddAttribute(2, nameof(TimeSpanFilter.InitialFilterOperation), FilterOperation.GreaterThan);
            b.CloseComponent();
        };
        var cut = RenderFilter(tracks, dataFilters: declared);

        // The text box ends up holding the second input. Both tracks stay until Enter, which
        // applies "greater than 4 minutes" and leaves only B.
        cut.Find(".c1-conditional-filter-presenter input").Input("0");
        cut.Find(".c1-conditional-filter-presenter input").Input("00:04");
        cut.WaitForAssertion(() => Assert.Equal("00:04", cut.FindComponent<C1.Blazor.DateTimeEditors.Views.DateTimeTextBox>().Instance.Text));
        Assert.Equal(2, cut.Instance.DataCollection.Count);
        cut.Find(".c1-conditional-filter-presenter input").KeyDown("Enter");

        cut.WaitForAssertion(() => Assert.Equal("B", Assert.Single(cut.Instance.DataCollection.Cast<Track>()).Title));
        Assert.Contains("Greater than", cut.Find(".c1-conditional-filter-presenter").TextContent);
    }

    public class Stock
    {
        public int Qty { get; set; }
    }

    [Fact]
    public void NumericFilter_ShowsAnIntCondition_AndEmptyingKeepsTheOperation()
    {
        // Twenty stocks with Qty 10 to 29, pre-filtered to Qty above 20. The numeric filter reads
        // this back and shows 20.
        var source = new C1DataCollection<object>(Enumerable.Range(10, 20).Select(i => new Stock { Qty = i }).ToList());
        source.FilterAsync(new FilterOperationExpression("Qty", FilterOperation.GreaterThan, 20)).Wait();
        RenderFragment declared = b =>
        {
            b.OpenComponent<NumericFilter>(0);
            b.AddAttribute(1, nameof(NumericFilter.PropertyName), "Qty");
            b.CloseComponent();
        };
        var cut = RenderFilter(source, dataFilters: declared);
        Assert.Equal("20", cut.Find(".c1-conditional-filter-presenter input").GetAttribute("value"));

        // Emptying the input and pressing Enter drops the condition, giving all 20 items. Typing
        // 25 then applies with GreaterThan kept, leaving 26 to 29.
        cut.Find(".c1-conditional-filter-presenter input").Input("");
        cut.Find(".c1-conditional-filter-presenter input").KeyDown("Enter");
        cut.WaitForAssertion(() => Assert.Equal(20, cut.Instance.DataCollection.Count));
        cut.Find(".c1-conditional-filter-presenter input").Input("25");
        cut.Find(".c1-conditional-filter-presenter input").KeyDown("Enter");

        cut.WaitForAssertion(() => Assert.Equal(new[] { 26, 27, 28, 29 }, cut.Instance.DataCollection.Cast<Stock>().Select(s => s.Qty)));
        Assert.Contains("Greater than", cut.Find(".c1-conditional-filter-presenter").TextContent);
    }

    [Fact]
    public void RangePresenter_FollowsAFilterGivenAfterTheFirstRender()
    {
        // The presenter is given a second filter after its first render. The shown lower value
        // must follow that filter's 10, then its later change to 40.
        var first = new RangeFilter { Minimum = 0, Maximum = 100, LowerValue = 0, UpperValue = 100 };
        var second = new RangeFilter { Minimum = 0, Maximum = 100, LowerValue = 10, UpperValue = 100 };
        var cut = Render<RangeFilterPresenter<double>>(p => p.Add(r => r.Filter, first));
        cut.Render(p => p.Add(r => r.Filter, second));
        Assert.Equal("10", cut.Find(".c1-range-lower-text").TextContent);

        second.LowerValue = 40;

        cut.WaitForAssertion(() => Assert.Equal("40", cut.Find(".c1-range-lower-text").TextContent));
    }

    [Fact]
    public void DraggingTheReleasedRange_BoundsAtTheShownDay()
    {
        var cut = RenderFilter(MakeProducts());
        var released = (DateTimeRangeFilter)cut.Instance.Filters[4];

        // The range input posts ticks. A value at noon is stored as that day's midnight, so the
        // product released that day stays in the view and comes first.
        cut.FindAll(".c1-range-filter-presenter")[1].QuerySelector("input.c1-range-lower").Change(new DateTime(2024, 1, 15, 12, 0, 0).Ticks.ToString());

        Assert.Equal(new DateTime(2024, 1, 15), released.LowerValue);
        Assert.Equal(new DateTime(2024, 1, 15), Shown(cut)[0].Released);
    }
}
