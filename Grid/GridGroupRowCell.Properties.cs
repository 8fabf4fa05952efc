/*
 * Registers the dependency properties behind GridGroupRowCell's parameters, each with its default
 * and a callback into the cell. GroupText changes call UpdateGroupText, the three icon properties
 * call UpdateGroupIcon, and IsCollapsed calls OnIsCollapsedChanged. The icons and text shown still
 * come from BuildRenderTree reading the current values.
 */
namespace C1.Blazor.Grid
{
    public partial class GridGroupRowCell
    {
        #region GroupText
        public static readonly C1.Blazor.Core.DependencyProperty GroupTextProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridGroupRowCell, string>(
                nameof(GroupText),
                "",
                null,
                (c, o, n) =>
                {
                    c.UpdateGroupText();
                });
        #endregion

        #region ExpandDown
        /// <summary>
        /// True by default; when false, the render flips the expanded icon with scale(-1).
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ExpandDownProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridGroupRowCell, bool>(
                nameof(ExpandDown),
                true,
                null,
                (c, o, n) =>
                {
                    c.UpdateGroupIcon();
                });
        #endregion

        #region GroupExpandedIconTemplate
        public static readonly C1.Blazor.Core.DependencyProperty GroupExpandedIconTemplateProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridGroupRowCell, Microsoft.AspNetCore.Components.RenderFragment<C1.Blazor.Core.C1Style>>(
                nameof(GroupExpandedIconTemplate),
                C1.Blazor.Core.C1IconTemplate.ChevronDown,
                null,
                (c, o, n) =>
                {
                    c.UpdateGroupIcon();
                });
        #endregion

        #region GroupCollapsedIconTemplate
        /// <summary>
        /// Defaults to null; the render then draws the expanded template rotated by -90 degrees as
        /// the collapsed icon.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty GroupCollapsedIconTemplateProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridGroupRowCell, Microsoft.AspNetCore.Components.RenderFragment<C1.Blazor.Core.C1Style>>(
                nameof(GroupCollapsedIconTemplate),
                default,
                null,
                (c, o, n) =>
                {
                    c.UpdateGroupIcon();
                });
        #endregion

        #region IsCollapsed
        /// <summary>
        /// Starts collapsed; the toggle's IsChecked is bound to this value, and the toggle handler
        /// writes it back before raising IsCollapsedChanged.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty IsCollapsedProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridGroupRowCell, bool>(
                nameof(IsCollapsed),
                true,
                null,
                (c, o, n) =>
                {
                    c.OnIsCollapsedChanged();
                });
        #endregion
    }
}
