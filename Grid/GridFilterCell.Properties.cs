/*
 * Registers the dependency properties behind GridFilterCell's parameters, each with the default
 * its property getter returns until a value is set. The Placeholder and Text registrations forward
 * to the cell's change handlers, which copy the new value into the inner text box. The other three
 * registrations have empty bodies, so setting them only stores the value for the next render.
 */
namespace C1.Blazor.Grid
{
    public partial class GridFilterCell
    {
        #region UseAutoComplete
        /// <summary>
        /// Defaults to false; GridFilterCell reads this at render time to decide whether Delay is
        /// passed to the text box.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty UseAutoCompleteProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridFilterCell, bool>(
                nameof(UseAutoComplete),
                false,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region Placeholder
        public static readonly C1.Blazor.Core.DependencyProperty PlaceholderProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridFilterCell, string>(
                nameof(Placeholder),
                null,
                null,
                (c, o, n) =>
                {
                    c.OnPlaceholderChanged();
                });
        #endregion

        #region Text
        public static readonly C1.Blazor.Core.DependencyProperty TextProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridFilterCell, string>(
                nameof(Text),
                null,
                null,
                (c, o, n) =>
                {
                    c.OnTextChanged();
                });
        #endregion

        #region Delay
        public static readonly C1.Blazor.Core.DependencyProperty DelayProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridFilterCell, System.TimeSpan>(
                nameof(Delay),
                default,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region OptionsIconTemplate
        /// <summary>
        /// The default is the horizontal three-dots icon, drawn as the drop-down button in both its
        /// open and closed states.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OptionsIconTemplateProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridFilterCell, Microsoft.AspNetCore.Components.RenderFragment<C1.Blazor.Core.C1Style>>(
                nameof(OptionsIconTemplate),
                C1.Blazor.Core.C1IconTemplate.ThreeDotsHorizontal,
                null,
                (c, o, n) =>
                {
                });
        #endregion
    }
}
