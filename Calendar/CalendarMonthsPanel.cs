/*
 * Shows the twelve months as a four-by-three grid for year view. It keeps the calendar's month
 * slots that fall inside the grid and styles each by its highlight and enabled state. Clicking an
 * enabled month moves the calendar to that month and returns to month view.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;

namespace C1.Blazor.Calendar
{
	/// <summary>
	/// Class that represents a panel containing month slots.
	/// </summary>
	internal class CalendarMonthsPanel : CalendarPanel
	{
		private const int COLUMNS_COUNT = 4;

		/// <summary>
		/// Four columns at 25 percent and three rows at 100/3 ≈ 33.33 percent fill the panel
		/// exactly.
		/// </summary>
		private static C1StyleLength MONTH_SLOT_WIDTH = new C1StyleLength(25, C1StyleLengthUnit.Percent);

		private const int ROWS_COUNT = 3;

		private static C1StyleLength MONTH_SLOT_HEIGHT = new C1StyleLength(100.0 / ROWS_COUNT, C1StyleLengthUnit.Percent);


		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "c1-calendar-month-panel");
			builder.AddAttribute(3, "style", CreateBoundStyle());

			// Slots with a column outside 0..3 or a row outside 0..2 are dropped rather than
			// placed off-grid.
			foreach (var slot in Calendar.GetMonthsSlots()
				.Where(i => i.Column < COLUMNS_COUNT && i.Column >= 0)
				.Where(i => i.Row < ROWS_COUNT && i.Row >= 0).ToList())
			{
				var (slotStyle, className) = CreateSlotStyle(slot);
				builder.OpenComponent<Slot>(4);
				builder.AddAttribute(5, "Class", className);
				builder.AddAttribute(6, "Style", slotStyle);
				builder.AddAttribute(7, "Content", Adapter.GetSlotContentRenderFragment(slot));
				builder.AddAttribute(9, "OnClick", slot.IsEnabled
					? EventCallback.Factory.Create<MouseEventArgs>(this, e => OnSlotClick(slot))
					: default(EventCallback<MouseEventArgs>));

				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		private C1Style CreateBoundStyle()
		{
			C1Style style = new C1Style
			{
				Display = C1StyleDisplay.Grid,
				GridTemplateColumns = $"repeat({COLUMNS_COUNT}, {MONTH_SLOT_WIDTH})",
				GridTemplateRows = $"repeat({ROWS_COUNT}, {MONTH_SLOT_HEIGHT})",
				["width"] = CalculatePanelWidth()
			};

			style.Merge(Style);

			return style;
		}

		private (C1Style, string) CreateSlotStyle(CalendarMonthSlotInfo slotInfo)
		{
			string className = "";
			C1Style style = new C1Style()
			{
				TextAlign = C1StyleTextAlign.Left,
				GridColumn = slotInfo.Column + 1,
				GridRow = slotInfo.Row + 1,
			};

			// Every month gets the month style. A highlighted month then gets the selection style
			// and class "selected-slot" even if disabled; only non-highlighted disabled months get
			// the disabled look.
			style.Merge(Calendar.ActualMonthStyle);

			if (slotInfo.IsHighlighted)
			{
				className = "selected-slot";
				style.Merge(Calendar.ActualSelectionStyle);
			}
			else if (!slotInfo.IsEnabled)
			{
				className = "disabled-slot";
				style.Merge(Calendar.ActualDisabledMonthStyle);
			}

			return (style, className);
		}

		private void OnSlotClick(CalendarMonthSlotInfo slot)
		{
			// GoToMonth runs before ChangeViewMode, so the view switch happens with the chosen
			// month already set.
			Calendar.GoToMonth(slot.Month);
			Calendar.ChangeViewMode(CalendarViewMode.Month);
		}

		/// <inheritdoc/>
		public override void Refresh(bool keepSlotContent = false)
		{
			Invalidate();
		}
	}
}
