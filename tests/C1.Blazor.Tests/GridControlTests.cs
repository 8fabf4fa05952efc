/*
 * Drives a C1GridControl through bUnit with a small in-memory adapter and checks the markup and
 * state it produces. RenderGrid renders the grid without virtualization and waits until all 24
 * cells exist. It then takes the .NET interop object that the grid passed to the mocked
 * initGridControl call. The tests call that object directly in place of browser pointer and key
 * events, then read the grid's state properties and the inline styles of its cells. Casting
 * Adapter back to TestAdapter lets a test inspect or change what the grid shows.
 */
using Bunit;
using C1.Blazor.Grid;
using C1.Blazor.Input;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Xunit;

namespace C1.Blazor.Tests;

public class GridControlTests : C1TestContext
{
    // 6 rows x 4 columns, the first row frozen, cells "r{row}c{column}", editable below the frozen row.
    private class TestAdapter : GridControlAdapter
    {
        /// <summary>
        /// Text typed into an editor, keyed by (row, column). Text prefers it over the generated
        /// r{row}c{column} string, and only OnEditEnded writes it.
        /// </summary>
        public readonly Dictionary<(int, int), string> Values = new();
        /// <summary>
        /// Per-column width overrides read by GetColumnInfo. The grid only picks up changes after
        /// ColumnsResized raises a dimension change.
        /// </summary>
        public readonly Dictionary<int, GridLength> Widths = new();
        /// <summary>
        /// Settable so a test can swap in an adapter with far more rows.
        /// </summary>
        public int Rows = 6;

        public override int RowsCount => Rows;
        public override int ColumnsCount => 4;
        public override int GetFrozenRows() => 1;
        public override bool IsTopFreezingSeparatorVisible() => true;
        public override bool IsMouseOverEnabled => true;
        public override bool IsSelectionEnabled => true;
        public override bool IsMultipleSelection => true;
        public override bool AllowEditing(GridControlRange range) => range.Row > 0;

        /// <summary>
        /// A column with an override gets that width with a minimum of 0 and no upper bound. Any
        /// other column falls back to the base info, which the width test shows as 150px.
        /// </summary>
        protected override ColumnInfo GetColumnInfo(int column) => Widths.TryGetValue(column, out var w) ? new ColumnInfo(w, 0, double.PositiveInfinity, true) : base.GetColumnInfo(column);

        /// <summary>
        /// Raises a dimension change covering count columns starting at column, so the grid rereads
        /// their ColumnInfo.
        /// </summary>
        public void ColumnsResized(int column, int count) => OnColumnsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(column, count));

        public string Text(GridControlRange r) => Values.TryGetValue((r.Row, r.Column), out var v) ? v : $"r{r.Row}c{r.Column}";

        public override RenderFragment GetCellContentRenderFragment(GridControlRange range) => b => b.AddContent(0, Text(range));

        /// <summary>
        /// Seeds a C1TextBox with the cell's current text and hands the instance to editorCreated
        /// through a reference capture. That is how OnEditEnded later receives it as editor and can
        /// read the typed Text.
        /// </summary>
        protected override RenderFragment GetCellEditorFragment(GridControlRange range, Action<ComponentBase> editorCreated) => b =>
        {
            b.OpenComponent<C1TextBox>(0);
            b.AddAttribute(1, nameof(C1TextBox.Text), Text(range));
            b.AddComponentReferenceCapture(2, c => editorCreated((ComponentBase)c));
            b.CloseComponent();
        };

        public override void OnEditEnded(GridControlRange range, ComponentBase editor, bool editCancelled)
        {
            // A cancelled edit, as with Escape, stores nothing, so the cell keeps its old text.
            if (!editCancelled)
            {
                Values[(range.Row, range.Column)] = ((C1TextBox)editor).Text;
            }
        }
    }

    private class TestGrid : C1GridControl
    {
        public TestGrid()
        {
            // Setting Adapter in the constructor lets Render<TestGrid> build a working grid
            // without passing one as a parameter.
            Adapter = new TestAdapter();
        }
    }

    /// <summary>
    /// With virtualization off, every one of the 6 x 4 cells renders, so 24 [row-index] elements
    /// means the first render is done. The third argument of the single initGridControl call is the
    /// DotNetObjectReference whose Value receives the simulated events.
    /// </summary>
    private (IRenderedComponent<TestGrid> cut, C1GridControl.GridControlInterop interop) RenderGrid()
    {
        var cut = Render<TestGrid>(p => p
            .Add(g => g.IsVirtualizationEnabled, false)
            .Add(g => g.ShowMarquee, true)
            .Add(g => g.SelectionStyle, (C1.Blazor.Core.C1Style)"background-color:yellow;"));
        cut.WaitForAssertion(() => Assert.Equal(24, cut.FindAll("[row-index]").Count));
        var init = JSInterop.Invocations["C1.Grid.initGridControl"].Single();
        return (cut, ((DotNetObjectReference<C1GridControl.GridControlInterop>)init.Arguments[2]).Value);
    }

    /// <summary>
    /// Passes key as both of the first two arguments, with shift as the only modifier, and blocks
    /// on the task to get the bool the tests assert. Keys sent while an editor is open use phase 3.
    /// </summary>
    private static bool Key(C1GridControl.GridControlInterop interop, string key, bool shift = false, int phase = 2)
    {
        return interop.OnKeyDown(key, key, false, shift, false, false, false, phase).Result;
    }

    [Fact]
    public void Renders_CellsOfTheAdapter_WithFrozenRowInStickyBand()
    {
        var (cut, _) = RenderGrid();

        Assert.Equal("r2c3", cut.Find("[row-index='2'][col-index='3']").TextContent);
        // Cells of the frozen row sit two levels below an element whose style makes that band
        // sticky, while row 1 is in the scrolling part.
        Assert.Contains("sticky", cut.Find("[row-index='0'][col-index='1']").ParentElement.ParentElement.GetAttribute("style"));
        Assert.DoesNotContain("sticky", cut.Find("[row-index='1'][col-index='1']").ParentElement.ParentElement.GetAttribute("style"));
    }

    [Fact]
    public void FrozenLinesBrush_ColorsTheSeparatorBelowTheFrozenRow()
    {
        var (cut, _) = RenderGrid();
        // Property changes go through InvokeAsync so they run on the renderer's dispatcher.
        cut.InvokeAsync(() => cut.Instance.FrozenLinesBrush = "#ff0000").Wait();

        cut.WaitForAssertion(() => Assert.Contains("background-color:#ff0000", cut.Find(".c1-grid-freezing-separator").GetAttribute("style").Replace(" ", "")));
        Assert.Contains("top:40.5px", cut.Find(".c1-grid-freezing-separator").GetAttribute("style"));
    }

    [Fact]
    public void Hover_TintsTheCellUnderTheMouse_UntilItLeaves()
    {
        var (cut, interop) = RenderGrid();
        interop.OnCellPointer("hover", 2, 1, "mouse", 0, 0, false, false, false, false).Wait();

        Assert.Equal(new GridControlRange(2, 1), cut.Instance.HoverRange);
        cut.WaitForAssertion(() => Assert.Contains("box-shadow", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style")));
        Assert.DoesNotContain("box-shadow", cut.Find("[row-index='2'][col-index='2']").GetAttribute("style") ?? "");
        // Row and column -1 mean the pointer is over no cell, which clears the tint from (2,1).
        interop.OnCellPointer("hover", -1, -1, "mouse", 0, 0, false, false, false, false).Wait();
        cut.WaitForAssertion(() => Assert.DoesNotContain("box-shadow", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style") ?? ""));
    }

    [Fact]
    public void Keyboard_MovesCursor_ShiftExtendsSelection_AndRaisesSelectionChanged()
    {
        var (cut, interop) = RenderGrid();
        var grid = cut.Instance;
        int changed = 0;
        grid.SelectionChanged += (s, e) => changed++;
        // The count starts here. This assignment, ArrowDown and the shifted ArrowRight each change
        // the selection once, giving 3.
        cut.InvokeAsync(() => grid.Selection = new GridControlRange(1, 0)).Wait();

        Assert.True(Key(interop, "ArrowDown"));
        Assert.Equal(new GridControlRange(2, 0), grid.CursorRange);
        Assert.True(Key(interop, "ArrowRight", shift: true));

        // (2,0,1,2) is one row by two columns starting at row 2, column 0. Shift widened the
        // selection while the cursor stayed at (2,0).
        Assert.Equal(new GridControlRange(2, 0, 1, 2), grid.Selection);
        Assert.Equal(new GridControlRange(2, 0), grid.CursorRange);
        Assert.Equal(3, changed);
        cut.WaitForAssertion(() => Assert.Contains("yellow", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style")));
        // Row 3 is outside the one-row selection, so it gets no selection style. The marquee below
        // starts at row 2 x 41 = 82px and spans two columns, 2 x 150 = 300px.
        Assert.DoesNotContain("yellow", cut.Find("[row-index='3'][col-index='1']").GetAttribute("style") ?? "");
        // the marquee outlines the selection: rows of 41px, columns of 150px
        cut.WaitForAssertion(() => Assert.Contains("left:0px;top:82px;width:300px;height:41px", cut.Find(".c1-grid-marquee").GetAttribute("style")));
    }

    [Fact]
    public void DoubleTap_Edits_EnterCommitsAndMovesDown_EscapeCancels()
    {
        var (cut, interop) = RenderGrid();
        var grid = cut.Instance;
        var adapter = (TestAdapter)grid.Adapter;

        // A double tap opens the editor on the tapped cell; its input appears only after a render,
        // hence WaitForAssertion.
        interop.OnCellPointer("doubletap", 2, 1, "mouse", 0, 0, false, false, false, false).Wait();
        Assert.Equal(new GridControlRange(2, 1), grid.EditorRange);
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input("edited"));
        // Enter commits through OnEditEnded and moves the cursor one row down to (3,1).
        Assert.True(Key(interop, "Enter", phase: 3));

        Assert.Null(grid.EditorRange);
        Assert.Equal("edited", adapter.Values[(2, 1)]);
        Assert.Equal(new GridControlRange(3, 1), grid.CursorRange);
        cut.WaitForAssertion(() => Assert.Equal("edited", cut.Find("[row-index='2'][col-index='1']").TextContent));

        // F2 opens an editor at the cursor, which is now (3,1).
        Assert.True(Key(interop, "F2"));
        cut.WaitForAssertion(() => cut.Find("[edit] input").Input("dropped"));
        Key(interop, "Escape", phase: 3);
        Assert.Null(grid.EditorRange);
        // Escape cancelled the edit, so (3,1) has no stored text. StartEditing on the frozen row
        // below returns false because AllowEditing rejects row 0.
        Assert.False(adapter.Values.ContainsKey((3, 1)));

        // the frozen row is not editable
        Assert.False(cut.InvokeAsync(() => grid.StartEditing(new GridControlRange(0, 1))).Result);
    }

    [Fact]
    public void Cursor_CanBeCancelled_AndSelectAllTakesTheNavigableRange()
    {
        var (cut, _) = RenderGrid();
        var grid = cut.Instance;
        // Vetoes any move to row 4, so SetCursor(4,2) returns false and the cursor stays at (3,2).
        grid.CursorChanging += (s, e) => e.Cancel = e.CellRange?.Row == 4;

        Assert.True(cut.InvokeAsync(() => grid.SetCursor(3, 2)).Result);
        Assert.False(cut.InvokeAsync(() => grid.SetCursor(4, 2)).Result);
        Assert.Equal(new GridControlRange(3, 2), grid.CursorRange);

        cut.InvokeAsync(() => grid.SelectAll()).Wait();
        // SelectAll includes the frozen row: 6 rows by 4 columns from (0,0).
        Assert.Equal(new GridControlRange(0, 0, 6, 4), grid.Selection);
        // Row -1 stands for all of column 3, which lies fully inside the selection.
        Assert.Equal(GridSelectedState.Selected, grid.GetSelectedState(new GridControlRange(-1, 3)));
        // Selecting null without extending clears the selection, leaving SelectedRanges null.
        cut.InvokeAsync(() => grid.Select((GridControlRange)null, false)).Wait();
        Assert.Null(grid.SelectedRanges);
    }

    [Fact]
    public void LengthList_OffsetsFollowSetInsertRemoveAndMove()
    {
        // Five lengths of 10 each, as the first offset shows: offset 3 = 3 x 10 = 30.
        var list = new C1LengthList(5, 10, 2);
        Assert.Equal(30, list.GetOffset(3));
        // SetItem returns the change in length: 25 - 10 = 15, then 0 when the value is already 25.
        // Offset 3 becomes 10 + 25 + 10 = 45.
        Assert.Equal(15, list.SetItem(1, 25));
        Assert.Equal(0, list.SetItem(1, 25));
        Assert.Equal(45, list.GetOffset(3));

        // Two 10s go in at the front, giving [10,10,10,25,10,10,10], so offset 5 = 65. Removing
        // indices 2 and 3 then leaves five 10s, and offset 2 = 20.
        list.InsertRange(0, 2);
        Assert.Equal(7, list.Count);
        Assert.Equal(65, list.GetOffset(5));
        list.RemoveRange(2, 2);
        Assert.Equal(20, list.GetOffset(2));
        list.SetItem(0, 30);
        // After index 0 is set to 30, the move carries that item to index 4: [10,10,10,10,30], so
        // offset 4 = 40.
        list.MoveRange(0, 4, 1);
        Assert.Equal(30, list[4]);
        Assert.Equal(40, list.GetOffset(4));
        // Clearing resets every length to 10, and an offset past the end stops at the total, 5 x
        // 10 = 50.
        list.ClearRange(0, 5);
        Assert.Equal(50, list.GetOffset(100));
    }

    [Fact]
    public void ColumnWidths_FollowADimensionChangeOfSeveralColumns_AndABareStarIsOneStar()
    {
        var (cut, _) = RenderGrid();
        var adapter = (TestAdapter)cut.Instance.Adapter;
        // Numbers and "*" convert to GridLength. Column 0 keeps the default 150px, and the bare
        // star becomes 1fr.
        adapter.Widths[1] = 60;
        adapter.Widths[2] = 70;
        adapter.Widths[3] = "*";
        cut.InvokeAsync(() => adapter.ColumnsResized(1, 3)).Wait();

        cut.WaitForAssertion(() => Assert.Contains("grid-template-columns:150px60px70px1fr", cut.Find("[row-index='2'][col-index='1']").ParentElement.GetAttribute("style").Replace(" ", "")));
    }

    [Fact]
    public void SelectingMinusOneRowAndColumn_SelectsEveryCell()
    {
        var (cut, _) = RenderGrid();

        cut.InvokeAsync(() => cut.Instance.Select(new GridControlRange(-1, -1), false)).Wait();
        Assert.Equal(new GridControlRange(0, 0, 6, 4), cut.Instance.Selection);
    }

    [Fact]
    public void WithoutVirtualization_ScrolledFarDown_EveryRowKeepsItsGridLine()
    {
        // The mocked scroll call answers with a vertical offset of 41 x 700 = 28700.
        JSInterop.Setup<double[]>("C1.Core.scrollViewerChangeView", _ => true).SetResult(new double[] { 0, 41 * 700, 600, 400 });
        var (cut, _) = RenderGrid();
        // 1100 rows means one frozen row plus 1099 in the scrolling band, which the template lists
        // as repeat(1099,41px).
        cut.InvokeAsync(() => cut.Instance.Adapter = new TestAdapter { Rows = 1100 }).Wait();
        cut.InvokeAsync(() => cut.Instance.ChangeView(null, 41 * 700)).Wait();

        cut.WaitForAssertion(() => Assert.Equal(41 * 700, cut.Instance.ScrollPosition.Y));
        cut.WaitForAssertion(() => Assert.Contains("grid-template-rows:repeat(1099,41px)", cut.Find("[row-index='2'][col-index='1']").ParentElement.GetAttribute("style").Replace(" ", "")));
        Assert.Contains("grid-row:2/span1", cut.Find("[row-index='2'][col-index='1']").GetAttribute("style").Replace(" ", ""));
        Assert.Contains("grid-row:1000/span1", cut.Find("[row-index='1000'][col-index='1']").GetAttribute("style").Replace(" ", ""));
    }
}
