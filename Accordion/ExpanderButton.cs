namespace C1.Blazor.Accordion
{
    /// <summary>
    /// A class that is used to show an expander button within an instance of the <see cref="C1Expander"/> class.
    /// </summary>
    public class ExpanderButton : C1.Blazor.Core.C1ToggleButton
    {
    }
}
