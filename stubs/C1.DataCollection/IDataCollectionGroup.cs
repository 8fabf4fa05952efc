// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// IDataCollectionGroup<TGroup, TItem>: one group of a grouped collection (its key and its members).
namespace C1.DataCollection
{
    /// <summary>
    /// A group of a grouped data collection. Its items are the sub-groups of the next level, or the data items at the last level.
    /// </summary>
    /// <typeparam name="TGroup">The type of the group key.</typeparam>
    /// <typeparam name="TItem">The type of the members.</typeparam>
    public interface IDataCollectionGroup<TGroup, TItem> : IDataCollection<TItem>
    {
        /// <summary>
        /// Gets the value that the members of this group share.
        /// </summary>
        TGroup Group { get; }
    }
}
