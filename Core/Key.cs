namespace C1.Blazor.Core
{
    /// <summary>
    /// Key names as returned by <see cref="KeyboardEx.GetKey"/>.
    /// </summary>
    public static class Key
    {
        /// <summary>
        /// The down arrow key.
        /// </summary>
        public const string ArrowDown = "ArrowDown";

        /// <summary>
        /// The up arrow key.
        /// </summary>
        public const string ArrowUp = "ArrowUp";

        /// <summary>
        /// The left arrow key.
        /// </summary>
        public const string ArrowLeft = "ArrowLeft";

        /// <summary>
        /// The right arrow key.
        /// </summary>
        public const string ArrowRight = "ArrowRight";
    }
}
