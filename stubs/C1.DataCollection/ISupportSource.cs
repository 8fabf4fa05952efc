// Stand-in for the separate C1.DataCollection library (a product of its own, not of this repository):
// only the members this repository calls, doing the real work.
// ISupportSource: a data collection that exposes its unfiltered source.
using System.Collections;

namespace C1.DataCollection
{
    /// <summary>
    /// A data collection built over a source.
    /// </summary>
    public interface ISupportSource
    {
        /// <summary>
        /// Gets the source, unsorted and unfiltered.
        /// </summary>
        IEnumerable Source { get; }
    }
}
