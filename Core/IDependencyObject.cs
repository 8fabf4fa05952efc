namespace C1.Blazor.Core
{
    /// <summary>
    /// Marks an object that stores values of <see cref="DependencyProperty"/> instances.
    /// </summary>
    public interface IDependencyObject
    {
    }
}
