/*
 * Registers the dependency properties of the partial C1MenuList class. Each registration gives the
 * property's name, its default value and a change callback that receives the list and the old and
 * new values. Defaults are null except Orientation (Horizontal), SubMenuMaxHeight (positive
 * infinity, so no height limit unless one is set) and OpenOnClick (true). Only ChildItemsPaths,
 * DisplayMemberPaths, Orientation and OpenOnClick have callbacks that do anything, each calling
 * one instance method on the list. The callbacks for the templates, the styles, SubMenuMaxHeight
 * and OpenedBackground are empty, so setting those properties runs nothing in this class.
 */
namespace C1.Blazor.Menu
{
    public partial class C1MenuList
    {
        #region ChildItemsPaths
        /// <summary>
        /// Identifies the <see cref="ChildItemsPaths"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ChildItemsPathsProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, string>(
                nameof(ChildItemsPaths),
                null,
                null,
                (c, o, n) =>
                {
                    // The old and new path strings are not passed on; the handler gets only the
                    // list, so it has to read the new value from the property. It also runs when
                    // the value becomes null, which is the default.
                    c.OnChildItemsPathsChanged();
                });
        #endregion

        #region DisplayMemberPaths
        /// <summary>
        /// Identifies the <see cref="DisplayMemberPaths"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty DisplayMemberPathsProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, string>(
                nameof(DisplayMemberPaths),
                null,
                null,
                (c, o, n) =>
                {
                    // As with ChildItemsPaths, the handler gets only the list and not the old and
                    // new values, and it runs for any change, including a change to null.
                    c.OnDisplayMemberPathsChanged();
                });
        #endregion

        #region ItemTemplate
        /// <summary>
        /// Identifies the <see cref="ItemTemplate"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ItemTemplateProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, Microsoft.AspNetCore.Components.RenderFragment<C1MenuItem>>(
                nameof(ItemTemplate),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region ChildContent
        /// <summary>
        /// Identifies the <see cref="ChildContent"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ChildContentProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, Microsoft.AspNetCore.Components.RenderFragment>(
                nameof(ChildContent),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region Orientation
        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OrientationProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, Orientation>(
                nameof(Orientation),
                Orientation.Horizontal,
                null,
                (c, o, n) =>
                {
                    // Orientation has a non-null default of Horizontal, so a list whose
                    // orientation is never set never reaches this callback. Setting it to
                    // Horizontal changes nothing from the default, and whether the callback fires
                    // in that case depends on how DependencyPropertyEx compares values.
                    c.OnOrientationChanged();
                });
        #endregion

        #region SubMenuMaxHeight
        /// <summary>
        /// Identifies the <see cref="SubMenuMaxHeight"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty SubMenuMaxHeightProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, double>(
                nameof(SubMenuMaxHeight),
                double.PositiveInfinity,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region ItemStyle
        /// <summary>
        /// Identifies the <see cref="ItemStyle"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ItemStyleProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Style>(
                nameof(ItemStyle),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region SeparatorStyle
        /// <summary>
        /// Identifies the <see cref="SeparatorStyle"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty SeparatorStyleProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Style>(
                nameof(SeparatorStyle),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region SubMenuStyle
        /// <summary>
        /// Identifies the <see cref="SubMenuStyle"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty SubMenuStyleProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Style>(
                nameof(SubMenuStyle),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region OpenIconStyle
        /// <summary>
        /// Identifies the <see cref="OpenIconStyle"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OpenIconStyleProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Style>(
                nameof(OpenIconStyle),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region OpenOnClick
        /// <summary>
        /// Identifies the <see cref="OpenOnClick"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OpenOnClickProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, bool>(
                nameof(OpenOnClick),
                true,
                null,
                (c, o, n) =>
                {
                    // The menu item behaviours read OpenOnClick through their computed
                    // OpensOnClick property each time it is evaluated, so they use the new value
                    // on their next mouse event without being told. A behaviour whose item has no
                    // list falls back to true, which matches this property's default. Even when
                    // the value is true, non-first-level items inside a sub-menu still open on
                    // hover, because their OpensOnHover is true whenever ParentItem is set. For
                    // example, with OpenOnClick true, hovering a nested item with sub-items opens
                    // its sub-menu, while hovering a bar item does not.
                    c.OnOpenOnClickChanged();
                });
        #endregion

        #region IsSubMenuOpenedStyle
        /// <summary>
        /// Identifies the <see cref="IsSubMenuOpenedStyle"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty IsSubMenuOpenedStyleProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Style>(
                nameof(IsSubMenuOpenedStyle),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion

        #region OpenedBackground
        /// <summary>
        /// Identifies the <see cref="OpenedBackground"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OpenedBackgroundProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuList, C1.Blazor.Core.C1Color>(
                nameof(OpenedBackground),
                null,
                null,
                (c, o, n) =>
                {
                });
        #endregion
    }
}
