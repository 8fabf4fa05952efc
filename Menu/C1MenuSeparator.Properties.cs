namespace C1.Blazor.Menu
{
    public partial class C1MenuSeparator
    {
        #region Orientation
        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty OrientationProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<C1MenuSeparator, Orientation>(
                nameof(Orientation),
                Orientation.Horizontal,
                null,
                (c, o, n) =>
                {
                });
        #endregion
    }
}
