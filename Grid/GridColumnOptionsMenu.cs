/*
 * Builds the default content of a column header's options drop-down: sort items when sorting is
 * possible, and a filter section with Apply and Clear buttons when filtering is possible. Create
 * wraps the component in a render fragment that sets only Column, while Cell comes from a
 * cascading value supplied by the enclosing header cell. Every action ends by closing the
 * drop-down through that cell. The column's filter is fetched on first render and cached, so the
 * filter UI and both buttons share one filter object across re-renders.
 */
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.Blazor.DataFilter;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// The default content of the options menu of a column header: sort items, then the filter of the column
    /// (a <see cref="C1DataFilter"/> with Apply and Clear buttons).
    /// </summary>
    internal class GridColumnOptionsMenu : ComponentBase
    {
        /// <summary>
        /// Null until the first render where filtering is allowed; after that it is reused rather
        /// than calling GetFilter again.
        /// </summary>
        private GridColumnFilterLoadingEventArgs _filter;

        /// <summary>
        /// Gets or sets the column of the menu.
        /// </summary>
        [Parameter]
        public GridColumn Column { get; set; }

        /// <summary>
        /// Gets or sets the header cell whose drop-down shows the menu.
        /// </summary>
        [CascadingParameter]
        public GridColumnHeaderCell Cell { get; set; }

        /// <summary>
        /// Creates the default content of the options menu of a column.
        /// </summary>
        internal static RenderFragment Create(GridColumn column)
        {
            return builder =>
            {
                builder.OpenComponent<GridColumnOptionsMenu>(0);
                builder.AddAttribute(1, nameof(Column), column);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Filtering needs both the column's own permission and a filter data collection that
        /// reports it can filter.
        /// </summary>
        private bool CanFilter => Column.AllowFiltering && Column.FilterDataCollection.CanFilter();

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-column-options");
            // Sort items appear only if the column allows sorting and the grid's data collection
            // can sort on the column's actual sort member path; with neither sorting nor filtering
            // the menu is an empty div.
            if (Column.ActualAllowSorting && Column.Grid.DataCollection.CanSort(Column.ActualSortMemberPath))
            {
                AddItem(builder, 10, Resources.Resources.SortAscending, C1IconTemplate.ChevronUp, () => SortAsync(SortDirection.Ascending));
                AddItem(builder, 20, Resources.Resources.SortDescending, C1IconTemplate.ChevronDown, () => SortAsync(SortDirection.Descending));
            }
            if (CanFilter)
            {
                _filter ??= Column.GetFilter();
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "grid-filter-cell-dropdown-content");
                builder.AddContent(32, _filter.DataFilterRenderFragment);
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "grid-column-options-buttons");
                // DataFilter is awaited before use; Apply commits whatever is currently set in the
                // filter editor, then closes the menu.
                AddButton(builder, 40, Resources.Resources.Apply, async () =>
                {
                    var dataFilter = await _filter.DataFilter;
                    await dataFilter.ApplyFilterAsync();
                    Close();
                });
                // Reset alone only clears the editor, so the filter is applied again to push the
                // cleared state to the data before closing.
                AddButton(builder, 50, Resources.Resources.Clear, async () =>
                {
                    var dataFilter = await _filter.DataFilter;
                    dataFilter.Reset();
                    await dataFilter.ApplyFilterAsync();
                    Close();
                });
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// An item uses six sequence numbers, sequence through sequence + 5, so callers space them
        /// by ten (10 and 20) to keep them unique and stable; AddButton uses four.
        /// </summary>
        private void AddItem(RenderTreeBuilder builder, int sequence, string text, RenderFragment<C1Style> icon, System.Func<Task> action)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "grid-column-options-item");
            builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, action));
            // Both icon dimensions use the grid's default icon size.
            builder.AddContent(sequence + 3, icon(new C1Style { Width = C1GridControl.DefaultIconSize, Height = C1GridControl.DefaultIconSize }));
            builder.OpenElement(sequence + 4, "span");
            builder.AddContent(sequence + 5, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        private void AddButton(RenderTreeBuilder builder, int sequence, string text, System.Func<Task> action)
        {
            builder.OpenComponent<C1Button>(sequence);
            builder.AddAttribute(sequence + 1, nameof(C1Button.Class), "btn btn-default");
            builder.AddAttribute(sequence + 2, nameof(C1Button.Click), EventCallback.Factory.Create<MouseEventArgs>(this, action));
            builder.AddAttribute(sequence + 3, nameof(C1Button.ChildContent), (RenderFragment)(b => b.AddContent(0, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The menu closes before any await, so it disappears even if sorting does not happen.
        /// </summary>
        private async Task SortAsync(SortDirection direction)
        {
            Close();
            var grid = Column.Grid;
            // Sorting goes ahead only when the pending row edit finishes with true; a false or
            // null result leaves the sort unchanged.
            if (await grid.FinishRowEditing(false) == true)
            {
                await grid.DataCollection.SortAsync(new SortDescription(Column.ActualSortMemberPath, direction));
            }
        }

        private void Close()
        {
            // With no cascading header cell, Cell is null and nothing is closed.
            Cell?.CloseOptionsDropDown();
        }
    }
}
