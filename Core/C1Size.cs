namespace C1.Blazor.Core
{
    /// <summary>
    /// A width and height in pixels.
    /// </summary>
    public struct C1Size
    {
        /// <summary>
        /// Creates a size.
        /// </summary>
        public C1Size(double w, double h)
        {
            // Values are stored as given; nothing rejects negative or NaN sizes.
            Width = w;
            Height = h;
        }

        /// <summary>Width.</summary>
        public double Width;

        /// <summary>Height.</summary>
        public double Height;
    }
}
