/*
 * Renders the calendar header. The left part shows the display date's month heading and a button
 * that switches between month and year views. When navigation buttons are enabled, a right part
 * adds previous, today and next buttons, each calling the calendar directly. Each icon is a user
 * template when the calendar supplies one, otherwise a built-in 14-pixel icon. The header style is
 * the calendar's header style merged over a width computed from orientation, view mode and
 * borders.
 */
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Calendar
{
	/// <summary>
	/// Class that represents a panel containing the header of a calendar.
	/// </summary>
	internal partial class CalendarHeadersPanel : CalendarPanel
	{
		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "style", CreateBoundStyle());
			builder.AddAttribute(3, "class", "c1-calendar-header");
			builder.AddContent(4, CreateLabelFragment);

			if (Calendar.ShowNavigationButtons)
			{
				builder.AddContent(5, CreateNavigationFragment);
			}

			builder.CloseElement();
		}

		/// <summary>
		/// The heading is always formatted for Month mode from ActualDisplayDate, whatever the
		/// current view.
		/// </summary>
		private void CreateLabelFragment(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "c1-calendar-header-left");
			builder.AddContent(5, treeBuilder =>
			{
				treeBuilder.OpenElement(1, "span");
				treeBuilder.AddAttribute(2, "class", "c1-calendar-header-left");
				treeBuilder.AddContent(4, Calendar.GetHeaderText(Calendar.ActualDisplayDate, CalendarViewMode.Month));
				treeBuilder.CloseElement();
			});
			builder.AddContent(6, treeBuilder =>
			{
				treeBuilder.OpenElement(1, "span");
				treeBuilder.AddAttribute(2, "class", "c1-calendar-header-panel-navigation");
				treeBuilder.AddAttribute(3, "onclick",
					EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs =>
					{
						// Year and Decade go back to Month, and Month goes to Year; any other view
						// mode ignores the click.
						if (Calendar.ViewMode == CalendarViewMode.Year ||
							Calendar.ViewMode == CalendarViewMode.Decade)
						{
							Calendar.ChangeViewMode(CalendarViewMode.Month);
						}
						else if (Calendar.ViewMode == CalendarViewMode.Month)
						{
							Calendar.ChangeViewMode(CalendarViewMode.Year);
						}
					}));

				C1Style iconStyle = CreateIconStyle();

				RenderFragment<C1Style> iconTemplate = Calendar.ViewMode == CalendarViewMode.Year ||
					Calendar.ViewMode == CalendarViewMode.Decade
					? C1IconTemplate.ChevronUp
					: C1IconTemplate.ChevronDown;

				// A user expand/collapse template wins; without one, the chevron points up in Year
				// and Decade and down otherwise.
				treeBuilder.AddContent(4, CreateCustomExpandCollapseIconIfExists() ?? iconTemplate(iconStyle));
				treeBuilder.CloseElement();
			});
			builder.CloseElement();
		}

		private void CreateNavigationFragment(RenderTreeBuilder builder)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "c1-calendar-header-right");
			builder.AddContent(3, nestedBuilder =>
			{
				nestedBuilder.OpenElement(1, "div");
				nestedBuilder.AddAttribute(2, "class", "c1-calendar-header-panel-navigation");
				nestedBuilder.AddAttribute(3, "Style", new C1Style
				{
					Display = C1StyleDisplay.InlineFlex
				});
				nestedBuilder.AddAttribute(4, "onclick",
					EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs =>
					{
						// Back does nothing when the calendar reports it cannot go back. Vertical
						// calendars use a down chevron for it, horizontal ones a left chevron.
						if (Calendar.CanGoBack)
						{
							Calendar.GoBack();
						}
					}));
				RenderFragment<C1Style> chevronTemplate = Calendar.Orientation == CalendarOrientation.Vertical ? C1IconTemplate.ChevronDown : C1IconTemplate.ChevronLeft;
				nestedBuilder.AddContent(5, Calendar.PrevIconTemplate != null ?
					Calendar.PrevIconTemplate(CreateCustomIconStyle()) :
					chevronTemplate(CreateIconStyle()));
				nestedBuilder.CloseElement();
			});

			builder.AddContent(4, nestedBuilder =>
			{
				nestedBuilder.OpenElement(1, "div");
				nestedBuilder.AddAttribute(2, "class", "c1-calendar-header-panel-navigation");
				nestedBuilder.AddAttribute(3, "Style", new C1Style
				{
					Display = C1StyleDisplay.InlineFlex
				});
				nestedBuilder.AddAttribute(4, "onclick",
					EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs => { Calendar.GoPresent(); }));
				nestedBuilder.AddContent(5, Calendar.TodayIconTemplate != null ?
					Calendar.TodayIconTemplate(CreateCustomIconStyle()) :
					C1IconTemplate.Star5(CreateIconStyle()));
				nestedBuilder.CloseElement();
			});

			builder.AddContent(5, nestedBuilder =>
			{
				nestedBuilder.OpenElement(1, "div");
				nestedBuilder.AddAttribute(2, "class", "c1-calendar-header-panel-navigation");
				nestedBuilder.AddAttribute(3, "Style", new C1Style
				{
					Display = C1StyleDisplay.InlineFlex
				});
				nestedBuilder.AddAttribute(4, "onclick",
					EventCallback.Factory.Create<MouseEventArgs>(this, mouseEventArgs =>
					{
						// Forward mirrors back: it is guarded by CanGoForward and uses an up
						// chevron in vertical orientation and a right chevron otherwise.
						if (Calendar.CanGoForward)
						{
							Calendar.GoForward();
						}
					}));

				RenderFragment<C1Style> chevronTemplate = Calendar.Orientation == CalendarOrientation.Vertical ? C1IconTemplate.ChevronUp : C1IconTemplate.ChevronRight;
				nestedBuilder.AddContent(5, Calendar.NextIconTemplate != null ?
					Calendar.NextIconTemplate(CreateCustomIconStyle()) :
					chevronTemplate(CreateIconStyle()));
				nestedBuilder.CloseElement();
			});
			builder.CloseElement();
		}

		/// <summary>
		/// Both icon styles are 14 by 14; custom templates receive this one and built-in icons
		/// receive CreateIconStyle.
		/// </summary>
		private C1Style CreateCustomIconStyle()
		{
			return new C1Style
			{
				Width = 14,
				Height = 14
			};
		}

		private C1Style CreateIconStyle()
		{
			return new C1Style()
			{
				Width = 14,
				Height = 14
			};
		}

		private C1Style CreateBoundStyle()
		{
			C1Style boundStyle = new C1Style
			{
				["width"] = CalculatePanelWidth()
			};

			// The calendar's header style is merged after the width entry.
			boundStyle.Merge(Calendar.ActualHeaderStyle);

			return boundStyle;
		}

		/// <inheritdoc/>
		public override void Refresh(bool keepSlotContent = false)
		{
			// keepSlotContent is ignored; the header is fully re-rendered.
			Invalidate();
		}

		/// <summary>
		/// Returns null when neither template is set, so the caller falls back to the chevron. Year
		/// and Decade prefer the collapse template and Month prefers the expand template. If only
		/// the other template exists, it is used with transform scale(-1), which flips it on both
		/// axes. In any other view mode the result is null even when templates are set.
		/// </summary>
		private RenderFragment CreateCustomExpandCollapseIconIfExists()
		{
			RenderFragment iconRenderFragment = null;
			var customIconStyle = CreateCustomIconStyle();
			// The spacing from the heading text applies only to custom icons.
			customIconStyle["margin-left"] = "7px";

			if (Calendar.ExpandViewIconTemplate == null && Calendar.CollapseViewIconTemplate == null)
			{
				return null;
			}

			if (Calendar.ViewMode == CalendarViewMode.Year ||
				Calendar.ViewMode == CalendarViewMode.Decade)
			{
				if (Calendar.CollapseViewIconTemplate != null)
				{
					iconRenderFragment = Calendar.CollapseViewIconTemplate(customIconStyle);
				}
				else if (Calendar.ExpandViewIconTemplate != null && Calendar.CollapseViewIconTemplate == null)
				{
					customIconStyle["transform"] = "scale(-1)";
					iconRenderFragment = Calendar.ExpandViewIconTemplate(customIconStyle);
				}
			}
			else if (Calendar.ViewMode == CalendarViewMode.Month)
			{
				if (Calendar.ExpandViewIconTemplate != null)
				{
					iconRenderFragment = Calendar.ExpandViewIconTemplate(customIconStyle);
				}
				else if (Calendar.ExpandViewIconTemplate == null && Calendar.CollapseViewIconTemplate != null)
				{
					customIconStyle["transform"] = "scale(-1)";
					iconRenderFragment = Calendar.CollapseViewIconTemplate(customIconStyle);
				}
			}

			return iconRenderFragment;
		}
	}
}
