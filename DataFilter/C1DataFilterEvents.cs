using System;
using System.ComponentModel;

namespace C1.Blazor.DataFilter
{
	/// <summary>
    /// Provides data for the <see cref="E:FilterAutoGenerating"/> event.
    /// </summary>
	public class FilterAutoGeneratingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterAutoGeneratingEventArgs"/> class.
		/// </summary>
		/// <param name="property">
		/// The <see cref="T:System.ComponentModel.PropertyDescriptor"/> from which the filter is generated.
		/// </param>
		/// <param name="filter">
		/// The <see cref="T:Filter"/> that is about to be generated.
		/// </param>
		public FilterAutoGeneratingEventArgs(PropertyDescriptor property, Filter filter)
		{
			// Property is fixed once constructed. Only Filter can be replaced, and the Cancel flag
			// inherited from CancelEventArgs lets a handler object to generation.
			Property = property;
			// Stored as given. A handler may swap it through the setter, so read Filter back after
			// raising the event instead of keeping the constructor argument.
			Filter = filter;
		}

		/// <summary>
        /// Gets the <see cref="T:System.ComponentModel.PropertyDescriptor"/> that the
        /// column is generated from.
        /// </summary>
		public PropertyDescriptor Property { get; }

		/// <summary>
		/// A C1.Blazor.DataFilter.Filter object.
		/// Set it to this property if you want to provide your own C1.Blazor.DataFilter.Filter.
		/// </summary>
		public Filter Filter { get; set; }
	}

	/// <summary>
	/// Contains information about <see cref="Filter.ValueChanged" />.
	/// </summary>
	public class FilterChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterChangedEventArgs" /> class.
		/// </summary>
		/// <param name="filter"></param>
		public FilterChangedEventArgs(Filter filter)
		{
			// No null check is made, so Filter is null if the caller passes null.
			Filter = filter;
		}

		/// <summary>
		/// Gets the changed <see cref="Filter"/>.
		/// </summary>
		public Filter Filter { get; }
	}

	/// <summary>
	/// Describes the event data for value changed event.
	/// </summary>
	public class ValueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets whether filters should be applied.
		/// </summary>
		public bool ApplyFilter { get; set; }
	}

	/// <summary>
	/// Describes the event data for <see cref="Filter.PropertyChanged"/>.
	/// </summary>
	public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
	{
		/// <summary>
		/// Initialize a new instance of the <see cref="ItemPropertyChangedEventArgs"/> class.
		/// </summary>
		/// <param name="propertyName"></param>
		public ItemPropertyChangedEventArgs(string propertyName) : base(propertyName) { }

		/// <summary>
		/// Gets or sets whether the change should be reflected in data filter expression.
		/// </summary>
		public bool ApplyFilter { get; set; }
	}
}
