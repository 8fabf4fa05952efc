using System;
using System.Collections.ObjectModel;

namespace C1.Blazor.DataFilter
{
	/// <summary>
	/// An ObservableCollection with the CollectionResetting event.
	/// </summary>
	public class ObservableCollectionBase<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Occurs when the collection is reset.
		/// </summary>
		public event EventHandler CollectionResetting;

		private void OnCollectionResetting(EventArgs e)
		{
			CollectionResetting?.Invoke(this, e);
		}

		/// <summary>
		/// This method is overridden to raise the CollectionResetting event.
		/// </summary>
		protected override void ClearItems()
		{
			// Raised before base.ClearItems so handlers still see the items, which the following
			// Reset notification does not carry.
			OnCollectionResetting(EventArgs.Empty);
			base.ClearItems();
		}
	}
}
