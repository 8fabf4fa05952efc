using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Provides data for the selection changed event of a selection manager.
    /// </summary>
    /// <typeparam name="T">The type of the selected items (indices for lists).</typeparam>
    public class SelectionChangedEventArgs<T> : EventArgs
    {
    }
}
