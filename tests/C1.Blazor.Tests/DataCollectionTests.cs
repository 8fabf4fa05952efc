using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using C1.DataCollection;
using C1.DataCollection.BindingList;
using Xunit;

namespace C1.Blazor.Tests;

public class DataCollectionTests
{
    public class Person
    {
        public string Name { get; set; }
        public string City { get; set; }
        public int Age { get; set; }
        public Person Boss { get; set; }
        public override string ToString() => Name;
    }

    private static ObservableCollection<Person> People() => new()
    {
        new() { Name = "Ann", City = "Oslo", Age = 30 },
        new() { Name = "Bob", City = "Rome", Age = 25 },
        new() { Name = "Cid", City = "Oslo", Age = 30 },
        new() { Name = "Dan", City = "Rome", Age = 40 },
        new() { Name = "Eve", City = "Oslo", Age = 22 },
    };

    private static string Names(IEnumerable<object> items) => string.Join(",", items);

    private static List<NotifyCollectionChangedEventArgs> Record(INotifyCollectionChanged c)
    {
        var list = new List<NotifyCollectionChangedEventArgs>();
        c.CollectionChanged += (s, e) => list.Add(e);
        return list;
    }

    [Fact]
    public async Task Sort_IsStable_MultiKey_AndByNestedPath()
    {
        var people = People();
        IDataCollection<object> dc = new C1DataCollection<object>(people);
        var sorted = 0;
        ((ISupportSorting)dc).SortChanged += (s, e) => sorted++;

        await dc.SortAsync(new SortDescription("Age", SortDirection.Descending));
        Assert.Equal("Dan,Ann,Cid,Bob,Eve", Names(dc)); // Ann before Cid: equal keys keep source order

        await dc.SortAsync(new SortDescription("City", SortDirection.Descending), new SortDescription("Age", SortDirection.Ascending));
        Assert.Equal("Bob,Dan,Eve,Ann,Cid", Names(dc));
        Assert.Equal(new[] { "City", "Age" }, dc.GetSortDescriptions().Select(s => s.SortPath));

        people[0].Boss = people[3];
        people[1].Boss = people[4];
        await dc.SortAsync("Boss.Name");
        Assert.Equal("Cid,Dan,Eve,Ann,Bob", Names(dc)); // null bosses first
        await dc.SortAsync();
        Assert.Equal("Ann,Bob,Cid,Dan,Eve", Names(dc));
        Assert.Equal(4, sorted);
    }

    [Fact]
    public async Task Filter_AndOr_Text_AndScopes()
    {
        IDataCollection<object> dc = new C1DataCollection<object>(People());
        var changed = 0;
        ((ISupportFiltering)dc).FilterChanged += (s, e) => changed++;

        var filter = new FilterNaryExpression(FilterCombination.And, new FilterExpression[]
        {
            new FilterOperationExpression("Age", FilterOperation.GreaterThanOrEqual, 25),
            new FilterNaryExpression(FilterCombination.Or, new FilterExpression[]
            {
                new FilterOperationExpression("City", FilterOperation.Equal, "Rome"),
                new FilterTextExpression("Name", FilterOperation.StartsWith, "c", false, false),
            }),
        });
        await dc.FilterAsync(filter);
        Assert.Equal("Bob,Cid,Dan", Names(dc));

        await dc.FilterAsync(new FilterTextExpression("Name", FilterOperation.Contains, "N", true, false));
        Assert.Equal("", Names(dc));
        await dc.FilterAsync(new FilterTextExpression("Name", FilterOperation.Contains, "n", true, false));
        Assert.Equal("Ann,Dan", Names(dc));
        await dc.FilterAsync(new FilterOperationExpression("Age", FilterOperation.EqualToAny, new object[] { 22L, "40" }));
        Assert.Equal("Dan,Eve", Names(dc));

        // the grid's filter row: one expression per column path in the top-level And list
        var f = dc.GetFilterExpression().ReplaceExpressionInScope("City", new FilterTextExpression("City", FilterOperation.Contains, "os", false, false));
        await dc.FilterAsync(f);
        Assert.Equal("Eve", Names(dc));
        f = f.ReplaceExpressionInScope("Age", new FilterOperationExpression("Age", FilterOperation.LessThan, 35));
        Assert.Equal(2, ((FilterNaryExpression)f).Expressions.Count);
        await dc.FilterAsync(f.RemoveExpressionInScope("City").RemoveExpressionInScope("Age"));
        Assert.Null(dc.GetFilterExpression());
        Assert.Equal(5, dc.Count);
        Assert.Equal(6, changed);
    }

    [Fact]
    public async Task Group_IsNested_AndOrderedByKey()
    {
        IDataCollection<object> dc = new C1DataCollection<object>(People());
        await dc.SortAsync(new SortDescription("Age", SortDirection.Descending));
        await dc.GroupAsync("City", "Age");

        Assert.Equal(new[] { "City", "Age" }, dc.GetGroupDescriptions().Select(g => g.GroupPath));
        var groups = dc.Cast<IDataCollectionGroup<object, object>>().ToList();
        Assert.Equal(new object[] { "Oslo", "Rome" }, groups.Select(g => g.Group));
        var oslo = groups[0].Cast<IDataCollectionGroup<object, object>>().ToList();
        Assert.Equal(new object[] { 30, 22 }, oslo.Select(g => g.Group)); // Age sorted descending
        Assert.Equal("Ann,Cid", Names(oslo[0]));

        await dc.GroupAsync(Array.Empty<string>());
        Assert.Equal(5, dc.Count);
    }

    [Fact]
    public async Task EditsInsideAGroup_ReachTheRootList_WithExactIndices()
    {
        var people = People();
        IDataCollection<object> dc = new C1DataCollection<object>(people);
        await dc.GroupAsync("City");
        var oslo = (IDataCollectionGroup<object, object>)dc[0];
        var rome = (IDataCollectionGroup<object, object>)dc[1];
        var osloEvents = Record(oslo);
        var romeEvents = Record(rome);

        Assert.True(oslo.CanRemove(1));
        await oslo.RemoveAsync(1); // Cid
        Assert.Equal("Ann,Bob,Dan,Eve", Names(people));
        Assert.Equal((NotifyCollectionChangedAction.Remove, 1), (osloEvents[0].Action, osloEvents[0].OldStartingIndex));

        var eve = people[3];
        eve.City = "Rome";
        await oslo.ReplaceAsync(1, eve); // commit an edit: Eve moves to the Rome group
        Assert.Equal("Ann", Names(oslo));
        Assert.Equal("Bob,Dan,Eve", Names(rome));
        Assert.Equal((NotifyCollectionChangedAction.Add, 2), (romeEvents[0].Action, romeEvents[0].NewStartingIndex));

        await rome.MoveAsync(2, 0);
        Assert.Equal("Eve,Bob,Dan", Names(rome));
        Assert.Equal((NotifyCollectionChangedAction.Move, 0, 2), (romeEvents[1].Action, romeEvents[1].NewStartingIndex, romeEvents[1].OldStartingIndex));

        var rootEvents = Record(dc);
        await oslo.RemoveAsync(0); // the last Oslo item: the group goes away
        Assert.Equal((NotifyCollectionChangedAction.Remove, 0), (rootEvents[0].Action, rootEvents[0].OldStartingIndex));
        Assert.Single(dc);
    }

    [Fact]
    public async Task SourceChanges_AreReported_AtSortedAndFilteredIndices()
    {
        var people = People();
        IDataCollection<object> dc = new C1DataCollection<object>(people);
        await dc.SortAsync("Age");
        await dc.FilterAsync(new FilterOperationExpression("Age", FilterOperation.LessThan, 35));
        var events = Record(dc); // view: Eve 22, Bob 25, Ann 30, Cid 30

        people.Add(new Person { Name = "Fay", Age = 26 });
        Assert.Equal((NotifyCollectionChangedAction.Add, 2), (events[0].Action, events[0].NewStartingIndex));
        people.Add(new Person { Name = "Old", Age = 90 }); // filtered out: no event
        Assert.Single(events);
        people.RemoveAt(0); // Ann
        Assert.Equal((NotifyCollectionChangedAction.Remove, 3), (events[1].Action, events[1].OldStartingIndex));

        await dc.InsertAsync(dc.Count, new Person { Name = "Gus", Age = 1 });
        Assert.Equal((NotifyCollectionChangedAction.Add, 0), (events[2].Action, events[2].NewStartingIndex));
        Assert.Equal("Gus,Eve,Bob,Fay,Cid", Names(dc));
        await dc.RemoveRangeAsync(new List<int> { 1, 3 });
        Assert.Equal("Gus,Bob,Cid", Names(dc));
        Assert.All(events, e => Assert.NotEqual(NotifyCollectionChangedAction.Reset, e.Action));
    }

    [Fact]
    public async Task FlattenedGroups_LikeTheListView_ForwardChangesWithOffsets()
    {
        var people = People();
        IDataCollection<object> dc = new C1DataCollection<object>(people);
        await dc.GroupAsync("City");
        var items = new C1SelectManyDataCollection<object, object>(dc, (source, index) =>
        {
            var group = (IDataCollectionGroup<object, object>)source[index];
            var result = new C1SequenceDataCollection<object>(null);
            result.Collections.Add(new C1WrapDataCollection<IDataCollectionGroup<object, object>>(new[] { group }));
            result.Collections.Add(group);
            return result;
        });
        var events = Record(items);
        Assert.Equal("Oslo:Ann,Cid,Eve,Rome:Bob,Dan",
            string.Join(",", items.Select(i => i is IDataCollectionGroup<object, object> g ? g.Group + ":" : i.ToString())).Replace(":,", ":"));

        people.Add(new Person { Name = "Zed", City = "Oslo" });
        Assert.Equal((NotifyCollectionChangedAction.Add, 4), (events[0].Action, events[0].NewStartingIndex));
        people.Add(new Person { Name = "Max", City = "Bern" }); // a new group at the top: header + item
        Assert.Equal((NotifyCollectionChangedAction.Add, 0, 2), (events[1].Action, events[1].NewStartingIndex, events[1].NewItems.Count));
        Assert.Equal(10, items.Count);
    }

    [Fact]
    public async Task DataTable_FiltersAndSortsDataRowViews()
    {
        var table = new DataTable();
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("Qty", typeof(int));
        table.Rows.Add("pen", 5);
        table.Rows.Add("ink", DBNull.Value);
        table.Rows.Add("pad", 9);
        IDataCollection<object> dc = table.AsDataCollection();

        await dc.SortAsync("Qty", SortDirection.Descending);
        await dc.FilterAsync(new FilterTextExpression("Name", FilterOperation.StartsWith, "P", false, false));
        Assert.Equal(new[] { "pad", "pen" }, dc.Cast<DataRowView>().Select(r => (string)r["Name"]));
        Assert.Equal(typeof(DataRowView), dc.GetSource().GetItemType());

        await dc.RemoveAsync(0);
        Assert.Equal(2, table.Rows.Count);
        table.Rows.Add("pin", 7);
        Assert.Equal(new[] { "pin", "pen" }, dc.Cast<DataRowView>().Select(r => (string)r["Name"]));
    }

    [Fact]
    public void CacheOverProjection_KeepsInstances_AndRematchesByKey()
    {
        var source = new ObservableCollection<string> { "a", "b" };
        var projected = new C1SelectDataCollection<string, Person>(source, (list, i) => new Person { Name = list[i] });
        var cache = new C1CacheDataCollection<Person>(projected, p => p.Name);
        var a = cache[0];
        Assert.Same(a, cache[0]);
        Assert.NotSame(projected[0], projected[0]);

        source.Insert(0, "x");
        Assert.Same(a, cache[1]);
        source.Move(1, 2); // a moves to the end
        Assert.Same(a, cache[2]);
        source.Clear(); // Reset
        source.Add("a");
        Assert.Same(a, cache[0]);
    }
}
