using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// The theme of the controls: the application palette, and a theme object per control.
    /// </summary>
    internal partial class ThemeEx : IDisposable
    {
        /// <summary>
        /// Static and shared by every ThemeEx. The palette members are get-only, so they cannot be
        /// reassigned through this object.
        /// </summary>
        private static readonly ApplicationThemeColors _applicationTheme = new ApplicationThemeColors();

        /// <summary>
        /// Private, so instances come only from ForContext and GetTheme.
        /// </summary>
        private ThemeEx(C1View view)
        {
            View = view;
        }

        /// <summary>
        /// Gets the application-wide palette.
        /// </summary>
        public static ApplicationThemeColors ApplicationTheme
        {
            get
            {
                return _applicationTheme;
            }
        }

        /// <summary>
        /// Gets the control the theme is bound to (<c>null</c> for the application theme).
        /// </summary>
        public C1View View { get; private set; }

        /// <summary>
        /// Returns the theme bound to a control.
        /// </summary>
        /// <param name="view">The control.</param>
        public static ThemeEx ForContext(C1View view)
        {
            // Every call returns a new instance; two calls for the same view share no state except
            // the static palette.
            return new ThemeEx(view);
        }

        /// <summary>
        /// Returns the application-wide theme.
        /// </summary>
        public static ThemeEx GetTheme()
        {
            // A null view marks the application theme.
            return new ThemeEx(null);
        }

        /// <summary>
        /// Releases the link to the control.
        /// </summary>
        public void Dispose()
        {
            // Only the view link is cleared; the shared palette is untouched, and calling this
            // twice has no further effect.
            View = null;
        }

        /// <summary>
        /// The colours of the application theme.
        /// </summary>
        internal class ApplicationThemeColors
        {
            /// <summary>
            /// Gets the background of disabled inputs.
            /// </summary>
            public C1Color DisabledBackgroundBrush { get; } = C1Color.Parse("#eeeeee");

            /// <summary>
            /// Gets the border colour.
            /// </summary>
            public C1Color BorderBrush { get; } = C1Color.Parse("#cccccc");

            /// <summary>
            /// Gets the text colour.
            /// </summary>
            public C1Color ForegroundBrush { get; } = C1Color.Parse("#212529");

            /// <summary>
            /// Gets the background of selected items.
            /// </summary>
            public C1Color SelectionBackgroundBrush { get; } = C1Color.Parse("#0078d7");

            /// <summary>
            /// Gets the text colour of selected items.
            /// </summary>
            public C1Color SelectionForegroundBrush { get; } = C1Color.Parse("#ffffff");
        }
    }
}
