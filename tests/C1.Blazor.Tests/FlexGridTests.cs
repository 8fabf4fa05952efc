/*
 * Tests FlexGrid's core behaviour: generated and declared columns, header sorting, selection and
 * its callbacks, editing, new rows, deletion, clipboard, frozen columns and keyboard navigation.
 * Each test renders one grid over _items and drives it through the interop object captured in
 * RenderGrid, calling pointer and key handlers as the browser would. Edits are then checked
 * directly on the Customer objects. DOM row-index 0 is the column header, so DOM row r is data row
 * r - 1.
 */
using System.Collections.ObjectModel;
using Bunit;
using C1.Blazor.Grid;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class FlexGridTests : C1TestContext
{
    public class Customer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Amount { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// Ids 1 to 8 with names N8 to N1, so sorting by Name reverses the Id order. Amount is Id × 1.5
    /// and Active is true for even Ids. As an instance field, the list is rebuilt for each test.
    /// </summary>
    private readonly ObservableCollection<Customer> _items = new(Enumerable.Range(1, 8).Select(i =>
        new Customer { Id = i, Name = "N" + (9 - i), Amount = i * 1.5, Active = i % 2 == 0 }));

    /// <summary>
    /// Single asserts that exactly one grid set up its interop. The caller gets both the component
    /// and that interop.
    /// </summary>
    private (IRenderedComponent<FlexGrid> cut, C1GridControl.GridControlInterop interop) RenderGrid(Action<ComponentParameterCollectionBuilder<FlexGrid>> more = null)
    {
        var cut = Render<FlexGrid>(p =>
        {
            p.Add(g => g.ItemsSource, _items).Add(g => g.IsVirtualizationEnabled, false);
            more?.Invoke(p);
        });
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("[row-index='1']")));
        var init = JSInterop.Invocations["C1.Grid.initGridControl"].Single();
        return (cut, ((DotNetObjectReference<C1GridControl.GridControlInterop>)init.Arguments[2]).Value);
    }

    private static void Tap(C1GridControl.GridControlInterop interop, string kind, int row, int column, bool shift = false, bool ctrl = false)
    {
        // Ctrl is passed before Shift in this call.
        interop.OnCellPointer(kind, row, column, "mouse", 0, 0, ctrl, shift, false, false).Wait();
    }

    private static string Cell(IRenderedComponent<FlexGrid> cut, int row, int column)
    {
        return cut.Find($"[row-index='{row}'][col-index='{column}']").TextContent.Trim();
    }

    [Fact]
    public void AutoGeneratesColumns_WithCheckBoxColumnForBooleans()
    {
        var (cut, _) = RenderGrid();
        var grid = cut.Instance;

        // The bool Active column gets a checkbox, and the row count is 8 with no extra rows.
        Assert.Equal(new[] { "Id", "Name", "Amount", "Active" }, grid.Columns.Select(c => c.Binding));
        Assert.Equal(8, grid.Rows.Count);
        Assert.Equal("Name", Cell(cut, 0, 1));
        Assert.Equal("N8", Cell(cut, 1, 1));
        Assert.NotNull(cut.Find("[row-index='2'][col-index='3'] .c1-checkbox"));
    }

    /// <summary>
    /// The expected text is formatted with the current culture, so the test does not depend on the
    /// decimal separator.
    /// </summary>
    [Fact]
    public void DeclaredColumns_UseHeaderBindingWidthAndFormat()
    {
        var (cut, _) = RenderGrid(p => p.Add(g => g.AutoGenerateColumns, false).Add(g => g.FlexGridColumns, (RenderFragment)(b =>
        {
            b.OpenComponent<GridColumn>(0);
            b.AddAttribute(1, nameof(GridColumn.Header), "Total");
            b.AddAttribute(2, nameof(GridColumn.Binding), "Amount");
            b.AddAttribute(3, nameof(GridColumn.Width), (GridLength)80);
            b.AddAttribute(4, nameof(GridColumn.Format), "0.00");
            b.CloseComponent();
        })));

        cut.WaitForAssertion(() => Assert.Single(cut.Instance.Columns));
        Assert.Equal(80, cut.Instance.Columns[0].Width.Value);
        cut.WaitForAssertion(() => Assert.Equal("Total", Cell(cut, 0, 0)));
        // DOM row 2 is Id 2, whose amount is 2 × 1.5 = 3.0.
        Assert.Equal((3.0).ToString("0.00"), Cell(cut, 2, 0));
    }

    [Fact]
    public void HeaderTap_SortsAndReverses_WithSortIcon()
    {
        var (cut, interop) = RenderGrid();

        // The first tap on the Name header sorts ascending, so N1 comes first and a sort icon
        // appears. The second tap reverses the order.
        Tap(interop, "tap", 0, 1);
        cut.WaitForAssertion(() => Assert.Equal("N1", Cell(cut, 1, 1)));
        Assert.NotEmpty(cut.FindAll("[row-index='0'][col-index='1'] svg"));
        Tap(interop, "tap", 0, 1);
        cut.WaitForAssertion(() => Assert.Equal("N8", Cell(cut, 1, 1)));
    }

    [Fact]
    public void TapAndShiftTap_SelectRows_AndRaiseSelectionChangedWithSelectedItems()
    {
        var seen = new List<int>();
        var (cut, interop) = RenderGrid(p => p.Add(g => g.SelectionMode, GridSelectionMode.RowRange)
            .Add(g => g.SelectionChanged, (s, e) => seen.Add(((FlexGrid)s).SelectedItems.Count)));
        var grid = cut.Instance;

        // DOM cell (2, 1) becomes cursor (1, 1) in data coordinates.
        Tap(interop, "tap", 2, 1);
        cut.WaitForAssertion(() => Assert.Equal(new GridCellRange(1, 1), grid.CursorRange));
        // A shift-tap on DOM row 4 extends the selection over data rows 1 to 3, which are Ids 2, 3
        // and 4.
        Tap(interop, "tap", 4, 1, shift: true);
        cut.WaitForAssertion(() => Assert.Equal(3, grid.SelectedItems.Count));
        Assert.Equal(new[] { 2, 3, 4 }, grid.SelectedItems.Cast<Customer>().Select(c => c.Id));
        Assert.Equal(3, seen.Last());
    }

    [Fact]
    public void DoubleTap_Edits_EnterCommitsToTheItem_EscapeCancels_CheckBoxClickStores()
    {
        var edited = 0;
        var (cut, interop) = RenderGrid(p => p.Add(g => g.CellEditEnded, (s, e) => edited++));

        // Hover events on other cells arrive before Enter, and the edit still commits to the first
        // item's Name.
        Tap(interop, "doubletap", 1, 1);
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input("Zoe"));
        Tap(interop, "hover", 3, 1);
        Tap(interop, "hover", 4, 2);
        interop.OnKeyDown("Enter", "Enter", false, false, false, false, false, 3).Wait();
        cut.WaitForAssertion(() => Assert.Equal("Zoe", _items[0].Name));
        Assert.Equal(1, edited);

        // A checkbox click stores the value without entering edit mode and counts as a second
        // ended edit. Id 1 starts inactive.
        cut.Find("[row-index='1'][col-index='3'] .c1-checkbox").Click();
        cut.WaitForAssertion(() => Assert.True(_items[0].Active));
        Assert.Equal(2, edited);

        // Escape drops the typed 99 and closes the editor, so Id 2 keeps its 3.0.
        Tap(interop, "doubletap", 2, 2);
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input("99"));
        interop.OnKeyDown("Escape", "Escape", false, false, false, false, false, 3).Wait();
        cut.WaitForAssertion(() => Assert.Null(cut.Instance.EditorRange));
        Assert.Equal(3.0, _items[1].Amount);
    }

    [Fact]
    public void NewRow_AddsAnItem()
    {
        // The new row at the bottom makes 9 grid rows over the 8 items, and it sits at DOM row 9.
        var (cut, interop) = RenderGrid(p => p.Add(g => g.NewRowPosition, GridNewRowPosition.Bottom));
        Assert.Equal(9, cut.Instance.Rows.Count);

        Tap(interop, "doubletap", 9, 1);
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input("Newcomer"));
        interop.OnKeyDown("Enter", "Enter", false, false, false, false, false, 3).Wait();
        // Enter commits the cell, and FinishRowEditing commits the row, which adds the item to the
        // list.
        cut.InvokeAsync(() => cut.Instance.FinishRowEditing()).Wait();

        cut.WaitForAssertion(() => Assert.Equal(9, _items.Count));
        Assert.Equal("Newcomer", _items[8].Name);
    }

    [Fact]
    public void Delete_RemovesSelectedRows_OverSeveralBlocks()
    {
        var (cut, interop) = RenderGrid(p => p.Add(g => g.SelectionMode, GridSelectionMode.ListBox));
        var grid = cut.Instance;

        // The selected data rows 0-1, 4 and 6-7 are Ids 1, 2, 5, 7 and 8, so Delete leaves 3, 4
        // and 6.
        cut.InvokeAsync(() => grid.Select(new[] { new GridCellRange(0, 0, 1, 3), new GridCellRange(4, 0, 4, 3), new GridCellRange(6, 0, 7, 3) }, false)).Wait();
        interop.OnKeyDown("Delete", "Delete", false, false, false, false, false, 2).Wait();

        cut.WaitForAssertion(() => Assert.Equal(new[] { 3, 4, 6 }, _items.Select(c => c.Id)));
        cut.WaitForAssertion(() => Assert.Equal(3, grid.Rows.Count));
    }

    [Fact]
    public void CopyAndPaste_GoThroughTheClipboard()
    {
        var (cut, interop) = RenderGrid(p => p.Add(g => g.SelectionMode, GridSelectionMode.CellRange));
        var grid = cut.Instance;
        // The stubbed clipboard returns two tab-separated lines for the paste.
        JSInterop.Setup<string>("C1.Core.clipboardGetText").SetResult("A\t1\nB\t2");

        // Data rows 0-1 over Name and Amount copy as "N8\t1.5" and "N7\t3", joined by the
        // platform's newline.
        cut.InvokeAsync(() => grid.Select(new GridCellRange(0, 1, 1, 2), false)).Wait();
        interop.OnKeyDown("c", "KeyC", true, false, false, false, false, 2).Wait();
        var copied = JSInterop.Invocations["C1.Core.clipboardSetText"].Single().Arguments[0];
        Assert.Equal($"N8\t{1.5}{Environment.NewLine}N7\t{3.0}", copied);

        // Pasting two lines from (4, 1) fills Names and Amounts of items 4 and 5.
        cut.InvokeAsync(() => grid.Select(new GridCellRange(4, 1), false)).Wait();
        interop.OnKeyDown("v", "KeyV", true, false, false, false, false, 2).Wait();
        cut.WaitForAssertion(() => Assert.Equal("B", _items[5].Name));
        Assert.Equal("A", _items[4].Name);
        Assert.Equal(2.0, _items[5].Amount);
    }

    [Fact]
    public void FrozenColumns_KeepsTheFirstColumnInAStickyBand()
    {
        var (cut, _) = RenderGrid(p => p.Add(g => g.FrozenColumns, 1));

        // The sticky style sits on the cell's grandparent element, which is the frozen column
        // band.
        Assert.Contains("sticky", cut.Find("[row-index='1'][col-index='0']").ParentElement.ParentElement.GetAttribute("style"));
        Assert.DoesNotContain("sticky", cut.Find("[row-index='1'][col-index='1']").ParentElement.ParentElement.GetAttribute("style"));
    }

    [Fact]
    public void Editor_UsesEditorBackgroundAndForeground()
    {
        var (cut, interop) = RenderGrid(p => p.Add(g => g.EditorBackground, C1.Blazor.Core.C1Color.Parse("#00ff00"))
            .Add(g => g.EditorForeground, C1.Blazor.Core.C1Color.Parse("#0000ff")));

        Tap(interop, "doubletap", 1, 1);
        cut.WaitForAssertion(() => Assert.Contains("background-color:#00ff00", cut.Find("[edit] input").GetAttribute("style").Replace(" ", "")));
        Assert.Contains(";color:#0000ff", cut.Find("[edit] input").GetAttribute("style").Replace(" ", ""));
    }

    [Fact]
    public void ShiftTab_LeavesFromTheFirstDataCell_CtrlShiftDown_StopsBeforeTheFooter()
    {
        // The footer summary row makes 10 adapter rows: the header, 8 data rows and the footer.
        var (cut, interop) = RenderGrid(p => p.Add(g => g.SelectionMode, GridSelectionMode.CellRange)
            .Add(g => g.FlexGridColumnFooterRows, (RenderFragment)(b => { b.OpenComponent<GridSummaryRow>(0); b.CloseComponent(); })));
        var grid = cut.Instance;
        cut.WaitForAssertion(() => Assert.Equal(10, grid.Adapter.RowsCount));
        Tap(interop, "tap", 1, 0);

        // Shift+Tab from the first data cell returns false, so the grid leaves the key to the
        // page.
        Assert.False(interop.OnKeyDown("Tab", "Tab", false, true, false, false, false, 2).Result);
        // Ctrl+Shift+Down extends the selection to data row 7, the last data row, not to the
        // footer.
        Assert.True(interop.OnKeyDown("ArrowDown", "ArrowDown", true, true, false, false, false, 2).Result);
        Assert.Equal(new GridCellRange(0, 0, 7, 0), grid.Selection);
    }

    [Fact]
    public void SelectedItemAndIndex_RaiseTheirChangedCallbacks()
    {
        object item = null;
        int index = -1;
        var (cut, interop) = RenderGrid(p => p.Add(g => g.SelectedItemChanged, o => item = o).Add(g => g.SelectedIndexChanged, i => index = i));

        // DOM row 3 is data index 2, which is reported along with the same item object.
        Tap(interop, "tap", 3, 1);
        cut.WaitForAssertion(() => Assert.Same(_items[2], item));
        Assert.Equal(2, index);
    }

    [Fact]
    public void ReplacingASelectedItem_SelectsTheNewItemOnly()
    {
        var (cut, _) = RenderGrid(p => p.Add(g => g.SelectionMode, GridSelectionMode.ListBox));
        var grid = cut.Instance;
        cut.InvokeAsync(() => grid.Select(new[] { new GridCellRange(1, 0, 1, 3), new GridCellRange(3, 0, 3, 3) }, false)).Wait();

        // Replacing the first selected item, Id 2, with Id 6 deselects Id 2 and keeps Id 4. The
        // result is sorted because the selection order isn't asserted.
        cut.InvokeAsync(() => grid.SelectedItems[0] = _items[5]).Wait();
        Assert.Equal(new[] { 4, 6 }, grid.SelectedItems.Cast<Customer>().Select(c => c.Id).OrderBy(i => i));
    }

    [Fact]
    public void ClearingAMappedNumberCell_StoresTheEmptyValue()
    {
        // The map has one entry, so clearing the text matches no label.
        var map = new GridDataMap { ItemsSource = new[] { new { Value = 1.5, Label = "low" } }, DisplayMemberPath = "Label", SelectedValuePath = "Value" };
        var (cut, interop) = RenderGrid(p => p.Add(g => g.AutoGenerateColumns, false).Add(g => g.FlexGridColumns, (RenderFragment)(b =>
        {
            b.OpenComponent<GridColumn>(0);
            b.AddAttribute(1, nameof(GridColumn.Binding), "Amount");
            b.AddAttribute(2, nameof(GridColumn.DataMap), map);
            b.CloseComponent();
        })));

        Tap(interop, "doubletap", 1, 0);
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input(""));
        interop.OnKeyDown("Enter", "Enter", false, false, false, false, false, 3).Wait();
        // The cleared double cell stores 0.
        cut.WaitForAssertion(() => Assert.Equal(0d, _items[0].Amount));
    }
}
