using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Scrolling, layout, rendering and input routing of <see cref="C1GridControl"/>.
    /// </summary>
    public partial class C1GridControl
    {
        #region Fields

        // The cells are split in bands: rows = frozen top / scrollable / frozen bottom, columns = frozen left / scrollable.
        // One panel a band pair; index = rowBand * 2 + columnBand. The content panel (scrollable rows and columns) is index 3.
        private const int ContentPanelIndex = 3;
        /// <summary>
        /// One slot for each band pair: index = rowBand * 2 + columnBand, so 0 top-left, 1 top, 2
        /// left, 3 content, 4 bottom-left, 5 bottom. A slot is null until its panel is captured,
        /// and it is reset to null whenever its band is empty.
        /// </summary>
        private readonly GridControlPanel[] _panels = new GridControlPanel[6];
        /// <summary>
        /// Recomputed by UpdateLayout on every render. The ranges are also kept for bands whose
        /// panel does not exist yet, so that the capture callback in BuildCells can hand the range
        /// over.
        /// </summary>
        private readonly GridControlRange[] _panelRanges = new GridControlRange[6];
        private C1ScrollViewer _scrollViewer;
        private GridSelectionLayer _selectionLayer;
        private GridManipulationLayer _manipulationLayer;
        private ElementReference _root;
        private ElementReference _input;
        private DotNetObjectReference<GridControlInterop> _interop;
        private string _complementId;
        private bool _isRTL;
        /// <summary>
        /// These mirror the scroll viewer. ChangeView writes the requested offsets here before the
        /// browser applies them, and ReadScrollViewer later overwrites them with the values
        /// actually applied.
        /// </summary>
        private double _scrollX, _scrollY, _viewportWidth, _viewportHeight;
        /// <summary>
        /// Pixel sizes of the frozen bands, computed in UpdateLayout. The scrollable area is the
        /// viewport minus these sizes.
        /// </summary>
        private double _frozenWidth, _frozenHeight, _frozenBottomHeight;

        #endregion

        #region Scrolling and viewport

        /// <summary>
        /// Null before the first render has captured the content panel.
        /// </summary>
        internal GridControlPanel ContentPanel => _panels[ContentPanelIndex];

        /// <summary>
        /// Gets the scroll offset of the cells.
        /// </summary>
        public C1Point ScrollPosition => new C1Point(_scrollX, _scrollY);

        /// <summary>
        /// Gets the width of the scroll viewport (frozen columns included).
        /// </summary>
        public double ViewportWidth => _viewportWidth;

        /// <summary>
        /// Includes the frozen top and bottom rows.
        /// </summary>
        internal double ViewportHeight => _viewportHeight;

        /// <summary>
        /// Gets the cells visible in the scrollable area.
        /// </summary>
        public GridControlRange ViewRange
        {
            get
            {
                var panel = ContentPanel;
                // Empty before the content panel exists, and also when every row or every column
                // is frozen.
                if (panel == null || panel.DisplayRange.IsEmpty)
                {
                    return GridControlRange.Empty;
                }
                return Adapter.GetCellsInViewport(panel.DisplayRange, panel.Viewport);
            }
        }

        /// <summary>
        /// Scrolls the least amount (or as <paramref name="align"/> says) that makes a range visible.
        /// A row or column of -1 leaves that direction alone; frozen cells never need scrolling.
        /// </summary>
        /// <param name="range">The range to show.</param>
        /// <param name="align">Where the range ends up in the viewport.</param>
        /// <param name="disableAnimation">Whether the scroll is immediate.</param>
        public void ScrollIntoView(GridControlRange range, ScrollAlign align = ScrollAlign.Nearest, bool disableAnimation = false)
        {
            var panel = ContentPanel;
            if (range == null || panel == null || panel.DisplayRange.IsEmpty)
            {
                return;
            }
            var display = panel.DisplayRange;
            double? left = null, top = null;
            // Rows in the frozen bands fall outside the content panel's display range, so they
            // never cause a vertical scroll.
            if (range.Row >= 0 && range.Row >= display.Row && range.Row <= display.Row2)
            {
                double start = Adapter.GetRowOffset(display.Row, range.Row);
                // The size is clipped to the end of the scrollable rows. For display rows 2..9 and
                // a range at row 8 with 5 rows, only rows 8..9 are measured.
                double size = Adapter.GetRowOffset(range.Row, Math.Min(range.Row + range.RowsCount, display.Row + display.RowsCount));
                // The height available for scrolling excludes both frozen row bands. It is clamped
                // to 0 when the frozen bands fill the viewport.
                top = GetScrollOffset(_scrollY, Math.Max(0, _viewportHeight - _frozenHeight - _frozenBottomHeight), start, size, align);
            }
            if (range.Column >= 0 && range.Column >= display.Column && range.Column <= display.Column2)
            {
                double start = Adapter.GetColumnOffset(display.Column, range.Column);
                double size = Adapter.GetColumnOffset(range.Column, Math.Min(range.Column + range.ColumnsCount, display.Column + display.ColumnsCount));
                left = GetScrollOffset(_scrollX, Math.Max(0, _viewportWidth - _frozenWidth), start, size, align);
            }
            // When neither direction needs to move, nothing is scrolled and no view change is
            // requested.
            if (left.HasValue || top.HasValue)
            {
                ChangeView(left, top, null, disableAnimation);
            }
        }

        /// <summary>
        /// Returns the new offset, or null when the current offset already satisfies the alignment.
        /// </summary>
        private static double? GetScrollOffset(double offset, double viewport, double start, double size, ScrollAlign align)
        {
            double result;
            switch (align)
            {
                case ScrollAlign.Start:
                    result = start;
                    break;
                case ScrollAlign.End:
                    result = start + size - viewport;
                    break;
                case ScrollAlign.Center:
                    result = start + (size - viewport) / 2;
                    break;
                default:
                    // Nearest: a range that starts above the offset, or that is larger than the
                    // viewport, is aligned to its start. For offset 100 and viewport 300, a range
                    // at 350 with size 80 ends at 430, which is past 400, so the result is 130.
                    if (start < offset || size > viewport)
                    {
                        result = start;
                    }
                    else if (start + size > offset + viewport)
                    {
                        result = start + size - viewport;
                    }
                    else
                    {
                        return null;
                    }
                    break;
            }
            // End and Center can produce a negative offset near the first cells, so the result is
            // clamped to 0. There is no upper clamp, because the browser stops at the end of the
            // content.
            result = Math.Max(0, result);
            return result == offset ? null : result;
        }

        /// <summary>
        /// Scrolls the cells to an absolute offset.
        /// </summary>
        /// <param name="left">The horizontal offset, or null to keep it.</param>
        /// <param name="top">The vertical offset, or null to keep it.</param>
        /// <param name="zoomFactor">Not supported; ignored.</param>
        /// <param name="disableAnimation">Whether the scroll is immediate.</param>
        /// <returns>True if the scroll was requested.</returns>
        public bool ChangeView(double? left = null, double? top = null, float? zoomFactor = null, bool disableAnimation = false)
        {
            // Returns false before the scroll viewer is captured, or when neither offset is given.
            if (_scrollViewer == null || (left == null && top == null))
            {
                return false;
            }
            if (left.HasValue)
            {
                _scrollX = left.Value;
            }
            if (top.HasValue)
            {
                _scrollY = top.Value;
            }
            // The panels are laid out at the requested offsets at once, without waiting for the
            // browser round trip.
            UpdatePanelViewports();
            // Fire and forget. ChangeViewAsync re-reads the applied offsets when it completes.
            _ = ChangeViewAsync(left, top);
            return true;
        }

        private async Task ChangeViewAsync(double? left, double? top)
        {
            await _scrollViewer.ChangeViewAsync(left, top);
            // the offsets the browser applied (they stop at the end of the content)
            ReadScrollViewer();
        }

        private void OnScrollViewerSizeChanged(C1ScrollViewerSizeChangedEventArgs e)
        {
            ReadScrollViewer();
        }

        private void OnScrollViewerViewChanged(C1ScrollViewerViewChangedEventArgs e)
        {
            ReadScrollViewer();
        }

        private void ReadScrollViewer()
        {
            var sv = _scrollViewer;
            // After disposal the scroll state is no longer read.
            if (sv == null || IsDisposed)
            {
                return;
            }
            // Both flags are computed before the fields are overwritten below.
            bool scrolled = sv.HorizontalOffset != _scrollX || sv.VerticalOffset != _scrollY;
            bool resized = sv.ViewportWidth != _viewportWidth || sv.ViewportHeight != _viewportHeight;
            _scrollX = sv.HorizontalOffset;
            _scrollY = sv.VerticalOffset;
            _viewportWidth = sv.ViewportWidth;
            _viewportHeight = sv.ViewportHeight;
            if (resized)
            {
                // Star columns share the viewport width, so they are recomputed only when the
                // viewport size changed.
                Adapter.ComputeStarColumns();
                _manipulationLayer?.UpdateFreezingLinesPosition();
            }
            if (scrolled)
            {
                // Any scroll closes the selection menu.
                ShowGridSelectionMenu(false);
            }
            UpdatePanelViewports();
        }

        #endregion

        #region Layout callbacks

        /// <summary>
        /// Repaints the cells of a range (every cell when null).
        /// </summary>
        /// <param name="range">The cells to repaint.</param>
        /// <param name="recycleCells">Whether the cell contents may be reused.</param>
        public void Refresh(GridControlRange range = null, bool recycleCells = true)
        {
            for (int i = 0; i < _panels.Length; i++)
            {
                var panel = _panels[i];
                // With a null range, every panel is refreshed. Otherwise only the panels whose
                // band overlaps the range are refreshed.
                if (panel != null && (range == null || range.Intersects(panel.DisplayRange)))
                {
                    panel.Refresh(range, recycleCells);
                }
            }
            // The selection and manipulation layers are refreshed whether or not any panel
            // matched.
            _selectionLayer?.InvalidateLayer();
            _manipulationLayer?.Refresh(range, recycleCells);
        }

        internal void OnColumnWidthChanged(int column, int count)
        {
            InvalidateLayout();
        }

        internal void OnRowHeightChanged(int row, int count)
        {
            InvalidateLayout();
        }

        /// <summary>
        /// The frozen counts decide both where the freezing lines go and how the bands are split.
        /// The lines are updated first, then the layout.
        /// </summary>
        internal void OnFrozenColumnsOrRowsChanged()
        {
            _manipulationLayer?.UpdateFreezingLinesVisibility();
            _manipulationLayer?.UpdateFreezingLinesPosition();
            InvalidateLayout();
        }

        /// <summary>
        /// Recomputes every column from the adapter (sizes, visibility) and lays the cells out again.
        /// </summary>
        protected void InvalidateAllColumnsDimensions()
        {
            Adapter.OnColumnsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(-1));
        }

        /// <summary>
        /// Recomputes every row from the adapter (sizes, visibility) and lays the cells out again.
        /// </summary>
        protected void InvalidateAllRowsDimensions()
        {
            Adapter.OnRowsChanged(GridControlAdapterNotifyChange.CreateDimensionChange(-1));
        }

        private void InvalidateLayout()
        {
            Invalidate();
            // A null range, so every panel is repainted.
            Refresh();
        }

        /// <summary>
        /// Splits the cells in frozen and scrollable bands and gives each panel its range and viewport.
        /// </summary>
        private void UpdateLayout()
        {
            var adapter = Adapter;
            int rows = adapter.RowsCount, columns = adapter.ColumnsCount;
            // The frozen counts are bounded by the available rows, and the bottom band by what the
            // top band leaves. This way the bands never overlap. For 10 rows with 2 top and 3
            // bottom frozen rows, the row starts are {0, 2, 7} and the counts are {2, 5, 3}.
            int top = MathEx.Between(0, rows, adapter.GetFrozenRows());
            int bottom = MathEx.Between(0, rows - top, adapter.GetFrozenBottomRows());
            int left = MathEx.Between(0, columns, adapter.GetFrozenColumns());
            int[] rowStarts = { 0, top, rows - bottom };
            int[] rowCounts = { top, rows - top - bottom, bottom };
            int[] columnStarts = { 0, left };
            int[] columnCounts = { left, columns - left };
            for (int i = 0; i < _panelRanges.Length; i++)
            {
                // Same index scheme as _panels: for example, i = 3 gives row band 1 and column
                // band 1, the content panel.
                int rowBand = i / 2, columnBand = i % 2;
                _panelRanges[i] = new GridControlRange(rowStarts[rowBand], columnStarts[columnBand], rowCounts[rowBand], columnCounts[columnBand]);
            }
            // Each size is the offset from the first to the last cell of its band. A band with no
            // rows gives 0.
            _frozenHeight = adapter.GetRowOffset(0, top);
            _frozenBottomHeight = adapter.GetRowOffset(rows - bottom, rows);
            _frozenWidth = adapter.GetColumnOffset(0, left);
            for (int i = 0; i < _panels.Length; i++)
            {
                // A panel rendered later receives its range in the capture callback in BuildCells.
                if (_panels[i] != null)
                {
                    _panels[i].DisplayRange = _panelRanges[i];
                }
            }
            UpdatePanelViewports();
        }

        private void UpdatePanelViewports()
        {
            // The scrollable area is the viewport minus the frozen bands, never less than 0.
            double scrollWidth = Math.Max(0, _viewportWidth - _frozenWidth);
            double scrollHeight = Math.Max(0, _viewportHeight - _frozenHeight - _frozenBottomHeight);
            for (int i = 0; i < _panels.Length; i++)
            {
                var panel = _panels[i];
                if (panel == null)
                {
                    continue;
                }
                int rowBand = i / 2, columnBand = i % 2;
                // Only the scrollable column band follows the horizontal scroll. Frozen columns
                // always see x = 0, and likewise frozen rows always see y = 0.
                double x = columnBand == 1 ? _scrollX : 0;
                double width = columnBand == 1 ? scrollWidth : _frozenWidth;
                double y = rowBand == 1 ? _scrollY : 0;
                double height = rowBand == 1 ? scrollHeight : (rowBand == 0 ? _frozenHeight : _frozenBottomHeight);
                panel.Viewport = new C1Rect(x, y, width, height);
                // Only the content panel scrolls in both directions, so only it gets an offset.
                if (i == ContentPanelIndex)
                {
                    panel.Offset = new C1Point(_scrollX, _scrollY);
                }
            }
        }

        #endregion

        #region Rendering

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This must run before the cells are built, because BuildCells reads _panelRanges.
            UpdateLayout();

            builder.OpenElement(0, "div");
            // _id is unique to this instance and is emitted with or without a user class.
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-grid-control " + _id : Class + " c1-grid-control " + _id);
            // Style is appended after the built-in declarations, so its declarations override
            // them.
            builder.AddAttribute(2, "style", "position:relative;display:flex;flex-direction:column;overflow:hidden;" + Style);
            builder.AddElementReferenceCapture(3, e => _root = e);

            // the focus target: receives the keys and the typed text while no editor has the focus
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "c1-grid-input");
            // With no TabIndex, the focus target is still in the tab order at 0.
            builder.AddAttribute(6, "tabindex", (TabIndex ?? 0).ToString());
            builder.AddAttribute(7, "autocomplete", "off");
            builder.AddAttribute(8, "aria-label", "grid");
            builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Adapter.OnTextInput(e)));
            builder.AddElementReferenceCapture(10, e => _input = e);
            builder.CloseElement();

            builder.OpenComponent<C1ScrollViewer>(20);
            builder.AddAttribute(21, nameof(C1ScrollViewer.Class), "c1-grid-scroll");
            builder.AddAttribute(22, nameof(C1ScrollViewer.Style), (C1Style)"flex:1 1 auto;min-height:0;position:relative;");
            // Size and view changes both go through ReadScrollViewer.
            builder.AddAttribute(23, nameof(C1ScrollViewer.SizeChanged), new Action<C1ScrollViewerSizeChangedEventArgs>(OnScrollViewerSizeChanged));
            builder.AddAttribute(24, nameof(C1ScrollViewer.ViewportChanged), new Action<C1ScrollViewerViewChangedEventArgs>(OnScrollViewerViewChanged));
            // The bands are rendered inside the scroll viewer, so that their sticky positions
            // stick to its viewport.
            builder.AddAttribute(25, nameof(C1ScrollViewer.ChildContent), (RenderFragment)BuildCells);
            builder.AddComponentReferenceCapture(26, r =>
            {
                _scrollViewer = (C1ScrollViewer)r;
                // the grid handles the keys itself; the editors keep their own (arrows move the caret)
                _scrollViewer.PreventDefaultBehaviorKeysList = Array.Empty<string>();
            });
            builder.CloseComponent();

            builder.OpenComponent<GridManipulationLayer>(32);
            builder.AddComponentReferenceCapture(33, r =>
            {
                _manipulationLayer = (GridManipulationLayer)r;
                // The layer is attached as soon as its reference is captured.
                _manipulationLayer.InitializeUI(this);
            });
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the panels in a CSS grid of 3 row bands by 2 column bands; the frozen bands stick to the edges of the viewport.
        /// </summary>
        private void BuildCells(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-grid-bands");
            // Two columns: the frozen column band, and the scrollable band, which grows to fill
            // the viewport. The content is as wide as the cells and at least as wide as the
            // viewport, so the scroll viewer scrolls the full width.
            builder.AddAttribute(2, "style", "display:grid;grid-template-columns:max-content minmax(max-content,1fr);grid-template-rows:max-content max-content max-content;width:max-content;min-width:100%;position:relative;");
            for (int i = 0; i < _panelRanges.Length; i++)
            {
                // The callback below runs after the loop, when the shared loop variable has
                // already reached 6. The copy keeps the band each callback belongs to.
                int index = i;
                int rowBand = i / 2, columnBand = i % 2;
                // Empty frozen bands render no element, and their slot is cleared so that Refresh
                // and UpdatePanelViewports skip them. The content panel is always rendered, so
                // ContentPanel exists even with no scrollable cells.
                if (index != ContentPanelIndex && _panelRanges[index].IsEmpty)
                {
                    _panels[index] = null;
                    continue;
                }
                // CSS grid lines are 1-based.
                var style = $"grid-row:{rowBand + 1};grid-column:{columnBand + 1};";
                // Every band except the content band is sticky. The z-index is 5 for top-left, 4
                // for top, 3 for bottom-left, and 2 for left and bottom, so every frozen band
                // covers the content band.
                if (rowBand != 1 || columnBand != 1)
                {
                    // the header bands lie above the others, so that the popups of their cells cover the footer
                    style += "position:sticky;z-index:" + ((rowBand != 1 && columnBand != 1 ? 3 : 2) + (rowBand == 0 ? 2 : 0)) + ";background:inherit;";
                    style += rowBand == 0 ? "top:0;" : rowBand == 2 ? "bottom:0;" : "";
                    style += columnBand == 0 ? "left:0;" : "";
                }
                builder.OpenElement(10, "div");
                // The key ties each element and its panel to its band, so a band appearing or
                // vanishing does not move the other panels' components.
                builder.SetKey(index);
                builder.AddAttribute(11, "style", style);
                builder.OpenComponent<GridControlPanel>(12);
                builder.AddComponentReferenceCapture(13, r =>
                {
                    var panel = (GridControlPanel)r;
                    panel.Grid = this;
                    // The panel did not exist when UpdateLayout assigned the ranges, so it takes
                    // its range here.
                    panel.DisplayRange = _panelRanges[index];
                    _panels[index] = panel;
                    UpdatePanelViewports();
                });
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Inside the bands container, so the selection layer scrolls together with the cells.
            builder.OpenComponent<GridSelectionLayer>(20);
            builder.AddComponentReferenceCapture(21, r =>
            {
                _selectionLayer = (GridSelectionLayer)r;
                _selectionLayer.InitializeUI(this);
            });
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender && !IsDisposed)
            {
                // the panels render nothing until the grid is initialized
                if (_scrollViewer != null)
                {
                    // ReadScrollViewer needs the sizes that the viewer knows only once it is
                    // initialized.
                    await _scrollViewer.AwaitInitialized();
                }
                ReadScrollViewer();
                // The first repaint uses the viewport that was just read.
                Refresh();
            }
        }

        /// <inheritdoc/>
        protected override async Task InitializeAsync()
        {
            // The reference stays alive until DisposeInterop, because the script keeps calling
            // back into it.
            _interop = DotNetObjectReference.Create(new GridControlInterop(this));
            _complementId = await Js.SafeInvokeAsync<string>("C1.Grid.initGridControl", _root, _input, _interop, KeyActionTab == GridTabAction.Cycle);
            // Every later script call depends on this id. When the call yields null, those calls
            // are skipped, and TransferFocus focuses the editor directly instead.
            if (_complementId != null)
            {
                _isRTL = await Js.ComplementSafeInvokeAsync<bool>(_complementId, _root, "isRtl");
            }
        }

        /// <inheritdoc/>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            if (_complementId != null)
            {
                // The Tab mode is sent again on every parameter update, so a changed KeyActionTab
                // reaches the script.
                _ = Js.ComplementSafeInvokeVoidAsync(_complementId, _root, "setTabCycle", KeyActionTab == GridTabAction.Cycle);
            }
        }

        private void DisposeInterop()
        {
            if (_complementId != null)
            {
                // The complement is removed before the reference it calls back into is disposed.
                _ = Js.SafeInvokeVoidAsync("C1.Core.removeComplement", _complementId);
                _complementId = null;
            }
            _interop?.Dispose();
            _interop = null;
        }

        #endregion

        #region Focus and keyboard

        /// <inheritdoc/>
        public override async Task<bool> FocusAsync()
        {
            // This waits until the input element reference has been captured by the first render.
            await AwaitInitialized();
            return !IsDisposed && await FocusAsync(Js, _input, true);
        }

        /// <summary>
        /// Gets whether the grid is laid out right to left (ArrowLeft and ArrowRight swap).
        /// </summary>
        /// <returns>True for a right-to-left layout.</returns>
        public bool IsRTL()
        {
            return _isRTL;
        }

        /// <summary>
        /// Moves the focus and the text typed in the grid to the editor that typing opened.
        /// </summary>
        /// <param name="target">The editor.</param>
        /// <returns>A task completing when the focus moved.</returns>
        public Task TransferFocus(C1View target)
        {
            // Without the script, the editor is focused directly.
            if (_complementId == null)
            {
                return target?.FocusAsync() ?? Task.CompletedTask;
            }
            return Js.ComplementSafeInvokeVoidAsync(_complementId, _root, "transferFocus");
        }

        /// <summary>
        /// Clears the text typed in the grid when it did not open an editor.
        /// </summary>
        /// <returns>A task completing when the text is cleared.</returns>
        public Task ClearInput()
        {
            if (_complementId == null)
            {
                return Task.CompletedTask;
            }
            return Js.ComplementSafeInvokeVoidAsync(_complementId, _root, "clearInput");
        }

        internal bool HandleKeyDown(KeyboardEventArgs e)
        {
            return KeyboardHandler.HandleKeyDown(e);
        }

        internal void HandleInput(ChangeEventArgs e)
        {
            KeyboardHandler.HandleInput(e);
        }

        /// <summary>
        /// Routes a key pressed in the grid (phase 2: on the grid's focus target; 3: bubbled from an editor).
        /// </summary>
        internal bool OnKeyDown(string key, string code, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey, bool repeat, int eventPhase)
        {
            if (IsDisposed)
            {
                return false;
            }
            // The phase fits in a byte. The values used are 2 and 3, as the summary says.
            var e = new KeyboardEventArgsEx
            {
                Type = "keydown",
                Key = key,
                Code = code,
                CtrlKey = ctrlKey,
                ShiftKey = shiftKey,
                AltKey = altKey,
                MetaKey = metaKey,
                Repeat = repeat,
                EventPhase = (byte)eventPhase,
            };
            // The returned handled flag is what the script receives from the interop OnKeyDown.
            return Adapter.OnKeyDown(e);
        }

        /// <summary>
        /// Gets the cells under the mouse (<see cref="GridControlAdapter.GetHoverRange"/>), or null.
        /// </summary>
        public GridControlRange HoverRange { get; private set; }

        /// <summary>
        /// Routes a pointer action on a cell ("tap", "doubletap", "longpress", "hover") to the adapter.
        /// </summary>
        internal void OnCellPointer(string kind, int row, int column, PointerEventArgs e)
        {
            // Hover is processed even off the cells, so leaving the cells clears HoverRange.
            if (kind == "hover" && !IsDisposed)
            {
                var old = HoverRange;
                // Positions outside the cells, or disabled mouse-over, give a null hover range.
                bool over = Adapter.IsMouseOverEnabled && row >= 0 && column >= 0 && row < Adapter.RowsCount && column < Adapter.ColumnsCount;
                HoverRange = over ? Adapter.GetHoverRange(row, column) : null;
                if (HoverRange != old)
                {
                    // repaints the cells left and entered (never the whole grid for a null range)
                    Refresh(old ?? HoverRange);
                    Refresh(HoverRange ?? old);
                }
                return;
            }
            // Taps outside the cells are ignored.
            if (IsDisposed || row < 0 || column < 0 || row >= Adapter.RowsCount || column >= Adapter.ColumnsCount)
            {
                return;
            }
            // A tap anywhere in a merged cell addresses the whole merged range.
            var range = Adapter.GetMergedRange(new GridControlRange(row, column));
            var args = new GridControlTapEventArgs(true, range, new C1TappedEventArgs(e));
            switch (kind)
            {
                case "doubletap":
                    Adapter.OnCellDoubleTapped(args);
                    break;
                case "longpress":
                    Adapter.OnCellLongPressed(args);
                    break;
                // "tap" and any other kind are handled as a tap.
                default:
                    Adapter.OnCellTapped(args);
                    break;
            }
        }

        /// <summary>
        /// The object the grid's script calls back.
        /// </summary>
        public class GridControlInterop
        {
            private readonly C1GridControl _grid;

            internal GridControlInterop(C1GridControl grid)
            {
                _grid = grid;
            }

            /// <summary>
            /// Called by the script when a key is pressed in the grid.
            /// </summary>
            [JSInvokable]
            public async Task<bool> OnKeyDown(string key, string code, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey, bool repeat, int eventPhase)
            {
                bool handled = false;
                // Calls from the script are dispatched to the component's synchronization context.
                // The handled flag is read only after that dispatch completes.
                await _grid.InvokeAsync(() =>
                {
                    handled = _grid.OnKeyDown(key, code, ctrlKey, shiftKey, altKey, metaKey, repeat, eventPhase);
                });
                return handled;
            }

            /// <summary>
            /// Called by the script when a cell is tapped, double tapped or long pressed.
            /// </summary>
            [JSInvokable]
            public Task OnCellPointer(string kind, int row, int column, string pointerType, long button, long buttons, bool ctrlKey, bool shiftKey, bool altKey, bool metaKey)
            {
                var e = new PointerEventArgs
                {
                    PointerType = pointerType,
                    Button = button,
                    Buttons = buttons,
                    CtrlKey = ctrlKey,
                    ShiftKey = shiftKey,
                    AltKey = altKey,
                    MetaKey = metaKey,
                };
                return _grid.InvokeAsync(() => _grid.OnCellPointer(kind, row, column, e));
            }
        }

        #endregion
    }
}
