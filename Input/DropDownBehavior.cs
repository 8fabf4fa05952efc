namespace C1.Blazor.Input
{
    /// <summary>
    /// Specifies how a <see cref="C1DropDown"/> shows its header and its content.
    /// </summary>
    public enum DropDownBehavior
    {
        /// <summary>
        /// The header is an editor followed by the drop-down button; the content opens in a popup under the control.
        /// </summary>
        DropDown,

        /// <summary>
        /// The whole control is a button; the content opens in a popup under it.
        /// </summary>
        DropDownButton,

        /// <summary>
        /// The content expands inside the control, under the header, instead of in a popup.
        /// </summary>
        ExpandWithinComponent
    }
}
