namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Specifies how the <see cref="C1Calendar"/> lays out several months and its day grid.
    /// </summary>
    public enum CalendarOrientation
    {
        /// <summary>
        /// The months are laid out side by side.
        /// </summary>
        Horizontal,

        /// <summary>
        /// The months are laid out one above the other.
        /// </summary>
        Vertical
    }
}
