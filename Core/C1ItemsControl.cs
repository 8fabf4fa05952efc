namespace C1.Blazor.Core
{
    /// <summary>
    /// Base class of the components that present a collection of items; the derived component renders them.
    /// </summary>
    public class C1ItemsControl : C1View
    {
    }
}
