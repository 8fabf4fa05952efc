namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A component that shows and edits a <see cref="Filter"/>.
    /// </summary>
    public interface IFilterPresenter
    {
        /// <summary>
        /// Releases the subscriptions the presenter made to its filter.
        /// </summary>
        void FinalizeUI();
    }
}
