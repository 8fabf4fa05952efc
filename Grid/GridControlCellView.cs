using C1.Blazor.Core;
using C1.Blazor.Grid;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using static C1.Blazor.Core.DependencyPropertyEx;

namespace C1.Blazor.Grid
{
	/// <summary>
	/// <see cref="GridControlCellView"/> allows the user to display the cell and some additional information such as
	/// IsMouseOver, IsSelected.
	/// </summary>
	[C1ControlAttribute(CheckLicense = false)]
	public class GridControlCellView : C1Border
	{
		[C1DependencyProperty]
		private C1Color _selectedBrush;

		/// <summary>
		/// The Brush which is used for drawing the cell background when it's selected. Even if 
		/// SelectedBrush is null, the selection still occurs, but the background brush will not be changed.
		/// </summary>
		[Parameter]
		public C1Color SelectedBrush
		{
			get => (C1Color)GetValue(SelectedBrushProperty);
			set => SetValue(SelectedBrushProperty, value);
		}
		/// <summary>
		/// Defaults to null, and the change callback is empty, so a new value is only stored and
		/// nothing else runs here.
		/// </summary>
		public static readonly DependencyProperty SelectedBrushProperty =
			Register<GridControlCellView, C1Color>(nameof(SelectedBrush), null, null,
			(c, o, n) => { }, null, false);

		[C1DependencyProperty]
		private C1Color _mouseOverBrush;

		/// <summary>
		/// The Brush which is used for drawing the cell background when it's hovered by mouse. 
		/// Even if  MouseOverBrush is null, MouseOver state still occurs (IsMouseOver property will be reflected correctly), 
		/// but the background brush will not be changed.
		/// </summary>
		[Parameter]
		public C1Color MouseOverBrush
		{
			get => (C1Color)GetValue(MouseOverBrushProperty);
			set => SetValue(MouseOverBrushProperty, value);
		}
		public static readonly DependencyProperty MouseOverBrushProperty =
			Register<GridControlCellView, C1Color>(nameof(MouseOverBrush), null, null,
			(c, o, n) => { }, null, false);

		[C1DependencyProperty]
		private bool _isMouseOver;

		/// <summary>
		/// Gets or sets a value representing whether the cell is hovered by mouse.
		/// </summary>
		[Parameter]
		public bool IsMouseOver
		{
			get => (bool)GetValue(IsMouseOverProperty);
			set => SetValue(IsMouseOverProperty, value);
		}
		public static readonly DependencyProperty IsMouseOverProperty =
			Register<GridControlCellView, bool>(nameof(IsMouseOver), false, null,
			(c, o, n) => { }, null, false);

		[C1DependencyProperty]
		private int _selectedTimes;

		/// <summary>
		/// Gets or sets a value representing how many times the cell is selected.
		/// </summary>
		[Parameter]
		public int SelectedTimes
		{
			get => (int)GetValue(SelectedTimesProperty);
			set => SetValue(SelectedTimesProperty, value);
		}
		/// <summary>
		/// Defaults to 0, meaning not selected, and no range is enforced on the value.
		/// </summary>
		public static readonly DependencyProperty SelectedTimesProperty =
			Register<GridControlCellView, int>(nameof(SelectedTimes), 0, null, (c, o, n) => { }, null, false);

		/// <summary>
		/// Gets or sets a value representing whether the cell is selected.
		/// </summary>
		public bool IsSelected
		{
			// A count rather than a flag: any positive value reads as selected, so zero or a
			// negative count reads as not selected.
			get => SelectedTimes > 0;
			// Setting collapses the count. True stores 1 even if it was 3, and false stores 0 even
			// if other selections are still counted.
			set => SelectedTimes = value ? 1 : 0;
		}

		/// <summary>
		/// Gets a value reprenting whether the OnAfterRendered has been invoked the first time.
		/// </summary>
		private bool IsUIInitialized { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="GridControlCellView"/> class.
		/// </summary>
		public GridControlCellView()
		{
			InitializeModel();
		}

		#region lifecycles

		protected override void OnAfterRender(bool firstRender)
		{
			base.OnAfterRender(firstRender);
			// Only the first render sets the flag; later renders leave it unchanged.
			if (firstRender)
			{
				IsUIInitialized = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The IsDisposed guard keeps FinalizeModel from running again on a repeated Dispose,
			// while base.Dispose is still reached every time.
			if (!IsDisposed)
			{
				if (disposing)
				{
					// Clearing the flag makes a disposed view read as not initialized.
					if (IsUIInitialized)
					{
						IsUIInitialized = false;

					}
					FinalizeModel();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region methods
		private void InitializeModel()
		{

		}

		private void FinalizeModel()
		{

		}
		#endregion

		#region Internals
		private void SetValue(DependencyProperty dp, object value)
		{
			dp.SetValue(this, value, true);
		}

		private object GetValue(DependencyProperty dp)
		{
			return dp.GetValue(this);
		}

		private void ClearValue(DependencyProperty dp)
		{
			dp.ClearValue(this);
		}
		#endregion

	}
}
