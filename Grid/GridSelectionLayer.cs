/*
 * Draws the marquee, an outline around the grid's current Selection, as an absolutely positioned
 * div. Both the position and the size come from adapter offsets multiplied by ZoomScale. Nothing
 * is drawn when there is no grid, when there is no selection, or when the marquee is turned off
 * either here or on the grid.
 */
using System;
using C1.Blazor.Core;
using C1.Blazor.Grid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using static C1.Blazor.Core.DependencyPropertyEx;

namespace C1.Blazor.Grid
{
	public class GridSelectionLayer : C1View
	{
		#region Public properties

		public C1GridControl Grid { get; private set; }

		#endregion

		#region Private values
		private bool _showMarquee = true;

		internal bool ShowAdorners
		{
			get => _showAdorners;
			set
			{
				// The layer redraws only when the value actually changes.
				if (_showAdorners != value)
				{
					_showAdorners = value;
					InvalidateLayer();
				}
			}
		}

		private bool _showAdorners = false;

		private bool ActualShowMarquee
		{
			get
			{
				// The marquee shows only if both this layer's flag, set through ShowMarquee, and
				// the grid's ShowMarquee are true.
				return _showMarquee && Grid.ShowMarquee;
			}
		}

		internal void ShowMarquee(bool showMarquee)
		{
			_showMarquee = showMarquee;
			InvalidateLayer();
		}

		internal C1Border Marquee { get; private set; }

		#endregion

		#region UI

		internal void InitializeUI(C1GridControl grid)
		{
			this.Grid = grid;
		}
		#endregion

		#region Rendering

		/// <summary>
		/// Draws the marquee: an outline around the active selection, placed in the coordinates of the grid's cells.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Grid is checked first because Selection reads through Grid. After Dispose clears
			// Grid, rendering returns here.
			var selection = Grid == null ? null : Selection;
			if (selection == null || !ActualShowMarquee)
			{
				return;
			}
			// Left is the distance from column 0 to the selection's first column, scaled. For
			// example, two earlier columns of 50 each at zoom 1.5 give 150.
			double left = Adapter.GetColumnOffset(0, selection.Column) * ZoomScale;
			double top = Adapter.GetRowOffset(0, selection.Row) * ZoomScale;
			// Width is the distance across the selected columns, from Column to Column +
			// ColumnsCount, then scaled; height is worked out the same way over rows.
			double width = Adapter.GetColumnOffset(selection.Column, selection.Column + selection.ColumnsCount) * ZoomScale;
			double height = Adapter.GetRowOffset(selection.Row, selection.Row + selection.RowsCount) * ZoomScale;
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "c1-grid-marquee");
			builder.AddAttribute(2, "style", FormattableString.Invariant($"position:absolute;left:{left}px;top:{top}px;width:{width}px;height:{height}px;"));
			builder.CloseElement();
		}

		#endregion

		#region Lifecycles

		protected override void Dispose(bool disposing)
		{
			this.Grid = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Internal interfaces

		internal void UpdateSelectionAdornersColors()
		{
		}

		internal void InvalidateLayer()
		{
			if (ShowAdorners || ActualShowMarquee)
			{
				Invalidate();
			}
			else
			{
				Invalidate();
			}
		}


		#endregion

		#region Private properties

		private GridControlAdapter Adapter => Grid.Adapter;

		private GridControlRange Selection => Grid.Selection;

		private GridControlRange CursorRange => Grid.CursorRange;

		private ComponentBase ActiveEditor => Grid.ActiveEditor;

		private double GridLinesWidth => Grid.GridLinesWidth;

		private double ZoomScale => Grid.ZoomScale;
		#endregion
	}
}
