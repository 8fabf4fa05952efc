namespace C1.Blazor.Input
{
    /// <summary>
    /// Specifies the keys that commit the value typed in a <see cref="C1NumericBox{T}"/>.
    /// </summary>
    public enum NumericBoxFinishEditingKey
    {
        /// <summary>
        /// The Enter key commits the value.
        /// </summary>
        Enter,

        /// <summary>
        /// The Tab key commits the value.
        /// </summary>
        Tab
    }
}
