// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// SortDirection and SortDescription: one key of a sort.
namespace C1.DataCollection
{
    /// <summary>
    /// The direction of a sort.
    /// </summary>
    public enum SortDirection
    {
        /// <summary>Smallest first.</summary>
        Ascending,
        /// <summary>Largest first.</summary>
        Descending
    }

    /// <summary>
    /// One key of a sort: a property path and a direction.
    /// </summary>
    public class SortDescription
    {
        /// <summary>
        /// Creates a sort key.
        /// </summary>
        /// <param name="sortPath">The property path (dotted for nested properties; empty for the item itself).</param>
        /// <param name="direction">The direction.</param>
        public SortDescription(string sortPath, SortDirection direction)
        {
            SortPath = sortPath;
            Direction = direction;
        }

        /// <summary>
        /// Gets the property path that is sorted.
        /// </summary>
        public string SortPath { get; }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public SortDirection Direction { get; }
    }
}
