// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// GroupDescription: one level of a grouping.
namespace C1.DataCollection
{
    /// <summary>
    /// One level of a grouping: the items with the same value at <see cref="GroupPath"/> form a group.
    /// </summary>
    public class GroupDescription
    {
        /// <summary>
        /// Creates a grouping level.
        /// </summary>
        /// <param name="groupPath">The property path (dotted for nested properties).</param>
        public GroupDescription(string groupPath)
        {
            GroupPath = groupPath;
        }

        /// <summary>
        /// Gets the property path whose value groups the items.
        /// </summary>
        public string GroupPath { get; }
    }
}
