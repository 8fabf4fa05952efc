using C1.Blazor.Core;

namespace C1.Blazor.Calendar
{
	/// <summary>
	/// Class that represents a panel in the calendar.
	/// </summary>
	internal abstract class CalendarPanel : C1.Blazor.Core.C1View
	{
		/// <summary>
		/// Gets or sets the calendar.
		/// </summary>
		public C1Calendar Calendar { get; set; }

		/// <summary>
		/// Gets the calendar adapter.
		/// </summary>
		public CalendarAdapter Adapter { get => Calendar.Adapter; }

		/// <summary>
		/// Refreshes the panel.
		/// </summary>
		public abstract void Refresh(bool keepSlotContent = false);

		/// <summary>
		/// Calculate the width of the panel.
		/// </summary>
		/// <returns>The width of the panel.</returns>
		protected string CalculatePanelWidth()
		{
			return CalculatePanelWidth(Calendar);
		}

		/// <summary>
		/// Calculate the width of the panel based on a calendar.
		/// </summary>
		/// <param name="c1Calendar">The calendar.</param>
		/// <returns>The width of the panel.</returns>
		public static string CalculatePanelWidth(C1Calendar c1Calendar)
		{
			if (c1Calendar?.Orientation == CalendarOrientation.Vertical)
			{
				return "100%";
			}

			// A null calendar also returns here, because a null view mode is not Month, so the
			// later code always has a calendar.
			if (c1Calendar?.ViewMode != CalendarViewMode.Month)
			{
				return "100%";
			}

			// An overall border width overrides the per-side widths; its Right value is counted
			// for both sides, so 1px gives "calc(100% - 2px)".
			if (c1Calendar?.Style?.BorderWidth != null)
			{
				double horizontalBorderWidths = (double)c1Calendar?.Style?.BorderWidth?.Right * 2;
				return $"calc(100% - {horizontalBorderWidths}px)";
			}

			// Sides left unset add nothing, so no side widths gives "calc(100% - 0px)".
			double horizontalBorder = 0;

			if (c1Calendar.Style?.BorderRightWidth != null)
			{
				horizontalBorder += (double)c1Calendar?.Style.BorderRightWidth?.Right;
			}

			if (c1Calendar?.Style?.BorderLeftWidth != null)
			{
				horizontalBorder += (double)c1Calendar?.Style.BorderLeftWidth?.Right;
			}

			return $"calc(100% - {horizontalBorder}px)";
		}
	}
}
