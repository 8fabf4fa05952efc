namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Specifies what a checklist filter with no checked value means.
    /// </summary>
    public enum EmptyFilterBehavior
    {
        /// <summary>
        /// The filter adds no condition: every item is kept.
        /// </summary>
        None,

        /// <summary>
        /// The filter matches nothing: every item is excluded.
        /// </summary>
        ExcludeAll
    }
}
