namespace C1.Blazor.DataFilter
{
	/// <summary>
	/// Represents a collection of /<see cref="T:Filter"/> objects.
	/// </summary>
	public class FilterCollection : ObservableCollectionBase<Filter>
	{
	}
}
