namespace C1.Blazor.Core
{
    /// <summary>
    /// What opens or closes a popup.
    /// </summary>
    public enum PopupTrigger
    {
        /// <summary>Only code opens or closes it.</summary>
        Programmatic,
        /// <summary>A click.</summary>
        Click,
        /// <summary>The mouse leaving the target and the popup.</summary>
        MouseLeave,
    }
}
