// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// C1BindingListDataCollection: a C1DataCollection over an IBindingListView (a DataView's items are DataRowView).
using System.ComponentModel;

namespace C1.DataCollection.BindingList
{
    /// <summary>
    /// A <see cref="C1DataCollection{T}"/> over a binding list (for a <see cref="System.Data.DataTable"/>, its
    /// <see cref="System.Data.DataView"/>, whose items are <see cref="System.Data.DataRowView"/>). It follows the list's
    /// <see cref="IBindingList.ListChanged"/>; items are read through their type descriptor, and can be removed
    /// when the list allows it.
    /// </summary>
    public class C1BindingListDataCollection : C1DataCollection<object>
    {
        /// <summary>
        /// Creates the collection over <paramref name="source"/>.
        /// </summary>
        public C1BindingListDataCollection(IBindingListView source) : base(source)
        {
        }
    }
}
