namespace C1.Blazor.Core
{
    /// <summary>
    /// Content of a <see cref="C1ScrollViewer"/> that is too large to be rendered at once: it reports the size it would have
    /// (its extent) and receives the scroll offset, so that it renders only the visible window.
    /// </summary>
    public interface IScollViewerLargeScrolling
    {
        /// <summary>
        /// Gets the total width of the content, in pixels.
        /// </summary>
        double ExtentWidth { get; }

        /// <summary>
        /// Gets the total height of the content, in pixels.
        /// </summary>
        double ExtentHeight { get; }

        /// <summary>
        /// Gets or sets the scroll offset of the viewport over the content.
        /// </summary>
        C1Point Offset { get; set; }
    }
}
