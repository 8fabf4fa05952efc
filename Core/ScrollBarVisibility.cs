namespace C1.Blazor.Core
{
    /// <summary>
    /// When a scroll bar is shown.
    /// </summary>
    public enum ScrollBarVisibility
    {
        /// <summary>Shown when the content overflows (CSS <c>auto</c>).</summary>
        Auto,
        /// <summary>Always shown (CSS <c>scroll</c>).</summary>
        Visible,
        /// <summary>Not shown; the content can still be scrolled from code (CSS <c>hidden</c>).</summary>
        Hidden,
        /// <summary>Not shown and no scrolling (CSS <c>hidden</c>).</summary>
        Disabled,
    }
}
