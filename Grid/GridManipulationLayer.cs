/*
 * Draws the freezing separators, the lines that mark the edges of the frozen top, bottom and left
 * areas, for the grid set by InitializeUI. BuildRenderTree measures the frozen areas through the
 * grid's Adapter and emits one absolutely positioned GridFreezingSeparator per visible edge.
 * AddSeparator captures each rendered separator into a property and then repaints the brushes on
 * every separator it holds. The public update methods and Refresh all work by calling Invalidate,
 * so a change takes effect on the next render. Dispose releases the child views and clears the
 * grid reference.
 */
using System;
using C1.Blazor.Core;
using C1.Blazor.Grid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using static C1.Blazor.Core.DependencyPropertyEx;
using C1.DataCollection;
using C1.Blazor.Input;

namespace C1.Blazor.Grid
{
	public class GridManipulationLayer : C1View
	{
		private const double DRAGGING_SHADOW_BLUR_RADIUS = 9.0;
		private const double DRAGGING_SHADOW_OPACITY = 0.7f;
		private const double DRAGGING_OPACITY = 0.6;
		private const double DISPLACED_DECELERATION = 6.0;
		private const int DISPLACED_ZINDEX = 2;
		private const int DISPLACED_FROZEN_ZINDEX = DISPLACED_ZINDEX + 1;
		private const int FREEZING_SEPARATOR_ZINDEX = DISPLACED_FROZEN_ZINDEX + 1;
		private const int RESIZE_LINE_ZINDEX = FREEZING_SEPARATOR_ZINDEX + 1;
		private const int DRAGGING_ZINDEX = RESIZE_LINE_ZINDEX + 1;

		private int _minDisplacedRowColumn = -1;
		private int _maxDisplacedRowColumn = -1;
		#region UI Initialization
		internal void InitializeUI(C1GridControl grid)
		{
			this.Grid = grid;
		}

		#endregion

		#region Lifecycles - Disposing
		/// <summary>
		/// Child views are disposed first and then set to null, so that later calls that use the ?.
		/// operator skip them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ResizingLine?.Dispose();
				DragCoverView?.Dispose();
				DraggingRowColumnView?.Dispose();

				this.Grid = null;
				ResizingLine = null;
				DragCoverView = null;
				DraggingRowColumnView = null;

				// dispose freezing
				TopFreezingSeparator?.Dispose();
				BottomFreezingSeparator?.Dispose();
				LeftFreezingSeparator?.Dispose();
				TopFreezingSeparator = null;
				BottomFreezingSeparator = null;
				LeftFreezingSeparator = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Values

		public C1GridControl Grid { get; private set; }
		private double ZoomScale => Grid.ZoomScale;
		private double GridLinesWidth => Grid.GridLinesWidth;
		private GridControlAdapter Adapter => Grid.Adapter;

		internal int? ResizingColumn
		{
			get => _resizingColumn;
			set
			{
				if (_resizingColumn != value)
				{
					_resizingColumn = value;
				}
			}
		}

		internal int? ResizingRow
		{
			get => _resizingRow;
			set
			{
				if (_resizingRow != value)
				{
					_resizingRow = value;
				}
			}
		}

		private int? _resizingColumn;
		private int? _resizingRow;
		private bool _isAnimatingColumns;

		internal GridFreezingSeparator LeftFreezingSeparator { get; set; }

		internal GridFreezingSeparator TopFreezingSeparator { get; set; }

		internal GridFreezingSeparator BottomFreezingSeparator { get; set; }

		internal C1Border ResizingLine { get; private set; }

		internal C1Border DragCoverView { get; private set; }

		internal GridRowColumnView DraggingRowColumnView
		{
			get;
			set;
		}

		#endregion

		#region UI
		/// <summary>
		/// Draws the freezing separators: lines along the edges of the frozen cells, over the cells of the grid.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Rendering stops before it touches the adapter until InitializeUI has set a grid with
			// an adapter, and again after Dispose has cleared Grid.
			if (Grid == null || Adapter == null)
			{
				return;
			}
			int rows = Adapter.RowsCount, columns = Adapter.ColumnsCount;
			// The separators never run past the viewport: width is the smaller of the viewport
			// width and the distance from column 0 to the last column, and height is worked out
			// the same way.
			double width = Math.Min(Grid.ViewportWidth, Adapter.GetColumnOffset(0, columns));
			double height = Math.Min(Grid.ViewportHeight, Adapter.GetRowOffset(0, rows));
			// The line is at least one pixel thick, so a separator stays visible when grid lines
			// are thin or zero, for example 0.5 becomes 1.
			double line = Math.Max(GridLinesWidth, 1);
			double top = Adapter.GetRowOffset(0, Adapter.GetFrozenRows());
			// Math.Min keeps the start index at zero or above when more bottom rows are frozen
			// than exist. With 10 rows and 2 frozen bottom rows, the distance from row 8 to row 10
			// is subtracted from height to give the top edge of the frozen block. With 15 frozen
			// bottom rows the start index is 0.
			double bottom = height - Adapter.GetRowOffset(rows - Math.Min(rows, Adapter.GetFrozenBottomRows()), rows);
			double left = Adapter.GetColumnOffset(0, Adapter.GetFrozenColumns());
			// Sequence numbers 0, 10 and 20 leave room for the four builder slots each separator
			// uses (sequence to sequence+3). Each line is centred on its boundary by shifting it
			// back half its thickness.
			AddSeparator(builder, 0, Adapter.IsTopFreezingSeparatorVisible(), 0, top - line / 2, width, line, s => TopFreezingSeparator = s);
			AddSeparator(builder, 10, Adapter.IsBottomFreezingSeparatorVisible(), 0, bottom - line / 2, width, line, s => BottomFreezingSeparator = s);
			AddSeparator(builder, 20, Adapter.IsLeftFreezingSeparatorVisible(), left - line / 2, 0, line, height, s => LeftFreezingSeparator = s);
		}

		private void AddSeparator(RenderTreeBuilder builder, int sequence, bool visible, double left, double top, double width, double height, Action<GridFreezingSeparator> setSeparator)
		{
			// A hidden separator clears its stored reference, so UpdateFreezingLinesBrushes leaves
			// it alone.
			if (!visible)
			{
				setSeparator(null);
				return;
			}
			builder.OpenComponent<GridFreezingSeparator>(sequence);
			builder.AddAttribute(sequence + 1, nameof(GridFreezingSeparator.Class), "c1-grid-freezing-separator");
			// Invariant formatting writes decimal points no matter the culture.
			// pointer-events:none lets mouse input pass through to the cells underneath.
			builder.AddAttribute(sequence + 2, nameof(GridFreezingSeparator.Style), (C1Style)FormattableString.Invariant(
				$"position:absolute;left:{left}px;top:{top}px;width:{width}px;height:{height}px;z-index:{FREEZING_SEPARATOR_ZINDEX};pointer-events:none;"));
			// The brush can only be set once the component instance exists, so it is applied here,
			// when the reference is captured.
			builder.AddComponentReferenceCapture(sequence + 3, r =>
			{
				setSeparator((GridFreezingSeparator)r);
				UpdateFreezingLinesBrushes();
			});
			builder.CloseComponent();
		}

		public void UpdateFreezingLinesPosition()
		{
			Invalidate();
		}

		public void UpdateFreezingLinesVisibility()
		{
			Invalidate();
		}

		internal void InvalidateLayer()
		{
			Invalidate();
		}

		internal void UpdateZoom()
		{
		}

		internal void UpdateResizingLineColor()
		{
		}

		private bool IsDragging => _draggingRowColumn.HasValue;

		#endregion

		#region Internal interfaces

		/// <summary>
		/// The range and recycle arguments are ignored; the whole layer renders again.
		/// </summary>
		internal void Refresh(GridControlRange range = null, bool recycleCells = true)
		{
			Invalidate();
		}

		private int _dropTargetRowColumn;

		internal void InvalidateViewport()
		{

		}

		internal void UpdateFreezingLinesBrushes()
		{
			// FrozenLinesBrush is used when set; otherwise the separators take the grid's ordinary
			// GridLinesBrush.
			LeftFreezingSeparator?.Background = Grid.FrozenLinesBrush ?? Grid.GridLinesBrush;
			TopFreezingSeparator?.Background = Grid.FrozenLinesBrush ?? Grid.GridLinesBrush;
			BottomFreezingSeparator?.Background = Grid.FrozenLinesBrush ?? Grid.GridLinesBrush;
		}
		#endregion Internal interfaces

		#region Dragging
		private int? _draggingRowColumn;

		#endregion
	}

	internal class GridFreezingSeparator : C1Border
	{
		private double? _offset;

		public GridFreezingSeparator()
		{
		}
	}

	internal class GridRowColumnView : C1View
	{
		private double? _crossOffset;

		private double _layoutOffset;

		private static double MAX_LAYOUT_SIZE = 1e6;

		/// <summary>
		/// The grid is kept so the view can reach it later; SetData then records whether the view
		/// is a row or a column, which index it covers and how many.
		/// </summary>
		public void InitializeUI(C1GridControl grid)
		{
			this.Grid = grid;
		}
		public void SetData(bool isColumn, int index, int count)
		{
			Index = index;
			Count = count;
			IsColumn = isColumn;
		}

		/// <summary>
		/// The panel and grid references are cleared even when disposing is false, but the panels
		/// are disposed only when it is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				HeadersPanel?.Dispose();
				FootersPanel?.Dispose();
				CellsPanel?.Dispose();
			}
			HeadersPanel = null;
			FootersPanel = null;
			CellsPanel = null;
			this.Grid = null;
			base.Dispose(disposing);
		}

		public C1GridControl Grid { get; private set; }

		public GridControlPanel HeadersPanel { get; private set; }

		public GridControlPanel FootersPanel { get; private set; }

		public GridControlPanel CellsPanel { get; private set; }

		public bool IsColumn { get; private set; }

		public double? CrossOffset
		{
			get => _crossOffset;
			set => _crossOffset = value;
		}

		public int Index { get; private set; }

		public int Count { get; private set; }

		public bool IsRecycled { get; internal set; }
	}


	internal class GridDisplacedRowColumnView : GridRowColumnView
	{
		public int DisplacementCount { get; internal set; }

		public double DisplacementOffset { get; internal set; }

		public double? CurrentAbsoluteOffset { get; internal set; }

		public double TargetAbsoluteOffset { get; internal set; }
	}
}
