// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// BindingListExtensions: AsDataCollection for binding lists and data tables.
using System.ComponentModel;
using System.Data;

namespace C1.DataCollection.BindingList
{
    /// <summary>
    /// Makes data collections of binding lists and data tables.
    /// </summary>
    public static class BindingListExtensions
    {
        /// <summary>
        /// Gets a sortable, filterable data collection over <paramref name="source"/>.
        /// </summary>
        public static C1BindingListDataCollection AsDataCollection(this IBindingListView source) => new C1BindingListDataCollection(source);

        /// <summary>
        /// Gets a sortable, filterable data collection over the rows of <paramref name="table"/> (its default view; items are <see cref="DataRowView"/>).
        /// </summary>
        public static C1BindingListDataCollection AsDataCollection(this DataTable table) => new C1BindingListDataCollection(table.DefaultView);
    }
}
