namespace C1.Blazor.Grid.Resources
{
    /// <summary>
    /// The texts of the grid (menu items, shortcuts and filter buttons).
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Resources"/> class.
        /// </summary>
        public Resources()
        {
        }

        /// <summary>Gets the text of the errors menu item.</summary>
        public static string Errors => "Errors";

        /// <summary>Gets the text of the select-all menu item.</summary>
        public static string SelectAll => "Select All";

        /// <summary>Gets the shortcut of the select-all menu item.</summary>
        public static string SelectAllShortcut => "Ctrl+A";

        /// <summary>Gets the text of the cut menu item.</summary>
        public static string Cut => "Cut";

        /// <summary>Gets the shortcut of the cut menu item.</summary>
        public static string CutShortcut => "Ctrl+X";

        /// <summary>Gets the text of the copy menu item.</summary>
        public static string Copy => "Copy";

        /// <summary>Gets the shortcut of the copy menu item.</summary>
        public static string CopyShortcut => "Ctrl+C";

        /// <summary>Gets the text of the paste menu item.</summary>
        public static string Paste => "Paste";

        /// <summary>Gets the shortcut of the paste menu item.</summary>
        public static string PasteShortcut => "Ctrl+V";

        /// <summary>Gets the text of the undo menu item.</summary>
        public static string Undo => "Undo";

        /// <summary>Gets the shortcut of the undo menu item.</summary>
        public static string UndoShortcut => "Esc";

        /// <summary>Gets the text of the delete menu item.</summary>
        public static string Delete => "Delete";

        /// <summary>Gets the shortcut of the delete menu item.</summary>
        public static string DeleteShortcut => "Del";

        /// <summary>Gets the text of the apply button of the column filter.</summary>
        public static string Apply => "Apply";

        /// <summary>Gets the text of the clear button of the column filter.</summary>
        public static string Clear => "Clear";

        /// <summary>Gets the text of the sort-ascending item of the column options menu.</summary>
        public static string SortAscending => "Sort Ascending";

        /// <summary>Gets the text of the sort-descending item of the column options menu.</summary>
        public static string SortDescending => "Sort Descending";
    }
}
