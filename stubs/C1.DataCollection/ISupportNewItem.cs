// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportNewItem: a data collection that can create an item for insertion.
namespace C1.DataCollection
{
    /// <summary>
    /// A data collection that can create a new item of its item type.
    /// </summary>
    public interface ISupportNewItem
    {
        /// <summary>
        /// Creates a new item, or returns null when the item type has no parameterless constructor.
        /// </summary>
        object CreateNewItem();
    }
}
