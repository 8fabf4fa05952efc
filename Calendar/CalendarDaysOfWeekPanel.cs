/*
 * Renders the row of weekday headings as a seven-column CSS grid. It asks the calendar for its
 * day-of-week slots and keeps those whose column is 0 to 6. Each kept slot is drawn as a Slot with
 * the calendar's day-of-week style and the adapter's content fragment.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;
namespace C1.Blazor.Calendar
{
	/// <summary>
	/// Class that represents a panel containing day of week slots.
	/// </summary>
	internal class CalendarDaysOfWeekPanel : CalendarPanel
	{
		private const int COLUMNS_COUNT = 7;

		/// <summary>
		/// Each column gets 100/7 ≈ 14.29 percent of the panel width, so the seven columns fill it
		/// exactly.
		/// </summary>
		private static C1StyleLength DAY_OF_WEEK_SLOT_WIDTH = new C1StyleLength(100.0 / COLUMNS_COUNT, C1StyleLengthUnit.Percent);


		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "c1-calendar-week-day-panel");
			builder.AddAttribute(3, "style", new C1Style
			{
				Display = C1StyleDisplay.Grid,
				GridTemplateColumns = $"repeat({COLUMNS_COUNT}, {DAY_OF_WEEK_SLOT_WIDTH})",
				["width"] = CalculatePanelWidth(),
				BackgroundColor = Calendar?.ActualDayOfWeekStyle?.BackgroundColor,
			});

			foreach (var slot in Calendar.GetDayOfWeekSlots()
				.Where(i => i.Column < COLUMNS_COUNT && i.Column >= 0)
				.ToList())
			{
				builder.OpenComponent<Slot>(4);
				builder.AddAttribute(5, "Style", Calendar.ActualDayOfWeekStyle);
				builder.AddAttribute(6, "Content", Adapter.GetSlotContentRenderFragment(slot));
				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		/// <inheritdoc/>
		public override void Refresh(bool keepSlotContent = false)
		{
			// keepSlotContent is not used; the whole panel is simply re-rendered.
			Invalidate();
		}
	}
}
