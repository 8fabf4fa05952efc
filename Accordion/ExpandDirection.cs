namespace C1.Blazor.Accordion
{
    /// <summary>
    /// Indicates whether the panel expands down, up, left, or right.
    /// </summary>
    public enum ExpandDirection
    {
        /// <summary>
        /// The content expands downward toward the bottom of the screen.
        /// </summary>
        Down,

        /// <summary>
        /// The content expands upward toward the top of the screen.
        /// </summary>
        Up,

        /// <summary>
        /// The content expands toward the left side of the screen.
        /// </summary>
        Left,

        /// <summary>
        /// The content expands toward the right side of the screen.
        /// </summary>
        Right
    }

    /// <summary>
    /// Enumeration defines the expanded/collapsed items rules of an accordion
    /// </summary>
    public enum ExpandMode
    { 
        /// <summary>
        /// Only one item can be expanded at a time
        /// </summary>
        One,

        /// <summary>
        /// Any number of items can be expanded at a time
        /// </summary>
        Any,

        /// <summary>
        /// Any number of items can be expanded or collapsed at a time
        /// </summary>
        Collapsible
    }

}
