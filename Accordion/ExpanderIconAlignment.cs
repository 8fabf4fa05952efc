namespace C1.Blazor.Accordion
{
    /// <summary>
    /// Enumeration represents the expander icon alignment within the <see cref="C1Expander"/>.
    /// </summary>
    public enum ExpanderIconAlignment
    {
        /// <summary>
        /// The icon alignment is set to Left.
        /// </summary>
        Left,

        /// <summary>
        /// The icon alignment is set to Right.
        /// </summary>
        Right
    }
}
