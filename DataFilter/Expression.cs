using System.ComponentModel;
using C1.DataCollection;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// The base of the filter expressions a <see cref="Filter"/> produces; they can be saved as XML.
    /// </summary>
    public abstract class Expression : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property of the expression changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised. Handlers receive this expression as sender.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Converts the expression to the filter expression of C1.DataCollection; null when it holds no condition.
        /// </summary>
        internal abstract FilterExpression ToFilterExpression();
    }
}
