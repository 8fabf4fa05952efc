// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ILoadedItem<T>: an item that a collection has already produced, with its index.
namespace C1.DataCollection
{
    /// <summary>
    /// An item that a data collection has already loaded, together with its index.
    /// </summary>
    /// <typeparam name="T">The type of the item.</typeparam>
    public interface ILoadedItem<T>
    {
        /// <summary>
        /// Gets the index of the item in the collection.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the item.
        /// </summary>
        T Item { get; }
    }
}
