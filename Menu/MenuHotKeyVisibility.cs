namespace C1.Blazor.Menu
{
    /// <summary>
    /// Specifies whether the hot key of a <see cref="C1MenuItem"/> is shown beside its header.
    /// </summary>
    public enum MenuHotKeyVisibility
    {
        /// <summary>
        /// The hot key is shown.
        /// </summary>
        Visible = 0,

        /// <summary>
        /// The hot key is not shown.
        /// </summary>
        Collapsed = 1,
    }
}
