// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportVirtualization: a data collection whose items are loaded on demand.
namespace C1.DataCollection
{
    /// <summary>
    /// A data collection whose items are loaded on demand.
    /// </summary>
    public interface ISupportVirtualization
    {
        /// <summary>
        /// Gets whether the items are loaded on demand (then not all of them are in memory).
        /// </summary>
        bool IsVirtualizing { get; }
    }
}
