namespace C1.Blazor.Core
{
    /// <summary>
    /// Where an item ends up when it is scrolled into view.
    /// </summary>
    public enum ScrollAlign
    {
        /// <summary>The least scrolling that makes the item visible.</summary>
        Nearest,
        /// <summary>At the start of the viewport.</summary>
        Start,
        /// <summary>In the middle of the viewport.</summary>
        Center,
        /// <summary>At the end of the viewport.</summary>
        End,
    }
}
