using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// A scrollable, virtualized grid of cells supplied by a <see cref="GridControlAdapter"/>: it keeps the cursor, the selection
    /// and the cell editor, handles keyboard and pointer input, and renders the cells with frozen rows and columns.
    /// </summary>
    /// <remarks>
    /// All ranges of this class are in global coordinates of the adapter. FlexGrid derives from it.
    /// </remarks>
    public partial class C1GridControl : C1View
    {
        #region Fields

        /// <summary>
        /// _cursorRange is null when there is no cursor.
        /// </summary>
        private GridControlAdapter _adapter;
        private GridControlKeyboardHandler _keyboardHandler;
        private readonly GridControlEditHandler _editHandler;
        private readonly GridControlSelectionHandler _selectionHandler;
        private GridControlRange _cursorRange;
        private C1Style _cellStyle;
        private C1Style _selectionStyle;
        private C1Style _cursorStyle;
        private readonly CachedValue<C1Style> _actualCellStyle;
        private readonly CachedValue<C1Style> _actualSelectionStyle;
        private readonly CachedValue<C1Style> _actualCursorStyle;

        /// <summary>
        /// The unique CSS class of this instance, emitted on the root element.
        /// </summary>
        protected string _id = "c1gc" + Guid.NewGuid().ToString("N").Substring(0, 12);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="C1GridControl"/> class with a default adapter and keyboard handler.
        /// </summary>
        public C1GridControl()
        {
            // The edit and selection handlers must exist before Adapter is assigned below, because
            // its setter calls FinishEditing and MoveSelection.
            _editHandler = new GridControlEditHandler(this);
            _selectionHandler = new GridControlSelectionHandler(this);
            _actualCellStyle = new CachedValue<C1Style>(GetCellStyle);
            _actualSelectionStyle = new CachedValue<C1Style>(GetSelectionStyle);
            _actualCursorStyle = new CachedValue<C1Style>(GetCursorStyle);
            KeyboardHandler = new GridControlKeyboardHandler();
            Adapter = new GridControlAdapter();
        }

        /// <summary>
        /// Gets the size (in pixels) of the icons shown in the cells.
        /// </summary>
        public static double DefaultIconSize => 16;

        #region Adapter and keyboard handler

        /// <summary>
        /// Gets or sets the adapter that supplies the cells (counts, sizes, content, editors, selection rules).
        /// </summary>
        public GridControlAdapter Adapter
        {
            get
            {
                return _adapter;
            }
            set
            {
                // Assigning the same adapter again does nothing. In particular, it does not clear
                // the cursor or the selection.
                if (_adapter == value)
                {
                    return;
                }
                // The edit is cancelled without the option of keeping the editor open, because the
                // editor belongs to a cell of the outgoing adapter.
                FinishEditing(true, false);
                if (_adapter != null)
                {
                    // The old adapter is unsubscribed and detached, so its changes no longer move
                    // this grid's ranges.
                    _adapter.RowsChanging -= OnAdapterRowsChanging;
                    _adapter.RowsChanged -= OnAdapterRowsChanged;
                    _adapter.ColumnsChanging -= OnAdapterColumnsChanging;
                    _adapter.ColumnsChanged -= OnAdapterColumnsChanged;
                    _adapter.Grid = null;
                }
                // The cursor and the selection are in the old adapter's coordinates, so both are
                // cleared before the switch.
                _cursorRange = null;
                _selectionHandler.MoveSelection(null, false, false);
                _adapter = value;
                if (_adapter != null)
                {
                    // Grid is set before the handlers are subscribed.
                    _adapter.Grid = this;
                    _adapter.RowsChanging += OnAdapterRowsChanging;
                    _adapter.RowsChanged += OnAdapterRowsChanged;
                    _adapter.ColumnsChanging += OnAdapterColumnsChanging;
                    _adapter.ColumnsChanged += OnAdapterColumnsChanged;
                }
                // The bands and panels are rebuilt for the new row and column counts.
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Gets or sets the handler of the keys pressed while the grid has the focus.
        /// </summary>
        internal GridControlKeyboardHandler KeyboardHandler
        {
            get
            {
                return _keyboardHandler;
            }
            set
            {
                if (_keyboardHandler != null)
                {
                    _keyboardHandler.Grid = null;
                }
                _keyboardHandler = value;
                if (_keyboardHandler != null)
                {
                    _keyboardHandler.Grid = this;
                }
            }
        }

        private void OnAdapterRowsChanging(object sender, GridControlAdapterNotifyChange change)
        {
        }

        private void OnAdapterColumnsChanging(object sender, GridControlAdapterNotifyChange change)
        {
        }

        private void OnAdapterRowsChanged(object sender, GridControlAdapterNotifyChange change)
        {
            // The ranges are shifted before the repaint, so the cursor and selection are drawn on
            // their new cells.
            MoveRanges(change, true);
            InvalidateLayout();
        }

        private void OnAdapterColumnsChanged(object sender, GridControlAdapterNotifyChange change)
        {
            MoveRanges(change, false);
            // Star columns need a known viewport width. Before the first read it is 0, and
            // ReadScrollViewer computes them once the size arrives.
            if (_adapter != null && ViewportWidth > 0)
            {
                _adapter.ComputeStarColumns();
            }
            InvalidateLayout();
        }

        /// <summary>
        /// Keeps the cursor, the selection and the editor on the same cells when rows or columns are added, removed or moved.
        /// </summary>
        private void MoveRanges(GridControlAdapterNotifyChange change, bool rows)
        {
            // Only changes that shift indices move the ranges. Any other action leaves them as
            // they are.
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                case GridControlAdapterNotifyChangeAction.Remove:
                case GridControlAdapterNotifyChangeAction.Move:
                case GridControlAdapterNotifyChangeAction.Reset:
                    break;
                default:
                    return;
            }
            // This is the count after the change, and the moved ranges are clipped to it.
            var count = rows ? _adapter.RowsCount : _adapter.ColumnsCount;
            _cursorRange = MoveRange(_cursorRange, change, rows, count);
            if (_editHandler.EditorRange != null)
            {
                var editorRange = MoveRange(_editHandler.EditorRange, change, rows, count);
                // When the edited cell was removed, the edit is cancelled, and its handlers may
                // not keep it open.
                if (editorRange == null)
                {
                    FinishEditing(true, false);
                }
                else
                {
                    _editHandler.MoveRange(editorRange);
                }
            }
            var selection = _selectionHandler.SelectedRanges;
            if (selection != null)
            {
                // Ranges whose cells were all removed are dropped.
                var moved = selection.Select(r => MoveRange(r, change, rows, count)).Where(r => r != null).ToList();
                // MoveSelection is called only when at least one range actually changed.
                if (!moved.SequenceEqual(selection))
                {
                    _selectionHandler.MoveSelection(moved, false, false);
                }
            }
        }

        private static GridControlRange MoveRange(GridControlRange range, GridControlAdapterNotifyChange change, bool rows, int count)
        {
            if (range == null)
            {
                return null;
            }
            int start = rows ? range.Row : range.Column;
            int length = rows ? range.RowsCount : range.ColumnsCount;
            // Ranges with -1 in this direction (whole rows or columns) are never shifted.
            if (start < 0)
            {
                return range;
            }
            // end is exclusive.
            int end = start + length;
            switch (change.Action)
            {
                case GridControlAdapterNotifyChangeAction.Add:
                    // An insertion at or before the start shifts the whole range. An insertion
                    // inside it grows the range. For rows 5..7 (end 8), adding 2 at 3 gives 7..9,
                    // and adding 2 at 6 gives 5..9.
                    if (change.NewStartingIndex <= start)
                    {
                        start += change.NewItemsCount;
                        end += change.NewItemsCount;
                    }
                    else if (change.NewStartingIndex < end)
                    {
                        end += change.NewItemsCount;
                    }
                    break;
                case GridControlAdapterNotifyChangeAction.Remove:
                    {
                        // The removed items are [from, to). For rows 5..9 with 4 items removed at
                        // 3, removedBefore = 2 and removedInside = 2, so the range becomes start
                        // 3, end 6, that is, rows 3..5.
                        int from = change.OldStartingIndex, to = change.OldStartingIndex + change.OldItemsCount;
                        int removedBefore = Math.Max(0, Math.Min(start, to) - from);
                        int removedInside = Math.Max(0, Math.Min(end, to) - Math.Max(start, from));
                        start -= removedBefore;
                        end -= removedBefore + removedInside;
                        // Every cell of the range was removed.
                        if (end <= start)
                        {
                            return null;
                        }
                    }
                    break;
                case GridControlAdapterNotifyChangeAction.Move:
                    // Only a single row or column inside the moved block follows the block. Any
                    // other range is shifted as if the block were first removed and then inserted
                    // at NewStartingIndex. For 2 items moved from 1 to 4, start 6 becomes 4, then
                    // 6 again.
                    if (length == 1 && start >= change.OldStartingIndex && start < change.OldStartingIndex + change.NewItemsCount)
                    {
                        start += change.NewStartingIndex - change.OldStartingIndex;
                    }
                    else
                    {
                        if (start >= change.OldStartingIndex + change.NewItemsCount)
                        {
                            start -= change.NewItemsCount;
                        }
                        if (start >= change.NewStartingIndex)
                        {
                            start += change.NewItemsCount;
                        }
                    }
                    // A move keeps the length of the range.
                    end = start + length;
                    break;
            }
            // Reset does not shift anything. The range is only clipped to the new count.
            end = Math.Min(end, count);
            if (end <= start)
            {
                return null;
            }
            return rows ? new GridControlRange(start, range.Column, end - start, range.ColumnsCount)
                : new GridControlRange(range.Row, start, range.RowsCount, end - start);
        }

        #endregion

        #region Appearance

        /// <summary>
        /// Identifies the <see cref="GridLinesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty = DependencyPropertyEx.Register<C1GridControl, GridLinesVisibility>(nameof(GridLinesVisibility),
            GridLinesVisibility.Horizontal, null, delegate (C1GridControl c, GridLinesVisibility o, GridLinesVisibility n) { c.Refresh(); }, null, false);

        /// <summary>
        /// Gets or sets which grid lines are drawn between the cells.
        /// </summary>
        [Parameter]
        public GridLinesVisibility GridLinesVisibility
        {
            get { return (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the grid lines in pixels.
        /// </summary>
        [Parameter]
        public double GridLinesWidth { get; set; } = 1.0;

        /// <summary>
        /// Gets or sets the color of the grid lines.
        /// </summary>
        [Parameter]
        public C1Color GridLinesBrush { get; set; } = C1Color.LightGray;

        /// <summary>
        /// Identifies the <see cref="FrozenLinesBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FrozenLinesBrushProperty = DependencyPropertyEx.Register<C1GridControl, C1Color>(nameof(FrozenLinesBrush),
            null, null, delegate (C1GridControl c, C1Color o, C1Color n) { c._manipulationLayer?.UpdateFreezingLinesBrushes(); c.Refresh(); }, null, false);

        /// <summary>
        /// Gets or sets the color of the lines that separate the frozen cells; when null, <see cref="GridLinesBrush"/> is used.
        /// </summary>
        [Parameter]
        public C1Color FrozenLinesBrush
        {
            get { return (C1Color)GetValue(FrozenLinesBrushProperty); }
            set { SetValue(FrozenLinesBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ShowMarquee"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMarqueeProperty = DependencyPropertyEx.Register<C1GridControl, bool>(nameof(ShowMarquee),
            false, null, delegate (C1GridControl c, bool o, bool n) { c.Refresh(); }, null, false);

        /// <summary>
        /// Gets or sets whether an outline is drawn around the selection.
        /// </summary>
        [Parameter]
        public bool ShowMarquee
        {
            get { return (bool)GetValue(ShowMarqueeProperty); }
            set { SetValue(ShowMarqueeProperty, value); }
        }

        /// <summary>
        /// Gets or sets what the Tab key does: <see cref="GridTabAction.Cycle"/> moves the cursor across the cells,
        /// <see cref="GridTabAction.None"/> leaves the key to the browser.
        /// </summary>
        [Parameter]
        public GridTabAction KeyActionTab { get; set; } = GridTabAction.Cycle;

        /// <summary>
        /// Identifies the <see cref="KeyActionEnter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty KeyActionEnterProperty = DependencyPropertyEx.Register<C1GridControl, GridEnterAction>(nameof(KeyActionEnter),
            GridEnterAction.MoveDown, null, null, null, false);

        /// <summary>
        /// Gets or sets what the Enter key does after it commits an edit.
        /// </summary>
        [Parameter]
        public GridEnterAction KeyActionEnter
        {
            get { return (GridEnterAction)GetValue(KeyActionEnterProperty); }
            set { SetValue(KeyActionEnterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the base style of every cell.
        /// </summary>
        [Parameter]
        public C1Style CellStyle
        {
            get
            {
                return _cellStyle;
            }
            set
            {
                // Even an identical value drops the cache and repaints.
                _cellStyle = value;
                InvalidateCellStyle();
            }
        }

        /// <summary>
        /// Gets or sets the style of the selected cells.
        /// </summary>
        [Parameter]
        public C1Style SelectionStyle
        {
            get
            {
                return _selectionStyle;
            }
            set
            {
                _selectionStyle = value;
                InvalidateSelectionStyle();
            }
        }

        /// <summary>
        /// Gets or sets the style of the cursor cell (merged over the selection style).
        /// </summary>
        [Parameter]
        public C1Style CursorStyle
        {
            get
            {
                return _cursorStyle;
            }
            set
            {
                _cursorStyle = value;
                InvalidateCursorStyle();
            }
        }

        /// <summary>
        /// Gets the style applied to every cell (cached result of the cell style).
        /// </summary>
        public C1Style ActualCellStyle => _actualCellStyle.Value;

        /// <summary>
        /// Gets the style applied to the selected cells (cached result of <see cref="GetSelectionStyle"/>).
        /// </summary>
        public C1Style ActualSelectionStyle => _actualSelectionStyle.Value;

        /// <summary>
        /// Gets the style applied to the cursor cell (cached result of <see cref="GetCursorStyle"/>).
        /// </summary>
        public C1Style ActualCursorStyle => _actualCursorStyle.Value;

        private C1Style GetCellStyle()
        {
            return CellStyle;
        }

        /// <summary>
        /// Computes the style of the selected cells.
        /// </summary>
        /// <returns>The style.</returns>
        protected virtual C1Style GetSelectionStyle()
        {
            return SelectionStyle;
        }

        /// <summary>
        /// Computes the style of the cursor cell: the selection style with the cursor style over it.
        /// </summary>
        /// <returns>The style.</returns>
        protected virtual C1Style GetCursorStyle()
        {
            // A new style is built on each computation. The selection style is merged first, so
            // the cursor style wins where both set a value.
            var result = new C1Style();
            // This uses the actual selection style, so an overridden GetSelectionStyle also
            // reaches the cursor.
            result.Merge(ActualSelectionStyle);
            result.Merge(CursorStyle);
            return result;
        }

        /// <summary>
        /// Forgets the cached cell style and repaints the cells.
        /// </summary>
        protected void InvalidateCellStyle()
        {
            _actualCellStyle.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Forgets the cached selection and cursor styles and repaints the cells.
        /// </summary>
        protected void InvalidateSelectionStyle()
        {
            _actualSelectionStyle.Invalidate();
            // The cursor style contains the selection style, so both caches are dropped together.
            _actualCursorStyle.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Forgets the cached cursor style and repaints the cells.
        /// </summary>
        protected void InvalidateCursorStyle()
        {
            _actualCursorStyle.Invalidate();
            Refresh();
        }

        /// <summary>
        /// Kept for compatibility with platforms where brushes must be frozen; does nothing here.
        /// </summary>
        /// <param name="brush">The brush.</param>
        protected void FreezeBrush(C1Color brush)
        {
        }

        /// <summary>
        /// Gets the zoom factor of the cells.
        /// </summary>
        public double ZoomScale => 1.0;

        /// <summary>
        /// Gets or sets whether only the cells inside the viewport are rendered.
        /// </summary>
        [Parameter]
        public bool IsVirtualizationEnabled { get; set; } = true;

        #endregion

        #region Cursor and selection

        /// <summary>
        /// Occurs before the selection changes; it can be cancelled.
        /// </summary>
        public event EventHandler<GridControlSelectionEventArgs> SelectionChanging;

        /// <summary>
        /// Occurs after the selection changed.
        /// </summary>
        public event EventHandler<GridControlSelectionEventArgs> SelectionChanged;

        /// <summary>
        /// Occurs before the cursor moves; it can be cancelled.
        /// </summary>
        public event EventHandler<GridControlRangeEventArgs> CursorChanging;

        /// <summary>
        /// Occurs after the cursor moved.
        /// </summary>
        public event EventHandler<GridControlRangeEventArgs> CursorChanged;

        /// <summary>
        /// Gets the range of the cursor cell (merged cells included), or null when there is no cursor.
        /// </summary>
        public GridControlRange CursorRange => _cursorRange;

        /// <summary>
        /// Moves the cursor to the specified cell.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <returns>True if the cursor is on the cell; false if the move was cancelled.</returns>
        public bool SetCursor(int row, int column)
        {
            return SetCursor(new GridControlRange(row, column), true);
        }

        /// <summary>
        /// Moves the cursor to the specified range (grown to its merged cells); null removes the cursor.
        /// Raises <see cref="CursorChanging"/> and <see cref="CursorChanged"/>.
        /// </summary>
        /// <param name="range">The new cursor range.</param>
        /// <param name="cancellable">Whether handlers of the changing event may cancel the move.</param>
        /// <returns>True if the cursor is on the range; false if the move was cancelled.</returns>
        public bool SetCursor(GridControlRange range, bool cancellable)
        {
            // The cursor always covers whole merged cells.
            var newRange = range != null ? Adapter.GetMergedRange(range) : null;
            // When the cursor is already on the range, this returns true without raising any
            // event.
            if (newRange == _cursorRange)
            {
                return true;
            }
            // The changing args carry the cancellable flag. The changed args below are never
            // cancellable.
            var changing = new GridControlRangeEventArgs(cancellable, newRange);
            Adapter.OnCursorChanging(changing);
            if (changing.Cancel)
            {
                return false;
            }
            var oldRange = _cursorRange;
            _cursorRange = newRange;
            // Only the cells the cursor left and the cells it entered are repainted.
            if (oldRange != null)
            {
                Refresh(oldRange);
            }
            if (newRange != null)
            {
                Refresh(newRange);
            }
            Adapter.OnCursorChanged(new GridControlRangeEventArgs(false, newRange));
            return true;
        }

        /// <summary>
        /// Gets or sets the active selected range (the last of <see cref="SelectedRanges"/>).
        /// Setting it selects that range only and puts the cursor at its start.
        /// </summary>
        public GridControlRange Selection
        {
            get
            {
                return SelectedRanges?.LastOrDefault();
            }
            set
            {
                if (value != null)
                {
                    // The cursor goes to the top-left cell of the range without the option of
                    // cancelling. A null value leaves the cursor where it is.
                    SetCursor(new GridControlRange(value.Row, value.Column), false);
                }
                Select(value, false);
            }
        }

        /// <summary>
        /// Gets or sets the selected ranges; null when nothing is selected.
        /// </summary>
        public IReadOnlyList<GridControlRange> SelectedRanges
        {
            get
            {
                return _selectionHandler.SelectedRanges;
            }
            set
            {
                _selectionHandler.MoveSelection(value, true, true);
            }
        }

        /// <summary>
        /// Selects a range of cells (null clears the selection).
        /// </summary>
        /// <param name="range">The range to select.</param>
        /// <param name="scrollIntoView">Whether to scroll the range into view.</param>
        /// <param name="hideSelectionAdorners">Whether to hide the selection adorners.</param>
        public void Select(GridControlRange range, bool scrollIntoView, bool hideSelectionAdorners = false)
        {
            Select(range != null ? new[] { range } : null, scrollIntoView, hideSelectionAdorners);
        }

        /// <summary>
        /// Selects several ranges of cells (null clears the selection). The ranges are clipped to the navigable range and
        /// mapped to the adapter's selection units; <see cref="SelectionChanging"/> may cancel the change.
        /// </summary>
        /// <param name="ranges">The ranges to select.</param>
        /// <param name="scrollIntoView">Whether to scroll the last range into view.</param>
        /// <param name="hideSelectionAdorners">Whether to hide the selection adorners.</param>
        public void Select(IEnumerable<GridControlRange> ranges, bool scrollIntoView, bool hideSelectionAdorners = false)
        {
            // Any change of selection closes the selection menu.
            ShowGridSelectionMenu(false);
            _selectionHandler.Select(ranges);
            var selection = Selection;
            if (scrollIntoView && selection != null)
            {
                // Only the active (last) range is scrolled into view.
                ScrollIntoView(selection);
            }
            if (_selectionLayer != null)
            {
                _selectionLayer.ShowAdorners = !hideSelectionAdorners;
            }
        }

        /// <summary>
        /// Selects the whole navigable range when the adapter allows multiple selection.
        /// </summary>
        public void SelectAll()
        {
            // With single selection, SelectAll does nothing.
            if (Adapter.IsMultipleSelection)
            {
                Select(Adapter.NavigableRange, false);
            }
        }

        /// <summary>
        /// Grows a range until no merged cell sticks out of it.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns>The range grown to whole merged cells.</returns>
        public GridControlRange ExpandToMergedRanges(GridControlRange range)
        {
            // Null and empty ranges, and ranges with -1 (whole rows or columns), are returned
            // unchanged.
            if (range == null || range.IsEmpty || range.Row < 0 || range.Column < 0)
            {
                return range;
            }
            int r1 = range.Row, c1 = range.Column, r2 = range.Row2, c2 = range.Column2;
            bool changed = true;
            // Growing can bring new merged cells onto the edges, so the pass repeats until the
            // bounds stop changing. For example, a cell merged over rows 1..3 grows rows 2..2 to
            // 1..3. A cell in row 3 merged over columns 2..4 then widens the range on the next
            // pass.
            while (changed)
            {
                changed = false;
                int n1 = r1, m1 = c1, n2 = r2, m2 = c2;
                void Grow(int row, int column)
                {
                    var merged = Adapter.GetMergedRange(new GridControlRange(row, column));
                    n1 = Math.Min(n1, merged.Row);
                    m1 = Math.Min(m1, merged.Column);
                    n2 = Math.Max(n2, merged.Row2);
                    m2 = Math.Max(m2, merged.Column2);
                }
                // Only the edge cells are checked. A merged cell that sticks out of the range must
                // cross its edge.
                for (int row = r1; row <= r2; row++)
                {
                    Grow(row, c1);
                    Grow(row, c2);
                }
                for (int column = c1; column <= c2; column++)
                {
                    Grow(r1, column);
                    Grow(r2, column);
                }
                if (n1 != r1 || m1 != c1 || n2 != r2 || m2 != c2)
                {
                    r1 = n1;
                    c1 = m1;
                    r2 = n2;
                    c2 = m2;
                    changed = true;
                }
            }
            // The bounds are inclusive, hence the +1: rows 1..3 give 3 rows.
            return new GridControlRange(r1, c1, r2 - r1 + 1, c2 - c1 + 1);
        }

        /// <summary>
        /// Gets whether a range is selected. A row or column of -1 tests a whole column or row.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns><see cref="GridSelectedState.Selected"/> if any selected range covers it.</returns>
        public GridSelectedState GetSelectedState(GridControlRange range)
        {
            return Adapter.GetSelectedTimes(range) > 0 ? GridSelectedState.Selected : GridSelectedState.None;
        }

        /// <summary>
        /// Gets the number of selected ranges that cover a range.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns>The number of times the range is selected.</returns>
        public int GetSelectedTimes(GridControlRange range)
        {
            return Adapter.GetSelectedTimes(range);
        }

        /// <summary>
        /// Shows or hides the selection menu; the base control has none.
        /// </summary>
        /// <param name="visible">Whether the menu is shown.</param>
        /// <param name="anchorCell">The cell the menu is placed at.</param>
        internal virtual void ShowGridSelectionMenu(bool visible, GridControlRange anchorCell = null)
        {
        }

        #endregion

        #region Editing

        /// <summary>
        /// Gets the range of the cell being edited, or null.
        /// </summary>
        public GridControlRange EditorRange => _editHandler.EditorRange;

        /// <summary>
        /// Gets the editor of the cell being edited, or null.
        /// </summary>
        public ComponentBase ActiveEditor => _editHandler.ActiveEditor;

        /// <summary>
        /// Gets whether the current edit is a full edit (arrow keys stay in the editor).
        /// </summary>
        public bool FullEdit => _editHandler.FullEdit;

        /// <summary>
        /// Opens the editor of a cell when the adapter allows editing it and <c>BeginningEdit</c> is not cancelled.
        /// </summary>
        /// <param name="range">The cell to edit.</param>
        /// <param name="fullEdit">Whether arrow keys stay in the editor.</param>
        /// <param name="focus">Whether the editor gets the focus.</param>
        /// <param name="disableAnimation">Whether scrolling to the cell is immediate.</param>
        /// <returns>True if the editor opened.</returns>
        public virtual bool StartEditing(GridControlRange range, bool fullEdit = true, bool focus = true, bool disableAnimation = false)
        {
            if (range == null)
            {
                return false;
            }
            // The edit handler decides whether the cell can be edited and the editor opens.
            bool started = _editHandler.StartEditing(range.Row, range.Column, fullEdit, focus, disableAnimation);
            if (started)
            {
                ShowGridSelectionMenu(false);
            }
            return started;
        }

        /// <summary>
        /// Commits or cancels the open editor.
        /// </summary>
        /// <param name="cancel">Whether the edits are discarded.</param>
        /// <param name="cancellable">Whether <c>CellEditEnding</c> handlers may keep the editor open.</param>
        /// <returns>False if the editor stays open.</returns>
        public bool FinishEditing(bool cancel = false, bool cancellable = true)
        {
            return _editHandler.FinishEditing(cancel, cancellable);
        }

        internal void OnCellEditorCreated(ComponentBase editor)
        {
            _editHandler.OnCellEditorCreated(editor);
        }

        // completes with the editor of the cell being edited once it is created, or with null when the edit ended first
        internal Task<ComponentBase> EditorCreated => _editHandler.EditorCreated;

        #endregion

        #region Event hooks

        /// <summary>
        /// Called before a cell editor opens; set <see cref="CancelEventArgs.Cancel"/> to keep it closed.
        /// </summary>
        protected internal virtual void OnBeginningEdit(GridControlEditEventArgs e)
        {
        }

        /// <summary>
        /// Called when the cell editor was created.
        /// </summary>
        protected internal virtual void OnPrepareCellForEdit(GridControlEditEventArgs e)
        {
        }

        /// <summary>
        /// Called before the cell editor closes; set <see cref="CancelEventArgs.Cancel"/> to keep it open.
        /// </summary>
        protected internal virtual void OnCellEditEnding(GridControlEditEventArgs e)
        {
        }

        /// <summary>
        /// Called after the cell editor closed.
        /// </summary>
        protected internal virtual void OnCellEditEnded(GridControlEditEventArgs e)
        {
        }

        /// <summary>
        /// Raises <see cref="SelectionChanging"/>.
        /// </summary>
        protected internal virtual void OnSelectionChanging(GridControlSelectionEventArgs e)
        {
            SelectionChanging?.Invoke(this, e);
        }

        /// <summary>
        /// Raises <see cref="SelectionChanged"/>.
        /// </summary>
        protected internal virtual void OnSelectionChanged(GridControlSelectionEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises <see cref="CursorChanging"/>.
        /// </summary>
        protected internal virtual void OnCursorChanging(GridControlRangeEventArgs e)
        {
            CursorChanging?.Invoke(this, e);
        }

        /// <summary>
        /// Raises <see cref="CursorChanged"/>.
        /// </summary>
        protected internal virtual void OnCursorChanged(GridControlRangeEventArgs e)
        {
            CursorChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Called when a cell is tapped: moves the cursor to it and selects it (Shift extends the selection from the cursor).
        /// Cells outside the navigable range (headers) are left alone.
        /// </summary>
        protected internal virtual void OnCellTapped(GridControlTapEventArgs e)
        {
            // FinishEditing runs last, so an open editor is committed only for taps that will be
            // handled. If the editor stays open, the tap is ignored.
            if (e.Cancel || e.Event.Handled || !e.CellRange.Intersects(Adapter.NavigableRange) || !FinishEditing())
            {
                return;
            }
            var range = e.CellRange;
            var cursor = CursorRange;
            // Shift selects the bounding box of the cursor and the tapped cell, grown to whole
            // merged cells. The cursor itself does not move.
            if (e.Event.IsShiftPressed && cursor != null && Adapter.IsMultipleSelection)
            {
                int r1 = Math.Min(cursor.Row, range.Row), c1 = Math.Min(cursor.Column, range.Column);
                int r2 = Math.Max(cursor.Row2, range.Row2), c2 = Math.Max(cursor.Column2, range.Column2);
                Select(ExpandToMergedRanges(new GridControlRange(r1, c1, r2 - r1 + 1, c2 - c1 + 1)), false);
            }
            else if (SetCursor(range, true) && Adapter.IsSelectionEnabled)
            {
                Select(CursorRange, false);
            }
        }

        /// <summary>
        /// Called when a cell is double tapped: opens its editor.
        /// </summary>
        protected internal virtual void OnCellDoubleTapped(GridControlTapEventArgs e)
        {
            if (!e.Cancel && !e.Event.Handled)
            {
                // Opens a full edit with the focus in the editor.
                StartEditing(e.CellRange);
            }
        }

        /// <summary>
        /// Called when a cell is long pressed (touch).
        /// </summary>
        protected internal virtual void OnCellLongPressed(GridControlTapEventArgs e)
        {
        }

        #endregion

        #region Disposal

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call skips this part.
            if (!IsDisposed && disposing)
            {
                DisposeInterop();
                _actualCellStyle.Dispose();
                _actualSelectionStyle.Dispose();
                _actualCursorStyle.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
