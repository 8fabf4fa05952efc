// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// LoadedItem<T>: the ILoadedItem<T> that the collections of this library return.
namespace C1.DataCollection
{
    internal sealed class LoadedItem<T> : ILoadedItem<T>
    {
        public LoadedItem(int index, T item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; }

        public T Item { get; }
    }
}
