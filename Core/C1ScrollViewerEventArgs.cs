using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Arguments of <see cref="C1ScrollViewer.SizeChanged"/>: the viewport of the scroll viewer was resized
    /// (read the new size from <see cref="C1ScrollViewer.ViewportWidth"/> and <see cref="C1ScrollViewer.ViewportHeight"/>).
    /// </summary>
    public class C1ScrollViewerSizeChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of <see cref="C1ScrollViewer.ViewportChanged"/>: the content was scrolled
    /// (read the new offsets from <see cref="C1ScrollViewer.HorizontalOffset"/> and <see cref="C1ScrollViewer.VerticalOffset"/>).
    /// </summary>
    public class C1ScrollViewerViewChangedEventArgs : EventArgs
    {
    }
}
