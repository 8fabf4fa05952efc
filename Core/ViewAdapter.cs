namespace C1.Blazor.Core
{
    /// <summary>
    /// Base class of the objects that hold the logic of a view.
    /// </summary>
    public class ViewAdapter
    {
        /// <summary>
        /// The view.
        /// </summary>
        protected C1View _view;

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        public C1View View
        {
            get
            {
                return _view;
            }
            set
            {
                // Stores the reference only: no change notification and no null check.
                _view = value;
            }
        }
    }
}
