/*
 * Draws the month's day cells as a CSS grid sized from the slots it is given, styles each cell by
 * its state and wires clicks to the calendar's selection. OnParametersSet computes the grid size
 * and clears the map of rendered Slot components. BuildRenderTree then refills that map, keyed by
 * date, through reference captures. RefreshSlot uses the map to restyle and repaint one cell
 * without rebuilding the panel.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace C1.Blazor.Calendar
{
	/// <summary>
	/// Class that represents a day panel.
	/// </summary>
	internal class CalendarDaysPanel : CalendarPanel
	{
		/// <summary>
		/// Maps a slot date to the Slot component last rendered for it; only dates in this map can
		/// be refreshed through RefreshSlot.
		/// </summary>
		private IDictionary<DateTime, Slot> _slotRenderMap = new ConcurrentDictionary<DateTime, Slot>();

		private int _maxRow;

		private int _maxCol;

		/// <summary>
		/// Gets or sets the PureCalendar with which the panel deals.
		/// </summary>
		public PureCalendar PureCalendar { get; set; }

		/// <summary>
		/// Gets or sets a collection of the day slots.
		/// </summary>
		[Parameter]
		public IList<CalendarDaySlotInfo> Slots { get; set; }

		/// <inheritdoc/>
		protected override void OnParametersSet()
		{
			// Grid size is the largest zero-based index plus one, e.g. rows 0 to 5 give 6 rows.
			// Max throws InvalidOperationException when Slots is empty.
			_maxRow = Slots.Max(i => i.Row + 1);
			_maxCol = Slots.Max(i => i.Column + 1);

			// this logic resets render map, for every new change of potentially affecting slot style (in each live cycle)
			ResetRenderMap();

			base.OnParametersSet();
		}

		private void ResetRenderMap()
		{
			_slotRenderMap = new ConcurrentDictionary<DateTime, Slot>();
		}

		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "c1-calendar-day-panel");
			builder.AddAttribute(3, "Style", CreateBoundStyle(_maxRow, _maxCol));

			foreach (var slot in Slots)
			{
				// we do not render adjacent slots when calendar is not showing adjacent days
				if (slot.IsAdjacent && !Calendar.ShowAdjacentDay)
				{
					continue;
				}

				var (slotStyle, className) = SlotStyle(slot);
				builder.OpenComponent<Slot>(4);
				// A fresh key on every render means the diff never matches earlier instances, so
				// each Slot is recreated and its reference capture runs again to refill the map.
				builder.SetKey(Guid.NewGuid());
				builder.AddAttribute(5, "Class", className);
				builder.AddAttribute(6, "Style", slotStyle);
				builder.AddAttribute(7, "Content", Adapter.GetSlotContentRenderFragment(slot));

				// Days rejected by ItemValidator get no OnClick at all; enabled days get a handler
				// and disabled ones an empty callback.
				if (Calendar.ItemValidator == null || Calendar.ItemValidator(slot.Date))
				{
					builder.AddAttribute(9, "OnClick", slot.IsEnabled
						? EventCallback.Factory.Create<MouseEventArgs>(this, e => OnSlotClick(e, slot))
						: default(EventCallback<MouseEventArgs>));
				}

				builder.AddComponentReferenceCapture(10, o =>
				{
					if (o is Slot slotRendering)
					{
						_slotRenderMap[slot.Date] = slotRendering;
					}
				});

				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		private void OnSlotClick(MouseEventArgs arg, CalendarDaySlotInfo slotInfo)
		{
			// Clicking a day from a neighbouring month first moves the displayed month to that
			// date, then selects it.
			if (slotInfo.IsAdjacent)
			{
				Calendar.SelectDisplayDate(slotInfo.Date);
			}

			Calendar.Select(slotInfo.Date, arg);
		}

		/// <summary>
		/// The base style follows a fixed precedence: disabled (including validator-rejected), then
		/// adjacent, then today, else the plain day style. Bold, then selection or visited, are
		/// merged afterwards, so a selected today cell gets the classes "today-slot
		/// selected-today-slot".
		/// </summary>
		private (C1Style, string) SlotStyle(CalendarDaySlotInfo slotInfo)
		{
			List<string> classNameList = new List<string>();
			C1Style style = new C1Style()
			{
				GridColumn = slotInfo.Column + 1,
				GridRow = slotInfo.Row + 1
			};

			if (!slotInfo.IsEnabled || Calendar.ItemValidator?.Invoke(slotInfo.Date) == false)
			{
				classNameList.Add("disabled-slot");
				style.Merge(Calendar.ActualDisabledStyle);
			}
			else if (slotInfo.IsAdjacent)
			{
				classNameList.Add("adjacent-slot");
				style.Merge(Calendar.ActualAdjacentStyle);
			}
			else if (slotInfo.IsToday)
			{
				classNameList.Add("today-slot");
				style.Merge(Calendar.ActualTodayStyle);
			}
			else
			{
				style.Merge(Calendar.ActualDayStyle);
			}

			if (slotInfo.IsBolded)
			{
				style.Merge(Calendar.ActualBoldDayStyle);
			}

			if (slotInfo.IsSelected)
			{
				classNameList.Add(slotInfo.IsToday ? "selected-today-slot" : "selected-slot");
				style.Merge(CreateSelectedStyle(slotInfo));
				style.Merge(Calendar.ActualSelectionStyle);
			}
			else if (PureCalendar != null && PureCalendar.IsVisitedSlot(slotInfo))
			{
				style.Merge(CreateVisitedStyle());
			}

			return (style, string.Join(" ", classNameList));
		}

		private C1Style CreateSelectedStyle(CalendarDaySlotInfo slotInfo)
		{
			// For today, the selection layer repeats today's border colour and widths, merging
			// them again after the bold style; other days return null.
			if (slotInfo.IsToday)
			{
				return new C1Style
				{
					BorderColor = Calendar.ActualTodayStyle.BorderColor,
					BorderTopWidth = Calendar.ActualTodayStyle.BorderTopWidth,
					BorderBottomWidth = Calendar.ActualTodayStyle.BorderBottomWidth,
					BorderLeftWidth = Calendar.ActualTodayStyle.BorderLeftWidth,
					BorderRightWidth = Calendar.ActualTodayStyle.BorderRightWidth
				};
			}

			return null;
		}

		private C1Style CreateVisitedStyle()
		{
			return new C1Style
			{
				BackgroundColor = C1Color.LightGray,
				Color = C1Color.Black
			};
		}

		private C1Style CreateBoundStyle(int maxRow, int maxCol)
		{
			C1Style style = new C1Style
			{
				Display = C1StyleDisplay.Grid,
				GridTemplateColumns = $"repeat({maxCol}, {new C1StyleLength(100.0 / maxCol, C1StyleLengthUnit.Percent)})",
				GridTemplateRows = $"repeat({maxRow}, {new C1StyleLength(100.0 / maxRow, C1StyleLengthUnit.Percent)})",
				["width"] = CalculatePanelWidth()
			};

			style.Merge(Style);

			return style;
		}

		/// <inheritdoc/>
		public override void Refresh(bool keepSlotContent = false)
		{
			Invalidate();
		}

		public void RefreshSlot(DateTime slotDate)
		{
			// Dates without a captured Slot, such as after a parameter change has reset the map,
			// are ignored. Otherwise the slot is restyled exactly as in BuildRenderTree and the
			// component is repainted directly.
			if (_slotRenderMap.ContainsKey(slotDate))
			{
				var slotInfo = Slots.First(s => s.Date == slotDate);
				var (slotStyle, className) = SlotStyle(slotInfo);
				var slotRendering = _slotRenderMap[slotDate];
				slotRendering.Class = className;
				slotRendering.Style = slotStyle;
				slotRendering.Invalidate();
			}
		}
	}
}
