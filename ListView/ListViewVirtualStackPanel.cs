using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace C1.Blazor.ListView
{
    /// <summary>
    /// The virtualized vertical stack of a <see cref="C1ListView{T}"/>: it takes the height of all the items
    /// and renders only the items that intersect the <see cref="Viewport"/> of the list's scroll viewer.
    /// </summary>
    /// <typeparam name="T">The type of the items of the list.</typeparam>
    public class ListViewVirtualStackPanel<T> : C1View
    {
        private C1Rect _viewport;

        /// <summary>
        /// Gets or sets the list view whose items are rendered.
        /// </summary>
        public C1ListView<T> ListView { get; set; }

        /// <summary>
        /// Gets or sets the visible area of the panel (in pixels, relative to its top-left corner); a change renders the panel again.
        /// </summary>
        public C1Rect Viewport
        {
            get
            {
                return _viewport;
            }
            set
            {
                // Only a real change re-renders, so repeated scroll reports with the same viewport
                // cost nothing.
                if (_viewport != value)
                {
                    _viewport = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Renders the panel again.
        /// </summary>
        internal new void Invalidate()
        {
            base.Invalidate();
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var listView = ListView;
            IDataCollection<object> items = listView?.Items;
            int count = items?.Count ?? 0;
            // 40 px applies only when there is no list view; count is then 0 and nothing renders.
            double itemHeight = listView?.ItemHeight ?? 40;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "c1-list-view-panel");
            // The panel takes the full height of all items, so the scroll range matches the whole
            // list although only visible items exist. Invariant culture keeps the dot decimal,
            // e.g. 3 × 40.5 gives "121.5px", never "121,5px".
            builder.AddAttribute(2, "style", $"position:relative;width:100%;height:{(count * itemHeight).ToString(System.Globalization.CultureInfo.InvariantCulture)}px;");
            // Also avoids dividing by a zero item height.
            if (count > 0 && itemHeight > 0)
            {
                // Example: Top 100, Height 200, item height 40 gives first = floor(2.5) = 2 and
                // last = ceil(7.5) − 1 = 7. Partly visible rows 2 and 7 are included, and the
                // range is clamped to 0..count−1.
                int first = Math.Max(0, (int)Math.Floor(Viewport.Top / itemHeight));
                int last = Math.Min(count - 1, (int)Math.Ceiling((Viewport.Top + Viewport.Height) / itemHeight) - 1);
                for (int i = first; i <= last; i++)
                {
                    // A fresh local per iteration; the loop variable is shared across iterations,
                    // so the click lambdas would all see its final value.
                    int index = i;
                    var style = new C1Style(listView.ItemStyle);
                    listView.PrepareItemStyle(index, style);
                    // Layout keys are set after PrepareItemStyle, so they win over anything it
                    // sets for the same keys.
                    style["position"] = "absolute";
                    style["left"] = "0";
                    style["right"] = "0";
                    style["top"] = FormatPixels(index * itemHeight);
                    style["height"] = FormatPixels(itemHeight);
                    style["box-sizing"] = "border-box";
                    style["overflow"] = "hidden";
                    style["user-select"] = "none";
                    if (listView.SeparatorWidth > 0)
                    {
                        style["border-bottom"] = FormatPixels(listView.SeparatorWidth) + " solid #e0e0e0";
                    }

                    builder.OpenComponent<ListViewItemContainer>(3);
                    // Keying by index lets the diff match containers to their items as the visible
                    // range shifts, rather than reusing them by position.
                    builder.SetKey(index);
                    builder.AddAttribute(4, nameof(ListViewItemContainer.Index), index);
                    builder.AddAttribute(5, nameof(ListViewItemContainer.Style), style);
                    builder.AddAttribute(6, nameof(ListViewItemContainer.ChildContent), listView.GetItemContent(index));
                    builder.AddAttribute(7, nameof(ListViewItemContainer.Tapped),
                        EventCallback.Factory.Create<MouseEventArgs>(this, e => listView.OnItemTapped(e, index)));
                    builder.AddAttribute(8, nameof(ListViewItemContainer.DoubleTapped),
                        EventCallback.Factory.Create<MouseEventArgs>(this, e => listView.OnItemDoubleTapped(e, index)));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }

        private static string FormatPixels(double value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "px";
        }
    }
}
